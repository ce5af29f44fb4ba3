using System;

namespace Ixsato.Licence.UI.WPF.Controls
{
    /// <summary>
    /// Failure of one of the licence control's actions, built from the exception of the manager's
    /// answer. ErrorCode picks the message the control shows; Content is the answer's own text,
    /// or "Unknown error" when the answer carries no exception.
    /// </summary>
    public abstract class LicenceControlException : Exception
    {
        protected LicenceControlException(int errorCode, Exception exception)
            : base(exception?.Message ?? Resources.Exception_Unknown, exception)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }

        public string Content => Message;
    }

    /// <summary>
    /// Sign-in refused. Error code 1: the login or password is wrong.
    /// </summary>
    public class LicenceExceptionConnection : LicenceControlException
    {
        public LicenceExceptionConnection(int errorCode, Exception exception) : base(errorCode, exception)
        {
        }
    }

    /// <summary>
    /// Sign-out failed. Error code 2: the server failed, so the user is sent to support.
    /// </summary>
    public class LicenceExceptionDeconnection : LicenceControlException
    {
        public LicenceExceptionDeconnection(int errorCode, Exception exception) : base(errorCode, exception)
        {
        }
    }

    /// <summary>
    /// Licence not obtained. Error code 2: the server failed; 4: a borrowed licence file is not
    /// replaced.
    /// </summary>
    public class LicenceExceptionGetLicence : LicenceControlException
    {
        public LicenceExceptionGetLicence(int errorCode, Exception exception) : base(errorCode, exception)
        {
        }
    }

    /// <summary>
    /// Licence file not created. Error code 5: the licence tool was not found.
    /// </summary>
    public class LicenceExceptionCreateLicence : LicenceControlException
    {
        public LicenceExceptionCreateLicence(int errorCode, Exception exception) : base(errorCode, exception)
        {
        }
    }
}
