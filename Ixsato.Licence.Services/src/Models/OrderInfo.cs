/*
 * Describes an order: the user, the package, a date range, a licence count and type, and optional
 * feature codes typed by the database model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Ixsato.Licence.Database.Enums;
using Ixsato.Licence.Database.Models;

namespace Ixsato.Licence.Services.Models
{
    [ExcludeFromCodeCoverage]
    public class OrderInfo
    {
        #region Properties

        public string? UserId { get; set; }
        public int PackageId { get; set; }
        /// <summary>
        /// DateBegin and DateEnd are set independently, and nothing here requires DateBegin to come
        /// before DateEnd.
        /// </summary>
        public DateTime DateBegin { get; set; }
        public DateTime DateEnd { get; set; }
        public int NumberLicence { get; set; }
        public LicenceType LicenceType { get; set; }
        public OrderFeatureCode[]? FeatureCodes { get; set; }

        #endregion

        #region Constructors

        [Pure]
        public OrderInfo() { }

        #endregion
    }
}
