using Ixsato.Licence.ClientServices.REST.Common;
using Ixsato.Licence.Services.Common;
using Ixsato.Licence.Services.Models;
using System;
using System.Threading.Tasks;

namespace Ixsato.Licence.ClientServices.REST
{
    [Common.ApiVersion("2.0")]
    public class AuthenticationClient : ClientBase
    {
        /// <summary>
        /// A client of the sign-in calls under api/2.0/Authentication on the host the options name.
        /// </summary>
        public AuthenticationClient(RestApiServiceOptions options, IHttpClient httpClient = null)
            : base(options, $"api/{ApiVersionAttribute.GetVersion<AuthenticationClient>()}/Authentication", httpClient)
        {
        }

        #region Login

        /// <summary>
        /// Login with Email or Username and Password to get new Token.
        /// </summary>
        /// <param name="authenticate">Email or Username and Password</param>
        /// <returns>null on failure</returns>
        public Token Login(Authenticate authenticate)
        {
            // No token is sent because the caller has none before signing in; the credentials
            // travel in the body.
            // Casting a null result to Token yields null, which is the documented failure value; a
            // non-Token object would throw InvalidCastException.
            return (Token)Request("Login", Method.Post, authenticate, null);
        }

        /// <summary>
        /// Login with Email or Username and Password to get new Token.
        /// </summary>
        /// <param name="authenticate">Email or Username and Password</param>
        /// <returns>null on failure</returns>
        public Task<Token> LoginAsync(Authenticate authenticate)
        {
            return RequestAsync<Token>("Login", Method.Post, authenticate, null);
        }
        #endregion

        #region AcceptAgreement
        /// <summary>
        /// Accept the license Agreement
        /// </summary>
        /// <param name="token">not null</param>
       public Task<bool> AcceptAgreementAsync(Token token)
        {
            // The token alone identifies whose acceptance is recorded, so the body is empty.
            return RequestAsync<bool>("AcceptAgreement", Method.Post, null, token);
        }
        #endregion

        #region Logout

     
        /// <summary>
        /// Logout and end the user session.
        /// </summary>
        public void Logout(Token token)
        {
            // Only the token is sent; it names the session to end.
            Request("Logout", Method.Post, null, token);
        }


        /// <summary>
        /// Logout and end the user session.
        /// </summary>
        public Task LogoutAsync(Token token)
        {
           return RequestAsync("Logout", Method.Post, null, token);
        }

        #endregion

        #region ValidateToken
        /// <summary>
        /// Validate the token to see if it still is valid.
        /// </summary>
        public bool ValidateToken(Token token)
        {
            // The unboxing cast needs Request to return a boxed bool; a null or any other type
            // throws instead of yielding false.
            return (bool)Request("ValidateToken", Method.Post, null, token);
        }

        /// <summary>
        /// Validate the token to see if it still is valid.
        /// </summary>
        public async Task< bool> ValidateTokenAsync(Token token)
        {
            // A failed request surfaces as a faulted task rather than as false.
            return await RequestAsync<bool>("ValidateToken", Method.Post, null, token);
        }
        #endregion

        #region ChangePassword

         /// <summary>
        /// Change the password for your account or the api user who made the request.
        /// </summary>
        public void ChangePassword(Token token, ChangePassword changePassword)
        {
            // The token decides whose password changes, so the same request body applies to
            // different accounts.
            Request("ChangePassword", Method.Post, changePassword, token);
        }


        /// <summary>
        /// Change the password for your account or the api user who made the request.
        /// </summary>
        public Task ChangePasswordAsync(Token token, ChangePassword changePassword)
        {
            return RequestAsync("ChangePassword", Method.Post, changePassword, token);
        }

        #endregion ChangePassword

        #region ForgotPassword

        /// <summary>
        /// Sends no token, so a user who cannot sign in can still ask for a reset.
        /// </summary>
        public void ForgotPassword(ForgotPassword forgotPassword)
        {
            Request("ForgotPassword", Method.Post, forgotPassword, null);
        }

        /// <summary>
        /// the user can request a password reset.
        /// </summary>
        public Task ForgotPasswordAsync(ForgotPassword forgotPassword)
        {
            return RequestAsync("ForgotPassword", Method.Post, forgotPassword, null);
        }

        #endregion ForgotPassword

        #region ResetPassword

        /// <summary>
        /// A normal user can give her/his forgot-password code and her/his new password here.
        /// </summary>
        public void ResetPassword(ResetPassword resetPassword)
        {
            // Anonymous like ForgotPassword; the forgot-password code in the body stands in for a
            // token.
            Request("ResetPassword", Method.Post, resetPassword, null);
        }


        /// <summary>
        /// Awaitable form of ResetPassword, with the same anonymous request.
        /// </summary>
        public Task ResetPasswordAsync(ResetPassword resetPassword)
        {
            return RequestAsync("ResetPassword", Method.Post, resetPassword, null);
        }

        #endregion ResetPassword


        #region ResetUserPassword

        public void ResetUserPassword(Token token, ResetUserPassword resetPassword)
        {
            // The token must belong to an admin; the target user is named in the body.
            Request("ResetUserPassword", Method.Post, resetPassword, token);
        }


        /// <summary>
        /// An admin user can give a user a new password here.
        /// </summary>
        public Task ResetUserPasswordAsync(Token token, ResetUserPassword resetPassword)
        {
            return RequestAsync("ResetUserPassword", Method.Post, resetPassword, token);
        }

        #endregion ResetUserPassword

    }
}
