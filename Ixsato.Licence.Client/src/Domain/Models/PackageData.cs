using System;
using System.Collections.Generic;

namespace Ixsato.Licence.Client.Domain.Models
{
    /// <summary>Dados de um pacote.</summary>
    public class PackageData
    {
        /// <summary>Aplicações incluídas no pacote.</summary>
        public IEnumerable<ApplicationData> Applications { get; set; }
    }

    /// <summary>Dados de uma aplicação.</summary>
    public class ApplicationData
    {
        /// <summary>Identificador da aplicação.</summary>
        public Int32 Id { get; set; }
    }
}
