/*
 * Authenticates against the database by asking SecurityController for the user; any non-null
 * result counts as success, and the controller is disposed after each call.
 */
using ZENRITIX.Data.Controllers;
using Milabex.Core.Security;

namespace ZENRITIX.Data.Security
{
    public class DatabaseAuthenticationProvider : IAuthenticationProvider
    {
        public bool Authenticate(string username, string password)
        {
            using (SecurityController controller = new SecurityController())
                return controller.AuthenticateUser(username,password) != null;
        }
    }
}
