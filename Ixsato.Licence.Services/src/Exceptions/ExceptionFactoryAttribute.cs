using System;

namespace Ixsato.Licence.Services.Exceptions
{
    /// <summary>
    /// Defines a static factory method that converts an Error response to an ApiException.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExceptionFactoryAttribute : Attribute
    {

        /// <summary>
        /// This is the key used in the factory lookup. No two registered factories may share a
        /// value, and InternalServerError disables registration.
        /// </summary>
        private readonly ExceptionType type;

        /// <summary>
        /// Gets the exception response code.
        /// </summary>
        public ExceptionType Type { get => type; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionFactoryAttribute" /> class.
        /// </summary>
        /// <param name="code">The exception response code.</param>
        public ExceptionFactoryAttribute(ExceptionType code)
        {
            type = code;
        } 
    }
}
