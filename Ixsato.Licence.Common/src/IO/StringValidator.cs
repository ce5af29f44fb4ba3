namespace Ixsato.Licence.Common.IO
{
    /// <summary>
    /// Checks the text values that settings take (a proxy's server and port).
    /// </summary>
    public static class StringValidator
    {
        /// <summary>
        /// Returns the value when it holds text; throws an <see cref="ArgumentException" /> naming
        /// the setting when it is null, empty or only white space.
        /// </summary>
        public static string Validate(string value, string name)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException($"{name} must not be empty.", name);

            return value;
        }
    }
}
