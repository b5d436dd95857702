/*
 * Presents one DeviceParameter to reflection as a type whose properties are that parameter's own
 * named entries followed by the ordinary members of DeviceParameter. GetProperties builds and
 * caches the combined list, GetPropertyImpl looks names up in it, and GetParameterType supplies
 * the type every synthetic entry reports.
 */
namespace Milabex.Devices.Common.DeviceSpecificationMarkup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public class DeviceParameterCustomType : CustomType
    {
        private DeviceParameter deviceParameter;
        /// <summary>
        /// Filled on the first GetProperties call and reused afterwards, so the bindingAttr of that
        /// first call decides which DeviceParameter members it holds.
        /// </summary>
        private List<PropertyInfo> properties;

        public DeviceParameterCustomType(DeviceParameter deviceParameter) : base(typeof(DeviceParameter))
        {
            this.deviceParameter = deviceParameter;
        }

        public override PropertyInfo[] GetProperties(BindingFlags bindingAttr)
        {
            if (this.properties == null)
            {
                this.properties = new List<PropertyInfo>();
                foreach (var deviceParameterProperty in this.deviceParameter.Properties)
                {
                    // Every synthetic property gets the same type, taken from the whole
                    // parameter's DataType; for example, a Double parameter makes each entry
                    // report double.
                    this.properties.Add(new CustomPropertyInfo(deviceParameterProperty.Name, this.GetParameterType(this.deviceParameter), typeof(DeviceParameter)));
                }

                this.properties.AddRange(typeof(DeviceParameter).GetProperties(bindingAttr));
            }

            return this.properties.ToArray();
        }
        protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
        {
            // Synthetic entries come first in the list, so on a name clash with a real
            // DeviceParameter member the synthetic one wins, and an unknown name yields null.
            return this.GetProperties(bindingAttr).FirstOrDefault(prop => prop.Name == name);
        }
        public Type GetParameterType(DeviceParameter deviceParameter)
        {
            switch (deviceParameter.DataType)
            {
                case Milabex.Devices.DeviceParameterType.Boolean:
                    return typeof(bool);
                case Milabex.Devices.DeviceParameterType.Byte:
                    return typeof(byte);
                case Milabex.Devices.DeviceParameterType.Double:
                    return typeof(double);
                case Milabex.Devices.DeviceParameterType.Integer:
                    return typeof(int);
                case Milabex.Devices.DeviceParameterType.String:
                    return typeof(string);
                default:
                    throw new Exception("Unsupported parameter type");
            }
        }
    }
}
