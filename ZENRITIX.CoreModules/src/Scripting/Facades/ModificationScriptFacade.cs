/*
 * Exposes a modification shape on a layout to scripts. Only Name works: reading returns the
 * modification's name, and setting it saves through a ShapeController, then publishes a
 * layout-modified event and refreshes the property editor. Bounds, Layout, GetMeasurements and
 * SetMask throw NotSupportedException, so scripts calling them get that exception.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.CoreModules.Graphics.Shapes;
using System;
using System.Windows;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class ModificationScriptFacade : LayoutItemScriptFacade, IModificationScriptFacade
    {
        /// <summary>
        /// Shape whose Modification entity holds the name that scripts read and set.
        /// </summary>
        private ModificationShape modificationShape;

        public ModificationScriptFacade(ModificationShape modificationShape, LayoutManager layoutManager) : base(layoutManager)
        {
            this.modificationShape = modificationShape;
        }

        public Rect Bounds
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public ILayoutScriptFacade Layout
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string Name
        {
            get
            {
                return this.modificationShape.Modification.Name;
            }
            set
            {
                using (var controller = new Data.Controllers.ShapeController())
                {
                    // The entity is changed before UpdateModification so the saved record carries
                    // the new name.
                    this.modificationShape.Modification.Name = value;

                    controller.UpdateModification(this.modificationShape.Modification);

                    this.PublishLayoutModifiedEvent();
                    this.UpdatePropertyTool();
                }
            }
        }

        public float[] GetMeasurements()
        {
            throw new NotSupportedException();
        }

        public void SetMask(float[] maskData)
        {
            throw new NotSupportedException();
        }
    }
}
