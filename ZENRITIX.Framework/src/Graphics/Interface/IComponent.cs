/*
 * Marker for the data parts an Entity carries. Systems select entities by the component types
 * they hold.
 */
namespace ZENRITIX.Framework.Graphics.Interface
{
    public interface IComponent
    {
    }
}
