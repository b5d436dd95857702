/*
 * Property-grid wrapper for a section shape. It registers system tags under the section's id as a
 * BScan object, and reports the shape's entity id and type for notes. Name edits run through the
 * ActionManager.
 */
using ZENRITIX.CoreModules.Graphics.Renderers.SharpDX;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties {
    public class SectionProperties : BaseItemProperties, IHasNotes {
        private SectionShape sectionShape;

        /// <summary>
        /// System tags are keyed by Section.Id with ObjectType.BScan.
        /// </summary>
        public SectionProperties(SectionShape sectionShape, LayoutManager layoutManager) : base(sectionShape, sectionShape.Section.Id, ObjectType.BScan, layoutManager) {
            this.sectionShape = sectionShape;
        }


        [Browsable(false)]
        public int EntityId {
            // Taken from the shape's Entity rather than its Section, which is the id used for the
            // tags.
            get { return sectionShape.Entity.Id; }
        }

        [Browsable(false)]
        public ObjectType EntityType {
            get { return ObjectType.BScan; }
        }

        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Category_general")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Notes")]
        public string _Notes {
            // Always shows an empty string, and any value assigned is discarded.
            get {
                return "";
            }
            set {
            }
        }

        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Category_general")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Name")]
        public string Name {
            get {
                return sectionShape.Section.Name;
            }
            set {
                // Only a real change creates an EditPropertyAction, so assigning the same name
                // adds no action.
                if (sectionShape.Section.Name != value) {
                    LayoutManager.ActionManager.Execute(new EditPropertyAction<string>(LayoutManager, this, sectionShape.Section, () => sectionShape.Section.Name, value));
                }
            }
        }
    }
}
