/*
 * Renders a world rectangle into an offscreen image and either copies it to the clipboard as PNG
 * or saves it to a PNG file. The constructor fixes the image size and a scale factor from the
 * bounds and a maximum size. ExecuteCore saves the renderer's zoom, center, size and background
 * setting, points the renderer at the bounds, renders once, exports, and then restores the saved
 * state. It cannot be undone.
 */
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.CoreModules.Graphics.Shapes;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using ExportTarget = ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions.ExportTarget;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class ExportViewAction : LayoutAction
    {
        private Rect viewBounds;
        private ExportTarget exportTarget;

        private Size imageSize;
        private double scaleFactor;

        public ExportViewAction(LayoutManager layoutManager, Rect viewBounds, Size maxImageSize, ExportTarget exportTarget) : base(layoutManager)
        {
            this.viewBounds = viewBounds;
            this.exportTarget = exportTarget;

            // scaleFactor is returned through the out parameter and later inverted to give the
            // render zoom.
            this.imageSize = RenderUtils.CalculateImageSize(viewBounds, maxImageSize, out scaleFactor);

            this.Name = TranslationManager.Instance.Translate("Export_view");
        }

        protected override void ExecuteCore()
        {
            double stZoom = LayoutManager.Renderer.DisplayZoom;
            System.Windows.Point stCenter = LayoutManager.Renderer.DisplayCenter;
            bool stInvertBackground = LayoutManager.Renderer.InvertBackground;
            Size stSize = new Size(LayoutManager.Renderer.RenderTarget.Width, LayoutManager.Renderer.RenderTarget.Height);

            // The offscreen image is 32-bit BGRA with render-target and shader-resource flags,
            // sized to the computed image.
            RenderTarget2D renderTarget = RenderTarget2D.New(LayoutManager.Renderer.GraphicsDevice, (int)imageSize.Width, (int)imageSize.Height,
                PixelFormat.B8G8R8A8.UNorm, TextureFlags.RenderTarget | TextureFlags.ShaderResource, 1);

            // The renderer is resized to the image size for this render; the screen size saved
            // above is put back afterwards.
            LayoutManager.Renderer.Resize((int)imageSize.Width, (int)imageSize.Height);
            LayoutManager.Settings.InvertBackground = true;
            LayoutManager.Renderer.DisplayCenter = viewBounds.GetCenter().InvertY();
            // With a scale factor of 4 the zoom becomes 0.25.
            LayoutManager.Renderer.DisplayZoom = (1.0 / scaleFactor);
            LayoutManager.Renderer.Render(viewBounds, renderTarget, 0, Vector2.Zero, true);

            // Export and restoration sit in try/finally, so the image is disposed and the view
            // restored even when saving or the clipboard throws.
            try
            {
            switch (exportTarget)
            {
                case ExportTarget.Clipboard:
                    CopyToClipboard(renderTarget);
                    break;
                case ExportTarget.File:
                    SaveToFile(renderTarget);
                    break;
            }

            }
            finally
            {
            renderTarget.Dispose();

            LayoutManager.Renderer.Resize((int)stSize.Width, (int)stSize.Height);
            LayoutManager.Renderer.DisplayCenter = stCenter;
            LayoutManager.Renderer.DisplayZoom = stZoom;
            LayoutManager.Settings.InvertBackground = stInvertBackground;
            }
        }

        private void CopyToClipboard(RenderTarget2D renderTarget)
        {
            MemoryStream ms = new MemoryStream();
            renderTarget.Save(ms, ImageFileType.Png);
            // The stream is rewound so that the clipboard reads the PNG from its first byte.
            ms.Seek(0, SeekOrigin.Begin);

            // Passing true asks the clipboard to keep the data after the application exits.
            System.Windows.Clipboard.SetDataObject(new System.Windows.DataObject("PNG", ms), true);
        }

        private void SaveToFile(RenderTarget2D renderTarget)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "PNG Image (*.png)| *.png";
                sfd.CheckFileExists = false;
                sfd.CheckPathExists = true;
                sfd.OverwritePrompt = true;
                sfd.AddExtension = true;
                sfd.ValidateNames = true;

                // Cancelling the dialog writes nothing.
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    renderTarget.Save(sfd.FileName, ImageFileType.Png);
                }
            }
        }

        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }

        public override bool CanUnExecute()
        {
            return false;
        }
    }
}
