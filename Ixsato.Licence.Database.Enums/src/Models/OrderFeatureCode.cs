namespace Ixsato.Licence.Database.Models
{
    /// <summary>
    /// A feature code attached to an order.
    /// </summary>
    public class OrderFeatureCode
    {
    }
}
