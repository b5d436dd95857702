using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ZENRITIX.LicenseServer.Data.Model
{
    /// <summary>
    /// Account of the licence service; licences record the user who issued them.
    /// </summary>
    public class User
    {
        [Key]
        public int Id { get; set; }

        [MaxLength(100)]
        [Required]
        public string Username { get; set; }

        public virtual List<Role> Roles { get; set; }
    }
}
