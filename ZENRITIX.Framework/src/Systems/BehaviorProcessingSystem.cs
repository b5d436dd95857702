/*
 * Runs the behaviors attached to an entity through its BehaviorHostComponent. When the entity is
 * added, each behavior gets one Initialize call with that entity. After that, each processing pass
 * calls Execute on every behavior in list order, so initialization has already happened before the
 * first Execute.
 */
using ZENRITIX.Framework.Graphics;
using ZENRITIX.Framework.Graphics.Systems;

namespace ZENRITIX.Framework.Systems
{
    public class BehaviorProcessingSystem : EntityComponentProcessingSystem<BehaviorHostComponent>
    {
        public override void OnAdded(Entity entity)
        {
            BehaviorHostComponent scriptComponent = entity.GetComponent<BehaviorHostComponent>();

            if (scriptComponent != null)
            {
                foreach (Behavior behavior in scriptComponent.Behaviors)
                {
                    behavior.Initialize(entity);
                }
            }
        }

        public override void Process(Entity entity, BehaviorHostComponent scriptComponent)
        {
            foreach (Behavior behavior in scriptComponent.Behaviors)
            {
                behavior.Execute(entity);
            }
        }
    }
}
