/*
 * Distributor entity with the same shape as Client: an integer key plus a required name, contact
 * name and external reference of up to 100 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZENRITIX.LicenseServer.Data.Model
{
    public class Distributor
    {
        [Key]
        public int Id { get; set; }

        [MaxLength(100)]
        [Required]
        public string Name { get; set; }

        [MaxLength(100)]
        [Required]
        public string ContactName { get; set; }

        [Required]
        [MaxLength(100)]
        public string ExternalReference { get; set; }
    }

}
