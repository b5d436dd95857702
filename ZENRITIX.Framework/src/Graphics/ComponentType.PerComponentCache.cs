using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    /// <summary>
    /// Caches one ComponentType per component type T in a static property. It creates and registers
    /// a new one with ComponentTypeManager only when the manager has none for T, so every use of T
    /// shares one Id and one bit.
    /// </summary>
    internal static partial class ComponentType<T> where T : IComponent
    {
        static ComponentType()
        {
            CType = ComponentTypeManager.GetTypeFor<T>();

            // The static constructor runs once per closed T, so the lookup and any registration
            // happen a single time for each component type.
            if (CType == null)
            {
                CType = new ComponentType();
                ComponentTypeManager.SetTypeFor<T>(CType);
            }
        }

        public static ComponentType CType { get; private set; }
    }
}
