using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ZENRITIX.LicenseServer.Data.Model
{
    /// <summary>
    /// Named role shared by many users; Users only makes the link many-to-many and is not sent.
    /// </summary>
    public class Role
    {
        [Key]
        public int Id { get; set; }

        [MaxLength(100)]
        [Required]
        public string Name { get; set; }

        [JsonIgnore]
        public virtual List<User> Users { get; set; }
    }
}
