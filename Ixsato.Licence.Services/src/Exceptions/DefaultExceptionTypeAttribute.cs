using System;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// Defines the default exception response code of a field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultExceptionTypeAttribute : Attribute
    {
        /// <summary>
        /// This is a raw integer, so nothing checks that it matches an ExceptionType member or a
        /// valid HTTP status.
        /// </summary>
        private readonly int code;

        /// <summary>
        /// Gets the exception response code.
        /// </summary>
        public int Code { get => code; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultExceptionTypeAttribute" /> class.
        /// </summary>
        /// <param name="code">The exception response code.</param>
        public DefaultExceptionTypeAttribute(int code)
        {
            this.code = code;
        }

    }
}
