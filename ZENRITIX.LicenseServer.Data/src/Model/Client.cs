/*
 * Client entity with an integer key and a required name, contact name and external reference, each
 * capped at 100 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZENRITIX.LicenseServer.Data.Model
{
    public class Client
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
