namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>
    /// One custom field of a licence: a name and its value.
    /// </summary>
    public class CustomField
    {
        public CustomField(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
