using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;
using FileTokenState = Ixsato.Licence.Common.Licence.TokenState;
using FileTokenType = Ixsato.Licence.Common.Licence.TokenType;
using ServicesToken = Ixsato.Licence.Services.Models.Token;
using TokenFile = Ixsato.Licence.Common.Licence.TokenFile;

namespace Ixsato.Licence.Client.Infrastructure.Storage;

/// <summary>
/// Keeps the sign-in token in Ixsato.Licence.Common's encrypted token file,
/// LicenceManager.TokenFilePath. The file holds the token's five server fields, and its state only
/// as connected or disconnected.
/// </summary>
public class TokenStorage : ITokenStorage
{
    private readonly TokenFile _tokenFile;

    public TokenStorage(int appId)
    {
        _tokenFile = new TokenFile(LicenceManager.TokenFilePath, null);
        _tokenFile.Changed += (_, _) => Changed?.Invoke();
    }

    /// <summary>
    /// Read back from the file on each get; the state and type read come with it.
    /// </summary>
    public Token Token
    {
        get
        {
            var token = _tokenFile.Token;
            return token == null
                ? null!
                : new Token(token.UserId, token.UserMail, token.ExpirationDate, token.IsAccepted, token.PrivateToken) { State = TokenState, Type = TokenType };
        }
        set => _tokenFile.Token = value == null ? null : new ServicesToken(value.UserId, value.UserMail, value.ExpirationDate, value.IsAccepted, value.PrivateToken);
    }

    /// <summary>
    /// A state a token can operate in is kept as connected, any other as disconnected.
    /// </summary>
    public TokenState TokenState
    {
        get => _tokenFile.TokenState == FileTokenState.Connected ? TokenState.Connected : TokenState.Disconnected;
        set => _tokenFile.TokenState = value.CanOperate() ? FileTokenState.Connected : FileTokenState.Disconnected;
    }

    public TokenType TokenType
    {
        get => Enum.Parse<TokenType>(_tokenFile.TokenType.ToString());
        set => _tokenFile.TokenType = Enum.Parse<FileTokenType>(value.ToString());
    }

    public void Save() => _tokenFile.Save();

    public void StartFileWatcher() => _tokenFile.StartFileWatcher();

    public void StopFileWatcher() => _tokenFile.StopFileWatcher();

    public event Action? Changed;
}
