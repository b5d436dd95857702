/*
 * Renders shadow-casting meshes into the scene's shadow-map target from the viewpoint of a fixed
 * directional light. Each pass takes the tagged camera's view frustum and fits an orthographic
 * light projection around it. It then clears the shadow map and draws every entity that casts
 * shadows with that light transform. The effect and layout are created in the constructor from the
 * scene manager's device. The mesh rendering pass later passes this target's shader resource view
 * to its draws.
 */
using System.Collections.Generic;
using System.Linq;
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Graphics.Systems;
using SharpDX.Direct3D11;

namespace ZENRITIX.Framework.Systems
{
    public class ShadowMapRenderingSystem : EntityComponentProcessingSystem<Transform3DComponent, MeshRendererComponent, MeshHostComponent>
    {
        private Graphics.ShadowMapEffect shadowMapEffect;
        private InputElement[] shadowMapInputElements;
        private SceneManager sceneManager;

        /// <summary>
        /// The direction is not normalized, and it points down and diagonally, with equal X and Z
        /// parts.
        /// </summary>
        private Vector3 lightDirection = new Vector3(1, -1, 1);

        public ShadowMapRenderingSystem(SceneManager sceneManager)
        {
            this.sceneManager = sceneManager;
            CreateEffects();
        }

        private void CreateEffects()
        {
            // The layout is the same as the mesh pass up to byte 40, without the texture
            // coordinate, because only position data matters for this pass.
            shadowMapInputElements = new[]
            {
                new InputElement("POSITION", 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
                new InputElement("NORMAL", 0, SharpDX.DXGI.Format.R32G32B32_Float, 12, 0),
                new InputElement("COLOR", 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 24, 0)                
            };

            shadowMapEffect = new ShadowMapEffect(sceneManager.GraphicsDevice);
            shadowMapEffect.Load(sceneManager.GraphicsDevice.GetResourceEffect("ShadowMapEffect.fx"));
        }

        /// <summary>
        /// Fits the light's projection tightly around the camera frustum, so shadow resolution is
        /// spent only on what the camera can see.
        /// </summary>
        private Matrix CreateLightViewProjectionMatrix(BoundingFrustum cameraFrustum)
        {
            // Matrix with that will rotate in points the direction of the light
            Matrix lightRotation = Matrix.LookAtLH(Vector3.Zero, lightDirection, Vector3.Up);

            // Get the corners of the frustum
            Vector3[] frustumCorners = cameraFrustum.GetCorners();

            // Transform the positions of the corners into the direction of the light
            for (int i = 0; i < frustumCorners.Length; i++)
            {
                // All eight frustum corners are rotated into light space, where Z runs along the
                // light direction.
                frustumCorners[i] = Vector3.TransformCoordinate(frustumCorners[i], lightRotation);
            }

            // Find the smallest box around the points
            BoundingBox lightBox = BoundingBox.FromPoints(frustumCorners);

            // For example, a light-space box from (-5,-3,2) to (5,3,12) has size (10,6,10) and
            // center (0,0,7).
            Vector3 boxSize = lightBox.Maximum - lightBox.Minimum;
            Vector3 halfBoxSize = boxSize * 0.5f;

            // The position of the light should be in the center of the back
            // pannel of the box. 
            Vector3 lightPosition = lightBox.Minimum + halfBoxSize;
            // Continuing the example, the light sits at (0,0,2): centered in X and Y, on the box
            // face nearest the light.
            lightPosition.Z = lightBox.Minimum.Z;

            // We need the position back in world coordinates so we transform 
            // the light position by the inverse of the lights rotation
            lightPosition = Vector3.TransformCoordinate(lightPosition, Matrix.Invert(lightRotation));

            // Create the view matrix for the light
            Matrix lightView = Matrix.LookAtLH(lightPosition, lightPosition + lightDirection, Vector3.Up);

            // Create the projection matrix for the light
            // The projection is orthographic since we are using a directional light
            Matrix lightProjection = Matrix.OrthoLH(boxSize.X, boxSize.Y, -boxSize.Z, boxSize.Z);

            // In row-vector order, view is applied before projection.
            return lightView * lightProjection;
        }

        protected override void ProcessEntities(IDictionary<int, Entity> entities)
        {
            // Nothing is drawn until the shadow-map target exists.
            if (sceneManager.ShadowMapRenderTarget == null)
                return;

            Entity activeCameraEntity = EntityWorld.TagManager.GetEntity("Editor Camera");
            if (activeCameraEntity == null)
            {
                activeCameraEntity = EntityWorld.TagManager.GetEntity("Active Camera");
            }

            if (activeCameraEntity != null)
            {
                float aspectRatio = sceneManager.GraphicsDevice.Viewport.AspectRatio;
                // Unlike the mesh pass, the camera's components are used here without null checks,
                // so a tagged camera entity must carry both Camera3DComponent and
                // Transform3DComponent.
                Camera3DComponent activeCameraComponent = activeCameraEntity.GetComponent<Camera3DComponent>();
                Transform3DComponent activeCameraTransform = activeCameraEntity.GetComponent<Transform3DComponent>();

                // Create matrices from the camera
                Matrix projection = Matrix.PerspectiveFovLH(MathUtil.DegreesToRadians(activeCameraComponent.FieldOfView), aspectRatio, activeCameraComponent.NearPlane, activeCameraComponent.FarPlane);
                Matrix view = Matrix.LookAtLH(activeCameraTransform.Position, activeCameraTransform.Position + activeCameraComponent.Forward, activeCameraComponent.Up);
                // The frustum is built from view × projection, so it bounds exactly what this
                // camera renders.
                BoundingFrustum activeCameraFrustum = new BoundingFrustum(Matrix.Multiply(view, projection));


                // Start mesh rendering
                sceneManager.GraphicsDevice.BeginMeshRendering();
                sceneManager.GraphicsDevice.BindEffect(shadowMapEffect, shadowMapInputElements);

                // The shadow map is filled with white at full alpha before any caster is drawn.
                sceneManager.GraphicsDevice.Clear(sceneManager.ShadowMapRenderTarget, new SharpDX.Color4(new SharpDX.Vector3(1,1,1), 1));
                sceneManager.GraphicsDevice.ClearDepthStencil(sceneManager.ShadowMapRenderTarget);

                // The light matrix is computed once per pass and shared by every entity.
                Matrix lightViewProj = CreateLightViewProjectionMatrix(activeCameraFrustum);

                foreach (Entity entity in entities.Values)
                {
                    RenderEntity(entity,lightViewProj);
                } 

                // End mesh rendering
                sceneManager.GraphicsDevice.EndMeshRendering();
            }
        }

        private void RenderEntity(Entity entity, Matrix lightViewProj)
        {
            Transform3DComponent transformComponent = entity.GetComponent<Transform3DComponent>();
            MeshRendererComponent meshRendererComponent = entity.GetComponent<MeshRendererComponent>();
            MeshHostComponent meshComponent = entity.GetComponent<MeshHostComponent>();

            // Meshes whose renderer has CastShadows off are left out of the map, though the mesh
            // pass still draws them.
            if (transformComponent != null && meshComponent != null && meshComponent.Mesh != null && meshRendererComponent != null && meshRendererComponent.CastShadows)
            {
                Matrix world = transformComponent.WorldMatrix;
                Transform3DComponent parentTransform = transformComponent.ParentTransform;

                // The parent chain is composed the same way as in the mesh pass, so both passes
                // place each mesh identically.
                while (parentTransform != null)
                {
                    world = world * parentTransform.WorldMatrix;
                    parentTransform = parentTransform.ParentTransform;
                }
                
                // The per-object product world × light view-projection is transposed for the
                // shader and stored in the LightViewProjection field.
                Matrix worldViewProjection = Matrix.Transpose(world * lightViewProj);

                // Set Data for Mesh Effect
                ShadowMapEffectData data = new ShadowMapEffectData()
                {
                    LightViewProjection = worldViewProjection
                };

                shadowMapEffect.SetData(ref data);

                meshComponent.Mesh.Bind(sceneManager.GraphicsDevice);

                if (meshComponent.Mesh.IndexCount > 0)
                {
                    
                    // Null is passed where the mesh pass passes the shadow map's view, because
                    // this pass is writing that same map.
                    sceneManager.GraphicsDevice.DrawIndexed(meshComponent.Mesh.IndexCount, null);
                }
                else
                {
                    sceneManager.GraphicsDevice.Draw(meshComponent.Mesh.VertexCount, null);
                }
            }
        }

        /// <summary>
        /// Left empty because all drawing happens in ProcessEntities with the shared light matrix.
        /// </summary>
        public override void Process(Entity entity, Transform3DComponent component1, MeshRendererComponent component2, MeshHostComponent component3)
        {
            
        }
    }
}
