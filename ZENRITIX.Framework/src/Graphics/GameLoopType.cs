namespace ZENRITIX.Framework.Graphics
{
    /// <summary>
    /// The world call a system runs in: EntityWorld.Update or EntityWorld.Draw.
    /// </summary>
    public enum GameLoopType
    {
        Update,
        Draw
    }

    /// <summary>
    /// How the systems of one layer run: one after another, or side by side on the thread pool.
    /// </summary>
    public enum ExecutionType
    {
        Synchronous,
        Asynchronous
    }
}
