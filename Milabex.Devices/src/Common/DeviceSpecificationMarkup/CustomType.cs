/*
 * A type that stands for another one and lets a subclass change the properties that reflection
 * sees, as ICustomTypeProvider.GetCustomType hands it to data binding.
 */
namespace Milabex.Devices.Common.DeviceSpecificationMarkup
{
    using System;
    using System.Reflection;

    public class CustomType : TypeDelegator
    {
        public CustomType(Type delegatingType) : base(delegatingType)
        {
        }
    }
}
