/*
 * Draws entities that have a transform and a mesh into the scene's render target, once per
 * processing pass. The constructor builds the vertex layout and loads the mesh effect through the
 * graphics device, so the scene manager's device must exist before this system is created. Each
 * pass picks a camera by tag and builds view and projection matrices from it. It then clears the
 * target according to the camera's flags and draws each entity with its composed world matrix,
 * between BeginMeshRendering and EndMeshRendering. Each draw also hands the device the shadow
 * map's shader resource view, so this pass reads what the shadow-map pass writes.
 */
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Graphics.Systems;
using SharpDX.Direct3D11;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Framework.Systems
{
    public class MeshRenderingSystem : EntityComponentProcessingSystem<Transform3DComponent, MeshRendererComponent>
    {
        private Graphics.MeshEffect meshEffect;
        private InputElement[] meshInputElements;
        private SceneManager sceneManager;

        public MeshRenderingSystem(SceneManager sceneManager)
        {
            this.sceneManager = sceneManager;
            CreateEffects();
        }

        private void CreateEffects()
        {
            // The offsets follow a packed 48-byte vertex: the position is 3 floats at byte 0, the
            // normal is 3 floats at 12, the color is 4 floats at 24, and the texture coordinate is
            // 2 floats at 40. Changing the vertex struct means changing these offsets with it.
            meshInputElements = new[]
            {
                new InputElement("POSITION", 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                new InputElement("NORMAL", 0, SharpDX.DXGI.Format.R32G32B32_Float, 12, 0),
                new InputElement("COLOR", 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 24, 0),
                new InputElement("TEXCOORD", 0, SharpDX.DXGI.Format.R32G32_Float, 40, 0)
            };

            meshEffect = new MeshEffect(sceneManager.GraphicsDevice);
            meshEffect.Load(sceneManager.GraphicsDevice.GetResourceEffect("MeshEffect.fx"));
        }

        protected override void ProcessEntities(IDictionary<int, Entity> entities)
        {
            // Nothing is drawn until the scene has a render target.
            if (sceneManager.RenderTarget == null)
                return;

            // A tagged editor camera takes precedence, and the game's active camera is used only
            // when no editor camera exists. If neither exists, or the chosen entity lacks a camera
            // or a transform, the whole pass draws nothing.
            Entity activeCameraEntity = EntityWorld.TagManager.GetEntity("Editor Camera");
            if (activeCameraEntity == null)
            {
                activeCameraEntity = EntityWorld.TagManager.GetEntity("Active Camera");
            }

            if (activeCameraEntity != null)
            {
                Camera3DComponent activeCameraComponent = activeCameraEntity.GetComponent<Camera3DComponent>();
                Transform3DComponent activeCameraTransform = activeCameraEntity.GetComponent<Transform3DComponent>();

                if (activeCameraComponent != null && activeCameraTransform != null)
                {
                    // The aspect ratio comes from the current viewport, so the projection follows
                    // viewport resizes.
                    float aspectRatio = sceneManager.GraphicsDevice.Viewport.AspectRatio;

                    // Create matrices from the camera
                    Matrix projection = Matrix.PerspectiveFovLH(MathUtil.DegreesToRadians(activeCameraComponent.FieldOfView), aspectRatio, activeCameraComponent.NearPlane, activeCameraComponent.FarPlane);
                    // The view looks from the camera's position one Forward step ahead, using the
                    // camera component's Up, so the transform's orientation is not used for aiming
                    // here.
                    Matrix view = Matrix.LookAtLH(activeCameraTransform.Position, activeCameraTransform.Position + activeCameraComponent.Forward, activeCameraComponent.Up);
                    
                    // Start mesh rendering
                    sceneManager.GraphicsDevice.BeginMeshRendering();

                    // The effect and input layout are bound once for the pass, and every entity
                    // drawn below shares them.
                    sceneManager.GraphicsDevice.BindEffect(meshEffect, meshInputElements);                    
                    
                    // Color clears both the color target (to the camera background) and depth,
                    // while Depth clears only depth. Any other flag clears nothing, so the
                    // previous frame's pixels stay underneath.
                    switch (activeCameraComponent.ClearFlags)
                    {
                        case CameraClearFlags.Color:
                            sceneManager.GraphicsDevice.Clear(sceneManager.RenderTarget, activeCameraComponent.Background.ToSharpDXColor());
                            sceneManager.GraphicsDevice.ClearDepthStencil(sceneManager.RenderTarget);
                            break;
                        case CameraClearFlags.Depth:
                            sceneManager.GraphicsDevice.ClearDepthStencil(sceneManager.RenderTarget);
                            break;
                    }

                    foreach (Entity entity in entities.Values)
                    {
                        RenderEntity(entity, view, projection);
                    }

                    // End mesh rendering
                    sceneManager.GraphicsDevice.EndMeshRendering();
                }
            }    
        }

        /// <summary>
        /// Per-entity processing is left empty because all drawing happens in ProcessEntities,
        /// where the camera setup is shared across entities.
        /// </summary>
        public override void Process(Entity entity, Transform3DComponent component1, MeshRendererComponent component2)
        {
            
        }
        // Renders a single entity
        private void RenderEntity(Entity entity, Matrix view, Matrix projection)
        {
            Transform3DComponent transformComponent = entity.GetComponent<Transform3DComponent>();
            MeshHostComponent meshComponent = entity.GetComponent<MeshHostComponent>();
            MeshRendererComponent meshRendererComponent = entity.GetComponent<MeshRendererComponent>();

            // Entities without a transform, a mesh host or a loaded mesh are skipped silently.
            if (transformComponent != null && meshComponent != null && meshComponent.Mesh != null)
            {
                Matrix world = transformComponent.WorldMatrix;
                Transform3DComponent parentTransform = transformComponent.ParentTransform;

                // The parent chain is multiplied on the right, in the row-vector order SharpDX
                // uses, so the result is child × parent × grandparent. For example, a child offset
                // by (1,0,0) under a parent translated by (0,5,0) ends up at (1,5,0).
                while (parentTransform != null)
                {
                    world = world * parentTransform.WorldMatrix;
                    parentTransform = parentTransform.ParentTransform;
                }

                // SharpDX matrices are row-major, while HLSL constant buffers default to
                // column-major packing, so the combined matrix is transposed before it is stored
                // in the effect data.
                Matrix worldViewProjection = Matrix.Transpose(world * view * projection);
                Matrix worldInverse = Matrix.Invert(world);
                // Set Data for Mesh Effect
                MeshEffectData data = new MeshEffectData()
                {
                    WorldViewProjection = worldViewProjection,
                    WorldInverseTranspose = worldInverse
                };

                meshEffect.SetData(ref data);
                
                // The mesh's buffers must be bound before the draw call, because the draw uses
                // whatever buffers are currently set on the device.
                meshComponent.Mesh.Bind(sceneManager.GraphicsDevice);

                // Meshes with indices are drawn by index count, and the others by vertex count.
                // ShadowMapRenderTarget is dereferenced on both paths, so it must be set whenever
                // RenderTarget is.
                if (meshComponent.Mesh.IndexCount > 0)
                {
                    sceneManager.GraphicsDevice.DrawIndexed(meshComponent.Mesh.IndexCount, sceneManager.ShadowMapRenderTarget.internalShaderResourceView);
                }
                else
                {
                    sceneManager.GraphicsDevice.Draw(meshComponent.Mesh.VertexCount, sceneManager.ShadowMapRenderTarget.internalShaderResourceView);
                }
            }
        }
    }
}
