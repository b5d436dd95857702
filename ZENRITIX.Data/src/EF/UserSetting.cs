/*
 * Stores one named string setting for a user, tagged with an owner id and an owner type.
 */
using System;

namespace ZENRITIX.Data.EF {
    [Serializable]
    public class UserSetting {
        public int Id { get; set; }
        public int OwnerId { get; set; }
        public int OwnerType { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int UserId { get; set; }

        /// <summary>
        /// Shallow copy with Id reset to 0, so the copy carries no database key.
        /// </summary>
        public UserSetting Clone() {
            var result = (UserSetting)MemberwiseClone();
            result.Id = 0;
            return result;
        }
    }
}
