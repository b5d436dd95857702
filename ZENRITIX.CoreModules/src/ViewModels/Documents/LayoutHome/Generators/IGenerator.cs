/*
 * Contract for layout generators: Execute receives a Milabex DirectX BaseRenderer, aliased here as
 * SW, and returns nothing, so its results stay with the renderer or the generator.
 */
using ZENRITIX.CoreModules.Rendering;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Generators;
using ZENRITIX.Data.EF;
using ZENRITIX.Devices;
using System.Windows;
using SW = Milabex.Graphics.DirectX;
using SWC = Milabex.Core.Graphics;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Generators
{
    public interface IGenerator
    {
        void Execute(SW.BaseRenderer renderer);
    }
}
