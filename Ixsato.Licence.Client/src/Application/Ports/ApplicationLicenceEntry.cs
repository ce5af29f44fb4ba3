using System;

namespace Ixsato.Licence.Client.Application.Ports;

/// <summary>Entrada de licença de aplicação para uso em outbound ports.</summary>
public class ApplicationLicenceEntry
{
    /// <summary>Identificador da aplicação.</summary>
    public Int32 AppId { get; set; }

    /// <summary>Identificador do utilizador associado à licença.</summary>
    public String UserId { get; set; } = null!;

    /// <summary>Bytes da licença da aplicação.</summary>
    public Byte[] Licence { get; set; } = null!;
}
