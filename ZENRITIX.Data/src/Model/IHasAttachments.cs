/*
 * Exposes the id and object type pair used to key attachments.
 */
namespace ZENRITIX.Data.Model
{
    public interface IHasAttachments
    {
        int Id { get; }
        ObjectType ObjectType { get; }
    }
}
