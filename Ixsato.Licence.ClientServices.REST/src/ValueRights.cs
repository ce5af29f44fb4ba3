namespace Ixsato.Licence.ClientServices.REST
{
    using Ixsato.Licence.Database.Enums;

    /// <summary>
    /// One right and the context it applies to.
    /// </summary>
    public class ValueRights<TRightEnum>
    {
        public TRightEnum Context { get; set; }

        public RightAccess Right { get; set; }
    }
}
