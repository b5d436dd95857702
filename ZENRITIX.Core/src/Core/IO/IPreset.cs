/*
 * Declares a named preset with a file name, a built-in flag and file-dialog extension strings.
 */
namespace ZENRITIX.Core.IO
{
    public interface IPreset 
    {
        string Name { get; set; }

        string Filename { get; set; }

        bool IsBuiltinPreset { get; set; }

        string FileExtension { get; }

        string FileDialogSearchString { get; }
    }
}
