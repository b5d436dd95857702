/*
 * Holds the world's systems by game loop (Update or Draw) and layer. Layers run in ascending order;
 * the systems of a layer set to Asynchronous run side by side, the others in the order they were set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZENRITIX.Framework.Graphics.Systems;

namespace ZENRITIX.Framework.Graphics
{
    public sealed class SystemManager
    {
        private sealed class SystemEntry
        {
            public EntitySystem System;
            public GameLoopType GameLoopType;
            public int Layer;
            public ExecutionType ExecutionType;
        }

        private readonly EntityWorld entityWorld;
        private readonly List<SystemEntry> entries = new List<SystemEntry>();

        internal SystemManager(EntityWorld entityWorld)
        {
            this.entityWorld = entityWorld;
        }

        public T SetSystem<T>(T system, GameLoopType gameLoopType, int layer = 0, ExecutionType executionType = ExecutionType.Synchronous)
            where T : EntitySystem
        {
            system.EntityWorld = entityWorld;
            entries.Add(new SystemEntry { System = system, GameLoopType = gameLoopType, Layer = layer, ExecutionType = executionType });

            // Entities made before the system was set are offered to it at once.
            foreach (Entity entity in entityWorld.EntityManager.ActiveEntities)
            {
                system.OnChange(entity);
            }

            return system;
        }

        internal void Refresh(Entity entity)
        {
            foreach (SystemEntry entry in entries)
            {
                entry.System.OnChange(entity);
            }
        }

        internal void Run(GameLoopType gameLoopType)
        {
            foreach (IGrouping<int, SystemEntry> layer in entries.Where(e => e.GameLoopType == gameLoopType).GroupBy(e => e.Layer).OrderBy(g => g.Key))
            {
                List<SystemEntry> asynchronous = layer.Where(e => e.ExecutionType == ExecutionType.Asynchronous).ToList();
                foreach (SystemEntry entry in layer.Where(e => e.ExecutionType == ExecutionType.Synchronous))
                {
                    entry.System.Process();
                }

                Parallel.ForEach(asynchronous, entry => entry.System.Process());
            }
        }
    }
}
