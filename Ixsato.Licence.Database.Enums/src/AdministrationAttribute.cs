using System;

namespace Ixsato.Licence.Database.Enums
{
    /// <summary>
    /// Marks a right as an administration right.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AdministrationAttribute : Attribute
    {
    }
}
