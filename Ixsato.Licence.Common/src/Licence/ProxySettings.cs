/*
 * Holds proxy connection settings in memory only. Server and Port pass every assignment, including
 * those from the constructors, through StringValidator.Validate together with the property name.
 * ProxyType, Login and Password are stored exactly as given.
 */
using Ixsato.Licence.Common.IO;

namespace Ixsato.Licence.Common.Licence
{
    public class ProxySettings
    {
        #region Variables

        private string _login;
        private string _password;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Leaves every value at its default: null strings and the default ProxyType.
        /// </summary>
        public ProxySettings()
        {
        }

        public ProxySettings(string server, string port)
        {
            Server = server;
            Port = port;
        }

        public ProxySettings(string server, string port, string login, string password)
        {
            Server = server;
            Port = port;
            Login = login;
            Password = password;
        }

        #endregion Constructor

        #region Public Properties

        private string _server;
        public string Server
        {
            get { return _server; }
            // Whatever Validate returns is stored, not the raw value.
            set => _server = StringValidator.Validate(value, nameof(Server));
        }

        private string _port;
        public string Port
        {
            get { return _port; }
            set => _port = StringValidator.Validate(value, nameof(Port));
        }

        private ProxyType _proxyType;
        public ProxyType ProxyType
        {
            get => _proxyType;
            set
            {
                _proxyType = value;
            }
        }
        /// <summary>
        /// Unlike Server and Port, Login and Password accept any value, null included, without a
        /// check.
        /// </summary>
        public string Login 
        {
            get { return _login; }
            set
            {
                _login = value;
            }
        }   

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
            }
        }

        #endregion Public Properties
    }
}
