using System;
using System.Collections.Generic;

namespace Milabex.WPF.Services
{
    /// <summary>
    /// Keeps the tool window types that modules register, in the order of registration.
    /// </summary>
    public static class ToolWindowService
    {
        private static readonly List<Type> windowTypes = new List<Type>();

        public static IEnumerable<Type> WindowTypes
        {
            get { return windowTypes.AsReadOnly(); }
        }

        public static void RegisterWindowType<T>()
        {
            if (!windowTypes.Contains(typeof(T)))
                windowTypes.Add(typeof(T));
        }
    }
}
