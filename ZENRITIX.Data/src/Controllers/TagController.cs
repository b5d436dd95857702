/*
 * Stores name/value attribute tags on any object, keyed by the parent's id plus the ObjectType
 * value stored as an int. The typed AddTag overloads build a tag from a scan, an inspection or a
 * location, and turn the value into an invariant-culture string. Add, Update and Remove only
 * change context state; no method here calls SaveChanges. Lookups filter by parent, by tag group
 * or by name.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class TagController : DataController
    {
        public TagController()
        {
        }

        public List<AttributeTag> ListTags(int parentId, ObjectType objectType)
        {
            // The enum is cast to int because ParentType holds its numeric value.
            return Entities.AttributeTags.Where(t => t.ParentID == parentId && t.ParentType == (int)objectType).ToList();
        }

        public List<AttributeTag> ListTags(int parentId, ObjectType objectType, TagGroup tagGroup)
        {
            return Entities.AttributeTags.Where(t => t.ParentID == parentId && t.ParentType == (int)objectType && t.TagGroup == (int)tagGroup).ToList();
        }

        public AttributeTag GetTag(int id)
        {
            // Single throws when no tag has this id.
            return Entities.AttributeTags.Single(t => t.Id == id);
        }

        public void AddTag(AttributeTag tag)
        {
            // Only added to the context; persisted on a later SaveChanges.
            Entities.AttributeTags.Add(tag);
        }

        /// <summary>
        /// Defaults: ScanProcess group, String data type, writable. Invariant culture writes 1.5 as
        /// "1.5" whatever the locale, and a null value becomes an empty string.
        /// </summary>
        public void AddTag(Scan scan, string name, object value, TagGroup tagGroup = TagGroup.ScanProcess, TagDataType dataType = TagDataType.String, bool readOnly = false)
        {
            var tag = new AttributeTag()
            {
                ParentID = scan.Id,
                ParentType = (int)ObjectType.Scan,
                Tag = name,
                Value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
                DataType = (int)dataType,
                TagGroup = (int)tagGroup,
                ReadOnly = readOnly,
            };
            AddTag(tag);
        }

        public void AddTag(Inspection inspection, string name, object value, TagGroup tagGroup, TagDataType dataType, bool readOnly = false)
        {
            var tag = new AttributeTag()
            {
                ParentID = inspection.Id,
                ParentType = (int)ObjectType.Inspection,
                Tag = name,
                Value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
                DataType = (int)dataType,
                TagGroup = (int)tagGroup,
                ReadOnly = readOnly,
            };
            AddTag(tag);
        }

        public void AddTag(Location location, ObjectType locationType, string name, object value, TagGroup tagGroup, TagDataType dataType, bool readOnly = false)
        {
            // ParentType comes from the caller's locationType, not a fixed value, so one Location
            // type can be tagged under different object types.
            var tag = new AttributeTag()
            {
                ParentID = location.Id,
                ParentType = (int)locationType,
                Tag = name,
                Value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
                DataType = (int)dataType,
                TagGroup = (int)tagGroup,
                ReadOnly = readOnly,
            };
            AddTag(tag);
        }

        public AttributeTag GetTag(int parentId, ObjectType parentType, string name)
        {
            // Returns null when no tag has the name; if several match, no order is applied, so
            // which one comes back is not fixed.
            return Entities.AttributeTags.Where(t => t.ParentType == (int)parentType && t.ParentID == parentId && t.Tag == name).FirstOrDefault();
        }

        private TagDataType GetDataType(object value)
        {
            // Only a value of runtime type String maps to String; every other type gives Unknown,
            // and a null value throws on GetType.
            switch (value.GetType().Name)
            {
                case "String":
                    return TagDataType.String;

                default:
                    return TagDataType.Unknown;
            }
        }

        public void UpdateTag(AttributeTag tag)
        {
            var entry = Entities.Entry(tag);
            if (entry.State == System.Data.Entity.EntityState.Detached)
                Entities.AttributeTags.Attach(tag);
            // Added tags stay Added; all others are marked Modified so every column is written.
            if (entry.State != System.Data.Entity.EntityState.Added)
                entry.State = System.Data.Entity.EntityState.Modified;
        }

        public void RemoveTag(AttributeTag tag)
        {
            var entry = Entities.Entry(tag);
            // A detached tag is attached first so Remove can act on it; it is deleted on the next
            // SaveChanges.
            if (entry.State == System.Data.Entity.EntityState.Detached)
                Entities.AttributeTags.Attach(tag);
            Entities.AttributeTags.Remove(tag);
        }
    }
}
