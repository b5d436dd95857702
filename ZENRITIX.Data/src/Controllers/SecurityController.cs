/*
 * Authenticates users against the Users table and puts the result in the static UserContext.
 * Windows login strips any domain prefix and looks the name up without a password; password login
 * hashes the input with the user's stored salt and compares it with the stored hash. CreateUser
 * and SetPassword make a new 20-byte random salt and a base64 SHA-512 hash, but neither saves: one
 * adds the user, the other marks it Modified. A failed login throws AuthenticationException with a
 * translated message.
 */
using ZENRITIX.Data.EF;
using Milabex.WPF.Localization;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;

namespace ZENRITIX.Data.Controllers
{
    /// <summary>
    /// Serializable exception that carries only a message.
    /// </summary>
    [Serializable]
    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message)
        {
        }
    }

    public class SecurityController : DataController
    {
        public SecurityController()
        {
        }

        public void Login(WindowsIdentity identity)
        {
            string username = identity.Name;
            try
            {
                if (username.Contains(@"\"))
                    username = username.Substring(username.IndexOf(@"\") + 1);
                // Any failure here, including Single finding no user, is rethrown as
                // AuthenticationException and the inner exception is not kept.
                UserContext.ActiveUser = GetUser(username);
            }
            catch
            {
                throw new AuthenticationException(String.Format("{0} '{1}'", TranslationManager.Instance.Translate("Cannot_login_as_current_user"), username));
            }
        }
        public void Login(string username, string password)
        {
            var user = AuthenticateUser(username, password);
            if (user != null)
                UserContext.ActiveUser = user;
            else
            {
                // Clears the active user on failure so an earlier login does not stay active.
                UserContext.Clear();
                throw new AuthenticationException(TranslationManager.Instance.Translate("Invalid_username_or_password"));
            }
        }

        public User AuthenticateUser(string username, string password)
        {
            var user = GetUserOrDefault(username);
            if (user != null)
            {
                string hash = CreatePasswordHash(password, user.Salt);
                // Compares base64 strings exactly; an unknown user also ends in null.
                if (hash == user.PasswordHash)
                    return user;
            }

            return null;
        }

        public User GetUser(string username)
        {
            return Entities.Users.Single(u => u.Username == username);
        }

        public User GetUserOrDefault(string username)
        {
            return Entities.Users.SingleOrDefault(u => u.Username == username);
        }

        public User GetUser(int id)
        {
            return Entities.Users.Single(u => u.Id == id);
        }

        public User CreateUser(string username, string password)
        {
            // 20 random bytes give a 28-character base64 salt.
            var salt = CreateSalt(20);
            var hash = CreatePasswordHash(password, salt);
            var user = new User()
            {
                Username = username,
                Salt = salt,
                PasswordHash = hash,
            };
            // Added to the context only; the caller must save.
            Entities.Users.Add(user);
            return user;
        }

        public void SetPassword(string username, string password)
        {
            var user = GetUser(username);
            SetPassword(user, password);
        }

        public void SetPassword(int id, string password)
        {
            var user = GetUser(id);
            SetPassword(user, password);
        }

        public void SetPassword(User user, string password)
        {
            var salt = CreateSalt(20);
            var hash = CreatePasswordHash(password, salt);
            user.Salt = salt;
            user.PasswordHash = hash;
            // Marks the whole user Modified; not saved here.
            Entities.Entry(user).State = System.Data.Entity.EntityState.Modified;
        }

        private string CreateSalt(int size)
        {
            var rng = new RNGCryptoServiceProvider();
            byte[] data = new byte[size];
            rng.GetBytes(data);
            return Convert.ToBase64String(data);
        }

        private string CreatePasswordHash(string password, string salt)
        {
            var sha512 = new SHA512Managed();
            // The salt is appended to the password. BlockCopy copies each char as two bytes in
            // machine order, so a 10-char string gives 20 bytes. The 64-byte digest is returned as
            // 88 base64 characters.
            string val = password + salt;
            byte[] data = new byte[val.Length * 2];
            Buffer.BlockCopy(val.ToCharArray(), 0, data, 0, data.Length);
            return Convert.ToBase64String(sha512.ComputeHash(data));
        }
    }
}
