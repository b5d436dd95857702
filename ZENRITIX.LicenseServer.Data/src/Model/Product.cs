using System.ComponentModel.DataAnnotations;

namespace ZENRITIX.LicenseServer.Data.Model
{
    /// <summary>
    /// A licensed product; its name and version are written into each licence it is sold under.
    /// </summary>
    public class Product
    {
        [Key]
        public int Id { get; set; }

        [MaxLength(100)]
        [Required]
        public string Name { get; set; }

        [MaxLength(100)]
        [Required]
        public string Version { get; set; }
    }
}
