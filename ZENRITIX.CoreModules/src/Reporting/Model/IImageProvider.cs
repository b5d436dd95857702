/*
 * Produces a named image of a given size as a memory stream.
 */
using System.Windows;
using System.IO;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public interface IImageProvider
    {
        MemoryStream GenerateImage(string name, Size size);
    }
}
