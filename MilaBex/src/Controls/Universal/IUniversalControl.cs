using System.Drawing;

namespace MilaBex.Controls.Universal
{
    /// <summary>
    /// A control that can show a language-free image in place of its text (universal mode).
    /// </summary>
    public interface IUniversalControl
    {
        void SetImage(Image universal);
        void UniversalEnabled();
        void UniversalDisabled();
    }
}
