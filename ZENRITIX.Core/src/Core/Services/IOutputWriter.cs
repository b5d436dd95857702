/*
 * Declares a sink whose one operation writes a string message.
 */
namespace ZENRITIX.Core.Services
{
    public interface IOutputWriter
    {
        void Write(string message);
    }
}
