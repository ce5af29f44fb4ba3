/// <summary>Informação de uma licença.</summary>

using System;

namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>Informação de uma licença.</summary>
    public class LicenceInfo
    {
        /// <summary>Identificador da licença.</summary>
        public Int32 Id { get; set; }

        /// <summary>Data de validade da licença.</summary>
        public DateTime DateEnd { get; set; }

        /// <summary>Identificador do hardware associado à licença.</summary>
        public String? HardwareId { get; set; }
    }

}
