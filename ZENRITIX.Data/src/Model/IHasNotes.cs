/*
 * Exposes an entity id and object type that identify an item.
 */
namespace ZENRITIX.Data.Model
{
    public interface IHasNotes
    {
        int EntityId { get; }
        ObjectType EntityType { get; }
    }
}
