/*
 * Blend options are numbered from 1, so a zero value matches none of them.
 */
namespace ZENRITIX.CoreModules.Graphics
{
    public enum BlendMode
    {
        Minimum = 1,
        Maximum = 2,
        Overlay = 3
    }
}
