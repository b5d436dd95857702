using System.Drawing.Drawing2D;

namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// A floor plate of a tank: its name and its outline in tank coordinates.
    /// </summary>
    public interface IPlate
    {
        string Name { get; set; }
        GraphicsPath GetPath();
    }
}
