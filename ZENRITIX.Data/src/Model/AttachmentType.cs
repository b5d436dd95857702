/*
 * Attachment kinds with explicit values: primary image, document, DXF model.
 */
namespace ZENRITIX.Data.Model
{
    public enum AttachmentType
    {
        PrimaryImage = 1,
        Document = 2,
        DXFModel = 3
    }
}
