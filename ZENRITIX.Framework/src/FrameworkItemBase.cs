/*
 * Base for framework items that carry an id and an object-type number. AddTag uses that pair with
 * a tag name to look up an attribute tag through a TagController. It adds a new tag only when none
 * exists and throws a FrameworkException otherwise.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework.Scripting;
using System;

namespace ZENRITIX.Framework
{
    public abstract class FrameworkItemBase : IFrameworkItem
    {
        /// <summary>
        /// The id and object type are the parent of every tag this item adds. Both are set once in
        /// the constructor.
        /// </summary>
        private int id;
        private int objectType;

        public FrameworkItemBase(int id, int objectType)
        {
            this.id = id;
            this.objectType = objectType;
        }

        /// <summary>
        /// Adds a new tag to this object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name">The name of the tag.</param>
        /// <param name="value">The tag value.</param>
        public void AddTag<T>(string name, T value)
        {
            using (TagController tagController = new TagController())
            {
                // A non-null result means this parent already has a tag with that name.
                AttributeTag newTag = tagController.GetTag(this.id, (ObjectType)this.objectType, name);
                if (newTag == null)
                {
                    // New tags are always read-only and in tag group 1. The value is stored as its
                    // ToString text.
                    newTag = new AttributeTag
                    {
                        ParentID = this.id,
                        ParentType = this.objectType,
                        ReadOnly = true,
                        TagGroup = 1,
                        Tag = name,
                        Value = value.ToString(),
                        DataType = (int)GetTagDataType(typeof(T)),
                    };

                    tagController.AddTag(newTag);
                }
                else
                {
                    throw new FrameworkException($"A tag called '{name}' already exists.");
                }
            }
        }

        /// <summary>
        /// Matches the compile-time T exactly. For example, T = int gives Integer, but float, or an
        /// int passed as object, gives Unknown.
        /// </summary>
        private TagDataType GetTagDataType(Type sourceType)
        {
            if (sourceType == typeof(DateTime))
            {
                return TagDataType.DateTime;
            }
            else if (sourceType == typeof(Double))
            {
                return TagDataType.Double;
            }
            else if (sourceType == typeof(Int32))
            {
                return TagDataType.Integer;
            }
            else if (sourceType == typeof(String))
            {
                return TagDataType.String;
            }

            return TagDataType.Unknown;
        }
    }
}
