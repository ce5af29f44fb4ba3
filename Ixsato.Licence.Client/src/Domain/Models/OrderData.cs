/// <summary>Dados de um pedido de licenças.</summary>

using Ixsato.Licence.Client.Domain.Enums;
using System;
using System.Collections.Generic;

namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>Dados de um pedido de licenças (listagem de encomendas).</summary>
    public partial class OrderData
    {
        /// <summary>Identificador do pedido.</summary>
        public Int32 Id { get; set; }

        /// <summary>Indica o tipo de licença (Software ou Service).</summary>
        public LicenceType LicenceType { get; set; }

        /// <summary>Número de licenças adquiridas pelo pedido.</summary>
        public Int32 NumberLicence { get; set; }

        /// <summary>Licenças do pedido.</summary>
        public IEnumerable<LicenceInfo> Licences { get; set; }

        /// <summary>Pacote associado ao pedido.</summary>
        public PackageData Package { get; set; }
    }
}
