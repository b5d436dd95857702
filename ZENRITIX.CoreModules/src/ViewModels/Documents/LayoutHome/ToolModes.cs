/*
 * String constants, one for each DocumentToolMode member name.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    public static class ToolModes
    {
        public const string Select = "Select";
        public const string Drag = "Drag";
        /// <summary>
        /// Unlike the other constants, this value differs from its enum member's name.
        /// </summary>
        public const string RectangleSelect = "Rectangle select";
        public const string None = "None";
    }
}
