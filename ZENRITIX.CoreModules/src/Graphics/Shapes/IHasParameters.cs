namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    /// <summary>
    /// A shape whose control points carry parameters (drawn as parameter handles by BaseShape).
    /// </summary>
    public interface IHasParameters
    {
    }
}
