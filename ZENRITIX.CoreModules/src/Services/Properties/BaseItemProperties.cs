/*
 * Abstract base for property-grid wrappers of layout items. It passes the wrapped object to
 * BaseProperties and keeps the LayoutManager so subclasses can run edits through its actions. It
 * also builds a system-group TagProperties for the item. Refresh does nothing here, so subclasses
 * override it when they cache values.
 */
using ZENRITIX.CoreModules.Graphics.Renderers.SharpDX;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Model;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.Services.Properties {
    public abstract class BaseItemProperties : BaseProperties {
        private TagProperties systemProperties;
        protected LayoutManager LayoutManager { get; private set; }


        public BaseItemProperties(object wrappedObject, int parentId, ObjectType objectType, LayoutManager layoutManager) : base(wrappedObject) {
            LayoutManager = layoutManager;
            // The tags are bound to the parent id and object type given by the subclass, not to
            // the wrapped object itself.
            systemProperties = new TagProperties(parentId, objectType, TagGroup.System);
        }

        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Metadata")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::System_tags")]
        [TranslatableDescription("ZENRITIX.CoreModules::System_tags_description")]
        public TagProperties SystemProperties {
            get {
                return systemProperties;
            }
        }

        public virtual void Refresh() {
        }
    }
}
