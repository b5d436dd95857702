using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Milabex.WPF.DragDrop
{
    public static class TypeUtilities
    {
        /// <summary>
        /// Copies the items into a List&lt;T&gt;, T being the most derived type that all the items share.
        /// </summary>
        public static IEnumerable CreateDynamicallyTypedList(IEnumerable source)
        {
            var items = source.Cast<object>().ToList();
            Type type = GetCommonBaseClass(items.Where(i => i != null).Select(i => i.GetType()));
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (var item in items)
                list.Add(item);
            return list;
        }

        private static Type GetCommonBaseClass(IEnumerable<Type> types)
        {
            Type common = null;
            foreach (var type in types)
            {
                if (common == null)
                {
                    common = type;
                    continue;
                }
                while (!common.IsAssignableFrom(type))
                    common = common.BaseType;
            }
            return common ?? typeof(object);
        }
    }
}
