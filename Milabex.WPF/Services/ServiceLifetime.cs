namespace Milabex.WPF.Services
{
    /// <summary>
    /// How long a registered service lives. Every service is registered as one shared instance.
    /// </summary>
    public enum ServiceLifetime
    {
        Singleton
    }
}
