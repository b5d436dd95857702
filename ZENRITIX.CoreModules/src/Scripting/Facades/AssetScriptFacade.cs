/*
 * Exposes a location record to scripts as an asset: its id, type and name, creating or looking up
 * inspections, and attaching tags. Each write opens its own controller in a using block, changes
 * the entity held here and persists it through that controller. CreateInspection also asks the
 * file manager service to create a data folder for the new inspection. It returns a facade tied to
 * both the location and the inspection.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Scripting.Facades;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;
using System;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class AssetScriptFacade : IAssetScriptFacade
    {
        private Data.EF.Location location;
        
        public AssetScriptFacade(Data.EF.Location location)
        {
            this.location = location;
        }

        public int AssetId
        {
            get
            {
                return this.location.Id;
            }
        }

        public int ObjectType
        {
            get
            {
                return this.location.Type;
            }
        }

        public string Name
        {
            get
            {
                return this.location.Name;
            }
            set
            {
                // The held location entity is changed in place, so any other holder of the same
                // instance sees the new name too.
                using (var controller = new Data.Controllers.LocationController())
                {
                    this.location.Name = value;
                    controller.UpdateLocation(this.location);
                }
            }
        }

        public IInspectionScriptFacade CreateInspection(string name)
        {
            using (var controller = new Data.Controllers.InspectionController())
            {
                // StartDate is the local time at creation, and Description starts empty.
                var inspection = new Data.EF.Inspection()
                {
                    Name = name,
                    LocationId = this.location.Id,
                    StartDate = DateTime.Now,
                    Description = ""
                };

                // The inspection is saved first and its data folder created afterwards; if the
                // folder step throws, the saved inspection remains.
                controller.AddInspection(inspection);

                var fileService = ServiceManager.GetService<Core.Services.IFileManagerService>();
                fileService.CreateInspectionDataFolder(inspection);

                return new InspectionScriptFacade(this.location, inspection);
            }

        }

        public IInspectionScriptFacade GetInspection(string name)
        {
            using (var controller = new Data.Controllers.InspectionController())
            {
                // The inspection is looked up by this location's id and the name; whatever the
                // controller returns is wrapped as is.
                var inspection = controller.GetInspection(this.location.Id, name);
                return new InspectionScriptFacade(this.location, inspection);
            }
        }

        public void AddTag(string name, object value, bool readOnly = true)
        {
            using (var controller = new Data.Controllers.TagController())
            {
                // value must not be null, since its runtime type is read. GetTagDataTypeForType
                // returns String for every type, so all tags added here are typed as strings under
                // the Asset object type and tag group.
                var tagType = GetTagDataTypeForType(value.GetType());
                controller.AddTag(this.location, Data.Model.ObjectType.Asset, name, value, TagGroup.Asset, tagType, readOnly);
            }
           
        }

        public TagDataType GetTagDataTypeForType(Type type)
        {
            return TagDataType.String;
        }
    }
}
