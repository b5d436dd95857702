/*
 * Module entity that belongs to exactly one Product through ProductId. It has a required name of
 * up to 100 characters and a default flag; LicenseDataContext turns off cascade delete on the
 * product link.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZENRITIX.LicenseServer.Data.Model
{
    public class Module
    {
        [Key]
        public int Id { get; set; }

        public int ProductId { get; set; }

        [ForeignKey("ProductId")]
        [Required]
        public virtual Product Product { get; set; }

        [Required]
        public bool IsDefault { get; set; }

        [MaxLength(100)]
        [Required]
        public string Name { get; set; }
    }

}
