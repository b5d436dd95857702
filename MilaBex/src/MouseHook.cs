namespace MilaBex
{
    /// <summary>
    /// The global mouse hook of the live translation. Nothing here starts a hook (it needs the
    /// Windows user32 hook calls), so Stop has nothing to release.
    /// </summary>
    public static class MouseHook
    {
        public static void Stop()
        {
        }
    }
}
