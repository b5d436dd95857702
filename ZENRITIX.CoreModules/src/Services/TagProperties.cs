/*
 * Presents the tags attached to one parent object, for one tag group, as properties of a single
 * object. These properties serve both a property grid and dynamic member access. The constructor
 * loads the tags once through a TagController. It fills a value cache and builds one
 * TagPropertyDescriptor per distinct tag name. GetProperties hands those descriptors to the grid,
 * and each descriptor reads values back through GetValue. SetValueInternal updates both the cache
 * and the stored tag.
 */
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.CoreModules.Controls;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Dynamic;
using System.Windows;

namespace ZENRITIX.CoreModules.Services
{
    [TypeConverter(typeof(TagPropertiesConverter))]
    public class TagProperties : DynamicObject, ICustomTypeDescriptor
    {
        private int parentId;
        private ObjectType parentType;
        private TagGroup tagGroup;
        /// <summary>
        /// Both dictionaries are keyed by tag name. tagObjects keeps the loaded AttributeTag so it
        /// can be saved, and tagData holds its current value for reading.
        /// </summary>
        private Dictionary<string, AttributeTag> tagObjects = new Dictionary<string, AttributeTag>();
        private Dictionary<string, object> tagData = new Dictionary<string, object>();

        List<PropertyDescriptor> tagPropertyDescriptors = new List<PropertyDescriptor>();

        public TagProperties( int parentId, ObjectType parentType, TagGroup tagGroup )
        {
            this.parentId = parentId;
            this.parentType = parentType;
            this.tagGroup = tagGroup;

            LoadTags();
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// When several tags share a name, only the first one in the list from ListTags is kept.
        /// Later ones get no value entry and no descriptor.
        /// </summary>
        private void LoadTags()
        {
            using ( TagController tagController = new TagController() )
            {
                List<AttributeTag> tags = tagController.ListTags( parentId, parentType, tagGroup );

                foreach ( AttributeTag tag in tags )
                {
                    if ( !tagObjects.ContainsKey( tag.Tag ) )
                    {
                        tagObjects.Add( tag.Tag, tag );
                        tagData.Add( tag.Tag, tag.GetAttributeValue() );

                        TagPropertyDescriptor dynamicProperty = new TagPropertyDescriptor( tag.Tag, tag.GetAttributeType(), GetCustomAttributes( tag ), tag.ReadOnly );
                        tagPropertyDescriptors.Add( dynamicProperty );
                    }
                }
            }
        }

        /// <summary>
        /// Only LongString tags get an attribute: an EditorAttribute naming LongTextEditor, so the
        /// grid can offer that editor. Every other data type gets null.
        /// </summary>
        private Attribute[] GetCustomAttributes( AttributeTag tag )
        {
            switch ( tag.DataType )
            {
                case ( int )TagDataType.LongString:
                    return new Attribute[] { new EditorAttribute( typeof( LongTextEditor ), typeof( LongTextEditor ) ) };
            }

            return null;
        }

        /// <summary>
        /// Dynamic reads of any member name succeed because true is always returned. An unknown
        /// name gives null instead of a binder error.
        /// </summary>
        public override bool TryGetMember( GetMemberBinder binder, out object result )
        {
            result = GetValue( binder.Name );

            return true;
        }

        public override bool TrySetMember( SetMemberBinder binder, object value )
        {
            SetValue( binder.Name, value );

            return true;
        }

        /// <summary>
        /// Returns the cached value, not a fresh read from storage. An unknown name gives null.
        /// </summary>
        public object GetValue( string name )
        {
            if ( tagData.ContainsKey( name ) )
            {
                return tagData[name];
            }

            return null;
        }

        public void SetValue( string name, object value )
        {
        }

        /// <summary>
        /// Writes the cache, copies the value into the loaded AttributeTag, and saves it with
        /// UpdateTag through a short-lived TagController. A name that was never loaded throws
        /// KeyNotFoundException at tagObjects[name], after the cache has already taken the value.
        /// </summary>
        internal void SetValueInternal( string name, object value )
        {
            tagData[name] = value;

            using ( TagController tagController = new TagController() )
            {
                AttributeTag tag = tagObjects[name];
                tag.SetAttributeValue( value );
                tagController.UpdateTag( tag );
            }

            tagData[name] = value;
        }

        #region ICustomTypeDescriptor members

        public AttributeCollection GetAttributes()
        {
            return null;
        }

        public string GetClassName()
        {
            return "Class Name";
        }

        public string GetComponentName()
        {
            return "Component Name";
        }

        public TypeConverter GetConverter()
        {
            return null;
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor( Type editorBaseType )
        {
            return null;
        }

        public EventDescriptorCollection GetEvents( Attribute[] attributes )
        {
            return null;
        }

        public EventDescriptorCollection GetEvents()
        {
            return null;
        }

        /// <summary>
        /// Both overloads return every tag descriptor, ignoring any attribute filter. Each call
        /// builds a new collection from a fresh array.
        /// </summary>
        public PropertyDescriptorCollection GetProperties( Attribute[] attributes )
        {
            return new PropertyDescriptorCollection( tagPropertyDescriptors.ToArray() );
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return new PropertyDescriptorCollection( tagPropertyDescriptors.ToArray() );
        }

        /// <summary>
        /// The descriptors' GetValue casts the component to TagProperties, so this object is
        /// reported as the owner of every property.
        /// </summary>
        public object GetPropertyOwner( PropertyDescriptor pd )
        {
            return this;
        }

        #endregion
    }

    /// <summary>
    /// Describes one tag as a grid property. Values are read through the owning TagProperties by
    /// propertyName. The display name is the tag name, and the property type is the tag's value
    /// type.
    /// </summary>
    public class TagPropertyDescriptor : PropertyDescriptor
    {
        private string displayName;
        private string propertyName;
        private Type tagType;
        private bool isReadOnly;

        public TagPropertyDescriptor( string propertyName, Type tagType, Attribute[] attributes, bool isReadOnly )
            : base( propertyName, attributes )
        {
            this.propertyName = propertyName;
            this.displayName = propertyName;
            this.tagType = tagType;
            this.isReadOnly = isReadOnly;
        }

        public override string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        public override bool CanResetValue( object component )
        {
            return false;
        }

        public override Type ComponentType
        {
            get
            {
                return typeof( string );
            }
        }

        /// <summary>
        /// The component is cast with as, so a component that is not a TagProperties causes a
        /// NullReferenceException here.
        /// </summary>
        public override object GetValue( object component )
        {
            return ( component as TagProperties ).GetValue( propertyName );
        }

        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return tagType;
            }
        }

        public override void ResetValue( object component )
        {
        }

        public override void SetValue( object component, object value )
        {
            ( component as TagProperties ).SetValue( propertyName, value );
        }

        public override bool ShouldSerializeValue( object component )
        {
            return true;
        }
    }
}
