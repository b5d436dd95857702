/*
 * Class-level pool settings for component types. A bare attribute describes a pool that starts
 * with 10 items, grows by 10, can be resized and serves a single thread. The components here
 * override these values to 5 and 20.
 */
using System;

namespace ZENRITIX.Framework.Graphics
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ComponentPoolAttribute : Attribute
    {
        public ComponentPoolAttribute()
        {
            //Set up some sensible defaults
            InitialSize = 10;
            ResizeSize = 10;

            IsResizable = true;
            IsSupportMultiThread = false;
        }

        public int InitialSize { get; set; }
        public int ResizeSize { get; set; }
        public bool IsResizable { get; set; }

        //A pool can either be for a single thread or
        //support multiple threads.  The multiple threads have
        //additional thread synchronisation to allow multiple threads
        public bool IsSupportMultiThread { get; set; }
    }
}
