namespace Milabex.WPF.Services
{
    /// <summary>
    /// Base of the application's services (registered with <see cref="ServiceManager"/>).
    /// </summary>
    public abstract class Service
    {
    }
}
