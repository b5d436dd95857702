/*
 * A property that exists only by name: reading and writing it go through the declaring type's
 * GetPropertyValue(name) and SetPropertyValue(name, value), as DeviceParameter provides them.
 */
namespace Milabex.Devices.Common.DeviceSpecificationMarkup
{
    using System;
    using System.Globalization;
    using System.Reflection;

    public class CustomPropertyInfo : PropertyInfo
    {
        private readonly string name;
        private readonly Type propertyType;
        private readonly Type declaringType;

        public CustomPropertyInfo(string name, Type propertyType, Type declaringType)
        {
            this.name = name;
            this.propertyType = propertyType;
            this.declaringType = declaringType;
        }

        public override string Name => name;
        public override Type PropertyType => propertyType;
        public override Type DeclaringType => declaringType;
        public override Type ReflectedType => declaringType;
        public override PropertyAttributes Attributes => PropertyAttributes.None;
        public override bool CanRead => true;
        public override bool CanWrite => true;

        public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            return declaringType.GetMethod("GetPropertyValue").Invoke(obj, new object[] { name });
        }

        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            declaringType.GetMethod("SetPropertyValue").Invoke(obj, new object[] { name, value });
        }

        public override MethodInfo[] GetAccessors(bool nonPublic) => new MethodInfo[0];
        public override MethodInfo GetGetMethod(bool nonPublic) => null;
        public override MethodInfo GetSetMethod(bool nonPublic) => null;
        public override ParameterInfo[] GetIndexParameters() => new ParameterInfo[0];
        public override object[] GetCustomAttributes(bool inherit) => new object[0];
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => new object[0];
        public override bool IsDefined(Type attributeType, bool inherit) => false;
    }
}
