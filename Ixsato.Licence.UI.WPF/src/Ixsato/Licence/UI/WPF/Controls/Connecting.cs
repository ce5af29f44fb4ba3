namespace Ixsato.Licence.UI.WPF.Controls
{
    /// <summary>
    /// States of the licence control's connection attempt (LicenceControl.Status).
    /// </summary>
    public static class Connecting
    {
        public enum eStatus
        {
            /// <summary>
            /// No attempt yet.
            /// </summary>
            None,

            /// <summary>
            /// An attempt is running.
            /// </summary>
            Connecting,

            /// <summary>
            /// The last attempt signed the user in.
            /// </summary>
            Connected,

            /// <summary>
            /// The last attempt failed.
            /// </summary>
            ConnectionFailed
        }
    }
}
