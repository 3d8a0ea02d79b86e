using System;

namespace WelvaDex.Core.REST.Exceptions
{
    /// <summary>
    /// A modul kivétel alap osztálya.
    /// </summary>
    public class BaseException : Exception
    {
        /// <summary>
        /// Konstruktor üzenet, és leírás szöveg kapásolásával.
        /// </summary>
        /// <param name="message">Üzenet.</param>
        /// <param name="description">Kiegészítő leírás.</param>
        public BaseException(string message, string description) : base($"{message} - {description}")
        {
        }

        /// <summary>
        /// Konstruktor üzenet átadással.
        /// </summary>
        /// <param name="message">Üzenet.</param>
        /// <param name="ex">Konstruálásához használt kivétel.</param>
        public BaseException(string message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// Konstruktor üzenet átadással.
        /// </summary>
        /// <param name="message">Üzenet.</param>
        public BaseException(string message) : base(message)
        {

        }

        /// <summary>
        /// Konstruktor üzenet nélkül, másik kivétel paraméterbe helyezésével.
        /// </summary>
        /// <param name="ex">Konstruálásához használt kivétel.</param>
        public BaseException(Exception ex) : base("REST Exception", ex)
        {

        }
    }
}
