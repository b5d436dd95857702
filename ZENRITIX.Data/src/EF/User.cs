/*
 * Holds a login record: a user name, a stored password hash and the salt kept with it.
 */
using System;

namespace ZENRITIX.Data.EF {
    [Serializable]
    public class User {
        public int Id { get; set; }
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public string Salt { get; set; }
    }
}
