/*
 * License entity that ties a key to its license type, product, client, distributor and issuing
 * user. Each link is an integer id property, named by ForeignKey on its navigation. The
 * navigations are virtual, so EF can lazy-load them. JsonIgnore keeps them out of Json.NET output,
 * so serialized licenses carry only the ids.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZENRITIX.LicenseServer.Data.Model
{
    public class License
    {
        [Key]
        public int Id { get; set; }

        public int LicenseTypeId { get; set; }

        /// <summary>
        /// Despite its name, this is the foreign key for the Product navigation below.
        /// </summary>
        public int ProductTypeId { get; set; }

        public int ClientId { get; set; }

        public int DistributorId { get; set; }

        public int IssuedById { get; set; }


        [Required]
        [MaxLength(100)]
        public string Key { get; set; }


        [MaxLength(100)]
        public string Hid { get; set; }

        [Required]
        public DateTime IssueDate { get; set; }

        [Required]
        [JsonIgnore]
        [ForeignKey("IssuedById")]
        public virtual User IssuedBy { get; set; }

        /// <summary>
        /// Nullable, so it can stay empty while IssueDate and ExpiryDate must always be set.
        /// </summary>
        public DateTime? AssignedDate { get; set; }

        [Required]
        public DateTime ExpiryDate { get; set; }

        [MaxLength(100)]
        public string SalesRef { get; set; }

        [MaxLength(100)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Serial number of the customer's system and e-mail of its contact, as registered by the
        /// client after activation (LicenseRepository.RegisterContact).
        /// </summary>
        [MaxLength(100)]
        public string SystemSerialNumber { get; set; }

        [MaxLength(100)]
        public string ContactEmail { get; set; }

        [ForeignKey("ProductTypeId")]
        [Required]
        [JsonIgnore]
        public virtual Product Product { get; set; }

        [MaxLength(2000)]
        public string Notes { get; set; }

        [JsonIgnore]
        [Required]
        [ForeignKey("LicenseTypeId")]
        public virtual LicenseType LicenseType { get; set; }

        [ForeignKey("ClientId")]
        [Required]
        [JsonIgnore]
        public virtual Client Client { get; set; }

        [Required]
        [JsonIgnore]
        [ForeignKey("DistributorId")]
        public virtual Distributor Distributor { get; set; }

        /// <summary>
        /// Per-module grants for this license, each pointing back through LicensedModule.LicenseId.
        /// </summary>
        [JsonIgnore]
        public virtual List<LicensedModule> LicensedModules { get; set; }

        /// <summary>
        /// A non-nullable column that is false unless it is set explicitly.
        /// </summary>
        public bool Revoked { get; set; }
    }

}
