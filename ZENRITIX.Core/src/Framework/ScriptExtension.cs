/*
 * Base types for script extensions: an event base with a parameterless constructor, and an
 * abstract extension with a name and description, bound to an extensible target type.
 */
namespace ZENRITIX.Framework
{
    using Core.Scripting;


    public class ScriptEventBase : ZENRITIX.Core.Events.EventBase
    {
        public ScriptEventBase() : base()
        {
        }
    }

    public abstract class ScriptExtension<T> : IScriptExtension where T : Scripting.IExtensible
    {
        // Instance ------------------------

        #region Properties

        public abstract string Name { get; }

        public abstract string Description { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing by default; subclasses override it to act on the given host and target.
        /// </summary>
        public virtual void Execute(IApplicationHost applicationHost, T extensionTarget)
        {

        }

        #endregion
    }
}
