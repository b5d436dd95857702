namespace Milabex.Core.Security
{
    /// <summary>Checks a user's name and password.</summary>
    public interface IAuthenticationProvider
    {
        bool Authenticate(string username, string password);
    }
}
