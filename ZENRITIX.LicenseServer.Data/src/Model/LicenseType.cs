using System.ComponentModel.DataAnnotations;

namespace ZENRITIX.LicenseServer.Data.Model
{
    /// <summary>
    /// Kind of licence, such as "Perpetual"; its name is written as the licence's type.
    /// </summary>
    public class LicenseType
    {
        [Key]
        public int Id { get; set; }

        [MaxLength(100)]
        [Required]
        public string Name { get; set; }
    }
}
