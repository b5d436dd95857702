// Stand-in for Actipro's syntax languages (text library): a language is a named set of services.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.Text
{
    public interface ISyntaxLanguage
    {
        void RegisterService<T>(T service) where T : class;

        T GetService<T>() where T : class;
    }
}

namespace ActiproSoftware.Text.Implementation
{
    public class SyntaxLanguage : ISyntaxLanguage
    {
        private readonly List<object> services = new List<object>();

        /// <summary>Adds a service; a later service of the same type replaces the earlier one.</summary>
        public void RegisterService<T>(T service) where T : class
        {
            if (service == null)
                throw new ArgumentNullException(nameof(service));
            services.RemoveAll(s => s.GetType() == service.GetType());
            services.Add(service);
        }

        /// <summary>The last registered service that is a <typeparamref name="T"/>, or null.</summary>
        public T GetService<T>() where T : class
        {
            return services.OfType<T>().LastOrDefault();
        }
    }
}
