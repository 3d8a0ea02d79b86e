/*
 * Extensions that walk an exception's InnerException chain and report it from the innermost cause
 * outward, joining the stack traces of each level with separator lines.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace System
{
    public static class ExceptionExtension
    {
        public static IEnumerable<Exception> GetOrderedException (this Exception exception)
        {
            var exceptionGotten = new List<Exception>();

            // Collects from outer to inner, then reverses. For A wrapping B wrapping C, the result
            // is C, B, A.
            for (Exception innerException=exception; innerException!=null; innerException = innerException.InnerException)
                exceptionGotten.Add(innerException);

            exceptionGotten.Reverse();

            return exceptionGotten;
        }

        public static string StringifiedOrderedExceptions(this Exception exception)
        {
            var builder = new StringBuilder();

            foreach (var innerException in exception.GetOrderedException())
            {
                // The separator is written only once some text exists, so the output never begins
                // with one.
                if (builder.Length > 0)
                    builder.AppendLine ("--------------------------------------");

                builder.Append (innerException.StackTrace);
            }

            return builder.ToString ();
        }
    }
}
