/*
 * Builds audit records of failures or notes. Three static factories fill Level, Message and, for
 * exceptions, StackTrace, while Kind and Source keep fixed defaults. None of the factories sets
 * SerializedContext, so callers assign it afterwards.
 */
using System;
using System.Threading.Tasks;

namespace WelvaDex.Data.Models.Audit
{
    public class Dysfunction
    {
        /// <summary>
        /// Private setters mean every instance, however it is made, reports mobileApp and mobile,
        /// and no member here changes them.
        /// </summary>
        public DysfunctionKind Kind { get; private set; } = DysfunctionKind.mobileApp;
        public SourceKind Source { get; private set; } = SourceKind.mobile;
        public DysfunctionLevel Level { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string SerializedContext { get; set; }

        public static Dysfunction FromException(DysfunctionLevel level, Exception ex)
        {
            return new Dysfunction()
            {
                Level = level,
                Message = ex.Message,
                StackTrace = ex.StringifiedOrderedExceptions()
            };
        }

        /// <summary>
        /// Reads args.Exception, the AggregateException of the unobserved task, so Message is the
        /// aggregate's own message rather than an inner one's.
        /// </summary>
        public static Dysfunction FromUnobservedTaskExceptionEventArgs(DysfunctionLevel level, UnobservedTaskExceptionEventArgs args)
        {
            return new Dysfunction()
            {
                Level = level,
                Message = args.Exception.Message,
                StackTrace = args.Exception.StringifiedOrderedExceptions()
            };
        }

        /// <summary>
        /// There is no exception here, so StackTrace stays null.
        /// </summary>
        public static Dysfunction CreateMessage(DysfunctionLevel level, string message)
        {
            return new Dysfunction()
            {
                Level = level,
                Message = message
            };
        }
    }

    public enum DysfunctionKind
    {
        mobileApp = 2
    }

    public enum DysfunctionLevel
    {
        none = 0,
        warning = 1,
        error = 2
    }

    public enum SourceKind
    {
        mobile = 1
    }
}
