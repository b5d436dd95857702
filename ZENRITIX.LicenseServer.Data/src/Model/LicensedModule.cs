/*
 * Join entity that grants one Module to one License. It carries its own expiry date, kept apart
 * from License.ExpiryDate.
 */
using Newtonsoft.Json;
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace ZENRITIX.LicenseServer.Data.Model
{
    public class LicensedModule
    {
        [Key]
        public int Id { get; set; }

        public int ModuleId { get; set; }
        public int LicenseId { get; set; }


        [ForeignKey("ModuleId")]
        [Required]
        public virtual Module Module { get; set; }

        [Required]
        [ForeignKey("LicenseId")]
        public virtual License License { get; set; }

        /// <summary>
        /// Not nullable and not annotated, so a row that never sets it holds DateTime.MinValue.
        /// </summary>
        public DateTime ExpiryDate { get; set; }
    }
}
