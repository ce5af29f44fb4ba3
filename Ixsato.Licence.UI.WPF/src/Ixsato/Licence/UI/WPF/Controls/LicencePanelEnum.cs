namespace Ixsato.Licence.UI.WPF.Controls
{
    /// <summary>
    /// Panel type.
    /// </summary>
    public enum LicencePanelEnum
    {
        /// <summary>
        /// Unknown type.
        /// </summary>
        Invalid,

        /// <summary>
        /// Connection type.
        /// </summary>
        ConnectionType,

        /// <summary>
        /// Connection web.
        /// </summary>
        ConnectionWeb,

        /// <summary>
        /// Connection standalone.
        /// </summary>
        ConnectionStandAlone,

        /// <summary>
        /// Deconnection.
        /// </summary>
        Deconnection,

        /// <summary>
        /// Account creation.
        /// </summary>
        CreateAccount,

        /// <summary>
        /// Account creation mesage.
        /// </summary>
        CreateAccountMessage,

        /// <summary>
        /// Borrow/Share Licence
        /// </summary>
        BorrowShareLicence,

        /// <summary>
        /// Create trial message
        /// </summary>
        CreateTrialMessage,

        /// <summary>
        /// Reconnection.
        /// </summary>
        Reconnection
    }
}
