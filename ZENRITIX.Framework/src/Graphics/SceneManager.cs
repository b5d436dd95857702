/*
 * Owns the entity world, its default camera and the textures a frame is drawn into, and hands each
 * finished frame to a WPF image source. The constructor builds the world with physics and behavior
 * systems on the update loop and with shadow-map and mesh rendering systems on the draw loop, then
 * adds the camera entity. CreateRenderTargets must run before Draw, because Draw reads
 * RenderTarget's size. Each Draw renders into RenderTarget, flushes, copies the result into a
 * separate shared texture and binds that texture to the image source.
 */
using System.Windows.Controls;
using ZENRITIX.Framework.Systems;
using SharpDX.Direct3D;
using Milabex.Graphics.DirectX;

namespace ZENRITIX.Framework.Graphics;

public class SceneManager
{
	Milabex.Graphics.DirectX.DXImageSource dxImageSource;
	Texture sharedRenderTarget;
	System.Windows.Size renderTargetSize;

	internal GraphicsDevice GraphicsDevice { get; private set; }
	internal Texture RenderTarget { get; private set; }
	internal Texture ShadowMapRenderTarget { get; private set; }
	internal EntityWorld Scene { get; private set; }
	public Entity Camera { get; private set; }
	
	public SceneManager(GraphicsDevice graphicsDevice, Milabex.Graphics.DirectX.DXImageSource dxImageSource)
	{
		this.GraphicsDevice = graphicsDevice;
		this.dxImageSource = dxImageSource;
		this.MouseState = new MouseState();
		
		// CreateScene must come first, because the camera entity is created in Scene.
		CreateScene();
		CreateDefaultCamera();
	}

    internal void CreateRenderTargets(System.Windows.Size size)
	{
		// The previous targets are disposed before they are replaced, so this can run again with a
		// new size; only the first texture is created as a shared resource, and the Direct2D
		// target is built over RenderTarget.
		this.renderTargetSize = size;

		if (sharedRenderTarget != null)
			sharedRenderTarget.Dispose();

		if (RenderTarget != null)
			RenderTarget.Dispose();

		if (ShadowMapRenderTarget != null)
			ShadowMapRenderTarget.Dispose();

		sharedRenderTarget = GraphicsDevice.CreateTexture(size, TextureUsage.Color, sharedResource: true);
		RenderTarget = GraphicsDevice.CreateTexture(size, TextureUsage.Color, canDisposeTexture2D: true);
		ShadowMapRenderTarget = GraphicsDevice.CreateTexture(size, TextureUsage.Color, canDisposeTexture2D: true);

		GraphicsDevice.CreateD2DRenderTarget(RenderTarget);
	}

	public System.Windows.Size RenderTargetSize { get { return renderTargetSize; } }
	public MouseState MouseState { get; internal set; }
	
	private void CreateDefaultCamera()
	{
		// The camera is an ordinary entity with camera and transform components, marked as the
		// active one by its tag.
		Camera = Scene.CreateEntity();
		Camera3DComponent camera = new Camera3DComponent() { Background = Color.Black, CullMode = CameraCullMode.Clockwise, Wireframe = true};
		Camera.AddComponent<Camera3DComponent>(camera);
		Camera.AddComponent<Transform3DComponent>(new Transform3DComponent());
		Camera.Tag = EntityTags.ActiveCamera;
    }
    
	private void CreateScene()
	{
		Scene = new EntityWorld(false, true, false);
		Scene.SystemManager.SetSystem<PhysicsProcessingSystem>(new PhysicsProcessingSystem(), GameLoopType.Update, 0, ExecutionType.Synchronous);
		Scene.SystemManager.SetSystem<BehaviorProcessingSystem>(new BehaviorProcessingSystem(), GameLoopType.Update, 0, ExecutionType.Synchronous);
		// Both rendering systems are handed this manager at construction.
		Scene.SystemManager.SetSystem<ShadowMapRenderingSystem>(new ShadowMapRenderingSystem(this), GameLoopType.Draw, 0, ExecutionType.Synchronous);
		Scene.SystemManager.SetSystem<MeshRenderingSystem>(new MeshRenderingSystem(this), GameLoopType.Draw, 0, ExecutionType.Synchronous);
		Scene.InitializeAll(false);
	}

	internal void Update(RenderParams renderParams)
	{
		Scene.Update(renderParams.ElapsedTicks);
	}

	internal void Draw(RenderParams renderParams)
	{
		// The float size is truncated to whole pixels, so a width of 800.6 gives 800.
		GraphicsDevice.SetViewport(new RawViewportf(0, 0, (int)RenderTarget.Size.Width, (int)RenderTarget.Size.Height));

		GraphicsDevice.SetRenderTarget(RenderTarget);

		Scene.Draw();

		GraphicsDevice.Flush();

		// The scene is drawn into RenderTarget and copied out afterwards; the image source is only
		// ever bound to the shared texture.
		GraphicsDevice.CopyToSharedTexture(RenderTarget, sharedRenderTarget);
		GraphicsDevice.BindTextureToDXImageSource(sharedRenderTarget, dxImageSource);
	}

	/// <summary>
	/// Every entity made through this method starts with a Transform3DComponent.
	/// </summary>
	public Entity CreateEntity()
	{
		var entity = Scene.CreateEntity();
		entity.AddComponent<Transform3DComponent>(new Transform3DComponent());

		return entity;
    }

    public void DeleteEntity(Entity entity)
    {
		Scene.DeleteEntity(entity);
	}
}
