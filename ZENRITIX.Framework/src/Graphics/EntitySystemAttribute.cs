/*
 * Class-level settings for an entity system: which loop stage it runs in, its layer, and how it
 * executes. The defaults are Update, layer 0 and synchronous. Because AllowMultiple is set, one
 * class can carry several of these.
 */
using System;

namespace ZENRITIX.Framework.Graphics
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class EntitySystemAttribute : Attribute
    {
        public EntitySystemAttribute()
        {
            //Set up some sensible defaults
            GameLoopType = GameLoopType.Update;
            Layer = 0;
            ExecutionType = ExecutionType.Synchronous;
        }

        public GameLoopType GameLoopType { get; set; }
        public int Layer { get; set; }

        public ExecutionType ExecutionType { get; set; }
    }
}
