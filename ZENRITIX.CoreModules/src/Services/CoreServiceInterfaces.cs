namespace ZENRITIX.Core.Services
{
    // The keys under which ApplicationCoreModule registers its graphics device and attachment viewer services.
    public interface INewGraphicsDeviceService
    {
    }

    public interface IAttachmentViewerService
    {
    }
}
