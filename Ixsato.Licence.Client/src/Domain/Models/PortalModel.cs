/// <summary>Modelos do portal.</summary>

using Ixsato.Licence.Client.Domain.Enums;
using System;

namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>Resposta de token Auth0 (access_token, refresh_token, id_token, expires_in).</summary>
    public class Auth0TokenResult
    {
        /// <summary>Token de acesso à API.</summary>
        public String AccessToken { get; set; }

        /// <summary>Token para renovar o access.</summary>
        public String RefreshToken { get; set; }

        /// <summary>JWT com claims do utilizador.</summary>
        public String IdToken { get; set; }

        /// <summary>Validade em segundos.</summary>
        public Int32 ExpiresIn { get; set; }

        /// <summary>Indica se a autenticação teve sucesso.</summary>
        public Boolean IsSuccess { get; set; }

        /// <summary>Mensagem de erro (quando falha).</summary>
        public String? ErrorMessage { get; set; }

        /// <summary>Tipo do token (token_type).</summary>
        public String? TokenType { get; set; }

        /// <summary>Data de expiração do token de acesso.</summary>
        public DateTimeOffset ExpiresAt { get; set; }
    }

    /// <summary>Pedido de autenticação (login/password ou API Key).</summary>
    public class Authenticate
    {
        /// <summary>Tipo de ligação: Auth0 ou InnerProcess.</summary>
        public ConnectionType ConnectionType { get; set; }

        /// <summary>Utilizador.</summary>
        public String Login { get; set; }

        /// <summary>Password.</summary>
        public String Password { get; set; }

        /// <summary>Identificador do hardware.</summary>
        public String? HardwareId { get; set; }

        /// <summary>API Key para autenticação (InnerProcess).</summary>
        public String? ApiKey { get; set; }


        /// <summary>Cria request de autenticação com login/password para um aplicativo.</summary>
        public static Authenticate CreateForApplication (String login, String password, String hardwareId)
        {
            return new Authenticate
            {
                ConnectionType = ConnectionType.Application,
                Login = login,
                Password = password,
                HardwareId = hardwareId
            };
        }

        /// <summary>Cria request de autenticação com API Key para um aplicativo.</summary>
        public static Authenticate CreateForApiKey(String login, String apiKey, String? hardwareId = null)
        {
            return new Authenticate
            {
                ConnectionType = ConnectionType.ApiKey,
                Login = login,
                ApiKey = apiKey,
                HardwareId = hardwareId
            };
        }
    }

    /// <summary>Dados para criar utilizador (email + settings).</summary>
    public class CreateUserInfo
    {
        /// <summary>Email do utilizador.</summary>
        public String Email { get; set; }

        /// <summary>Definições adicionais (JSON).</summary>
        public UserSettings Settings { get; set; }
    }

    /// <summary>Resposta ao criar sessão de login.</summary>
    public class CreateLoginSessionResponse
    {
        /// <summary>Identificador da sessão na BD.</summary>
        public String LoginSessionId { get; set; }

        /// <summary>Token de polling.</summary>
        public String PollingToken { get; set; }

        /// <summary>URL do portal para o utilizador autorizar.</summary>
        public String AuthorizeUrl { get; set; }

        /// <summary>Intervalo sugerido entre pedidos de polling (segundos).</summary>
        public Int32 PollIntervalSeconds { get; set; }

        /// <summary>Data limite para a sessão ser usada.</summary>
        public DateTime ExpiresAt { get; set; }
    }

    /// <summary>Resposta ao verificar polling token.</summary>
    public class ExchangePollingTokenResponse
    {
        /// <summary>Indica se o pedido foi processado.</summary>
        public Boolean Success { get; set; } = true;

        /// <summary>Mensagem de erro (quando falha). A aplicação deve ler de Message.</summary>
        public String Message { get; set; }

        /// <summary>Estado da sessão (quando sucesso).</summary>
        public LoginSessionStatus Status { get; set; }

        /// <summary>ID da sessão de autenticação API (quando Ready). A aplicação usa em X-Api-Session-Id.</summary>
        public String? ApiSessionId { get; set; }
    }
}
