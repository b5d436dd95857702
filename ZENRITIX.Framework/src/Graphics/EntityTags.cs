/*
 * Holds the tag string that marks the entity serving as the active camera.
 */
namespace ZENRITIX.Framework.Graphics;

public static class EntityTags
{
	public static string ActiveCamera = "Active Camera";
}
