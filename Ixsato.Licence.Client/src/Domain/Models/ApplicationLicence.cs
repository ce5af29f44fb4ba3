/// <summary>Model das licenças de software baixadas.</summary>

using System;
using System.Xml.Serialization;

namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>Licença de aplicação.</summary>
    [Serializable()]
    [XmlRoot("ApplicationLicence")]
    public class ApplicationLicence
    {
        /// <summary>Identificador da aplicação.</summary>
        [XmlElement("AppId")]
        public Int32 AppId { get; set; }

        ///<summary>Identificador do utilizador associado à licença.</summary>
        [XmlElement("UserId")]
        public String? UserId { get; set; }

        ///<summary>Bytes da licença da aplicação.</summary>
        [XmlElement("Licence")]
        public Byte[] Licence { get; set; }
    }
}
