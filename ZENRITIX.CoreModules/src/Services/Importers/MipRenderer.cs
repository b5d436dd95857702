/*
 * Halves textures on the GPU with two shader effects loaded from the Content folder.
 * GenerateDataMip renders into a single-channel 32-bit float target and GenerateImageMip into an
 * 8-bit RGBA target. Each target is half the source width and height, with a floor of 1, and a
 * result can be passed back in to get the next level. The default constructor builds its own
 * service registry, content manager and graphics device service and takes the device from them.
 * The second constructor uses a device and content manager supplied by the caller. Dispose
 * releases resources only for instances built by the default constructor.
 */
using NLog;
using Milabex.Graphics.DirectX;
using System;
using SharpDX.Toolkit;
using System.Diagnostics;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using SharpDX.Toolkit.Content;
using System.Reflection;
using System.IO;
using System.Windows;


namespace ZENRITIX.CoreModules.Services.Importers
{
  public class MipRenderer : IDisposable
  {
    public const int MIPLEVELS = 3;

    Logger logger = LogManager.GetLogger("MipRenderer");

    /// <summary>
    /// Stays null when the second constructor is used, and Dispose checks this to skip resources it
    /// did not create.
    /// </summary>
    SharpDX.Toolkit.GameServiceRegistry services;
    ContentManager contentManager;
    Effect dataMipEffect;
    Effect imageMipEffect;
    /// <summary>
    /// Static, so all instances share one reference. Each default-constructed instance replaces it,
    /// and Dispose clears it only if it still holds that instance's own service.
    /// </summary>
    static ToolkitGraphicsDeviceService graphicsDeviceService;
    GraphicsDevice graphicsDevice;

   /// <summary>
   /// Resolves content from the Content folder beside the entry assembly's location. It registers
   /// the registry, content manager and device service with one another, then takes the device. The
   /// two effects are loaded last, after the device service is registered.
   /// </summary>
   public MipRenderer()
    {
      services = new GameServiceRegistry();
      contentManager = new ContentManager(services);
      contentManager.Resolvers.Add(new FileSystemContentResolver(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location)));
      contentManager.RootDirectory = @"Content";
      services.AddService(typeof(SharpDX.IServiceRegistry), services);
      services.AddService(typeof(IContentManager), contentManager);

      graphicsDeviceService = new ToolkitGraphicsDeviceService();
      graphicsDeviceService.DeviceReset += graphicsDeviceService_DeviceReset;
      graphicsDeviceService.DeviceLost += graphicsDeviceService_DeviceLost;
      services.AddService(typeof(IGraphicsDeviceService), graphicsDeviceService);

     GraphicsDevice = graphicsDeviceService.GraphicsDevice;

      dataMipEffect = contentManager.Load<Effect>(@"Effects\datamipgen", null);
      imageMipEffect = contentManager.Load<Effect>(@"Effects\imagemipgen", null);
    }

    /// <summary>
    /// Borrows the caller's device and content manager and leaves services null, so Dispose
    /// releases nothing for this instance, including the two effects loaded here.
    /// </summary>
    public MipRenderer(GraphicsDevice graphicsDevice, ContentManager contentManager) 
    {
      this.graphicsDevice = graphicsDevice;
      this.contentManager = contentManager;

      dataMipEffect = this.contentManager.Load<Effect>(@"Effects\datamipgen", null);
      imageMipEffect = this.contentManager.Load<Effect>(@"Effects\imagemipgen", null);
    }


    public ContentManager Content
    {
      get
      {
        return contentManager;
      }
    }

    public GraphicsDevice GraphicsDevice
    {
      get
      {
        return graphicsDevice;
      }
      set
      {
        graphicsDevice = value;
      }
    }

    void graphicsDeviceService_DeviceLost(object sender, EventArgs e)
    {
      logger.Trace("ToolkitWriteableBitmapHost.graphicsDeviceService_DeviceLost!");
    }

    void graphicsDeviceService_DeviceReset(object sender, EventArgs e)
    {
      logger.Trace("ToolkitWriteableBitmapHost.graphicsDeviceService_DeviceReset!");
    }



    /// <summary>
    /// Renders sourceTexture into a new single-mip R32 float target, halved per axis by integer
    /// division. For example, 300x5 gives 150x2, and 1x1 stays 1x1. It uses point sampling with
    /// clamping and passes direction to the shader. Unlike GenerateImageMip, it calls Present and
    /// leaves the new target bound. The caller owns the returned texture.
    /// </summary>
    public Texture2DBase GenerateDataMip(Texture2DBase sourceTexture, int direction = 0)
    {
      // Generates a 1 mip level 32bit float texture
      int sWidth = sourceTexture.Width >= 2 ? sourceTexture.Width / 2 : 1;
      int sHeight = sourceTexture.Height >= 2 ? sourceTexture.Height / 2 : 1;
      RenderTarget2D lodTexture = RenderTarget2D.New(GraphicsDevice, sWidth, sHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float, TextureFlags.RenderTarget | TextureFlags.ShaderResource, 1);
      GraphicsDevice.SetRenderTargets(lodTexture);
      GraphicsDevice.SetViewport(new ViewportF(0, 0, sWidth, sHeight));
      GraphicsDevice.SetBlendState( GraphicsDevice.BlendStates.Default);

      dataMipEffect.Parameters["Texture"].SetResource<Texture2DBase>(sourceTexture);
      dataMipEffect.Parameters["TextureSampler"].SetResource<SamplerState>(GraphicsDevice.SamplerStates.PointClamp);
      dataMipEffect.Parameters["Direction"].SetValue<int>(direction);
      dataMipEffect.Techniques[0].Passes[0].Apply();
      GraphicsDevice.Quad.Draw();
      GraphicsDevice.Present();

      return lodTexture;
    }

    /// <summary>
    /// Halves the size as GenerateDataMip does, but into an R8G8B8A8 UNorm target with anisotropic
    /// clamped sampling, and resets the render targets after the draw.
    /// </summary>
    public RenderTarget2D GenerateImageMip(RenderTarget2D sourceTexture)
    {
      // Generates a 1 mip level 8bit texture (same format as input data)
      int sWidth = sourceTexture.Width >= 2 ? sourceTexture.Width / 2 : 1;
      int sHeight = sourceTexture.Height >= 2 ? sourceTexture.Height / 2 : 1;
      RenderTarget2D lodTexture = RenderTarget2D.New(GraphicsDevice, sWidth, sHeight, SharpDX.Toolkit.Graphics.PixelFormat.R8G8B8A8.UNorm, TextureFlags.RenderTarget | TextureFlags.ShaderResource, 1);
      GraphicsDevice.SetRenderTargets(lodTexture);
      GraphicsDevice.SetViewport(new ViewportF(0, 0, sWidth, sHeight));

      imageMipEffect.Parameters["Texture"].SetResource<RenderTarget2D>(sourceTexture);
      imageMipEffect.Parameters["TextureSampler"].SetResource<SamplerState>(GraphicsDevice.SamplerStates.AnisotropicClamp);
      imageMipEffect.Techniques[0].Passes[0].Apply();
      GraphicsDevice.Quad.Draw();
      GraphicsDevice.ResetTargets();

      return lodTexture;
    }


    /// <summary>
    /// Unhooks the device event handlers and disposes both effects, the content manager and the
    /// device service. It then clears services, so a second call returns at once.
    /// </summary>
    public void Dispose()
    {
      // Only the default constructor creates resources owned by this instance
      if (services == null)
        return;

      var ownService = services.GetService(typeof(IGraphicsDeviceService)) as ToolkitGraphicsDeviceService;
      if (ownService != null)
      {
        ownService.DeviceReset -= graphicsDeviceService_DeviceReset;
        ownService.DeviceLost -= graphicsDeviceService_DeviceLost;
      }

      SharpDX.Utilities.Dispose(ref dataMipEffect);
      SharpDX.Utilities.Dispose(ref imageMipEffect);

      var disposableContent = contentManager as IDisposable;
      if (disposableContent != null)
        disposableContent.Dispose();

      var disposableService = ownService as IDisposable;
      if (disposableService != null)
        disposableService.Dispose();

      // Clears the static reference only when no later instance has replaced it with a service of
      // its own.
      if (graphicsDeviceService == ownService)
        graphicsDeviceService = null;

      services = null;
    }

  }
}
