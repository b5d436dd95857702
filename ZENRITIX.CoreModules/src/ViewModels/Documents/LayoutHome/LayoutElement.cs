/*
 * Declares LayoutElement as a public class with no fields, properties or methods of its own.
 */
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Milabex.Graphics.Direct2D.SceneGraph;
using Milabex.WPF.Core.Services;
using Milabex.WPF.Graphics.ViewModels;
using Milabex.WPF.Services;
using Milabex.WPF.Services.Items;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    public class LayoutElement
    {
    }
}
