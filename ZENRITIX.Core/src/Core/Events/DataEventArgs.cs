/*
 * A general payload that carries one value of any type.
 */
using System;

namespace ZENRITIX.Core.Events
{
    /// <summary>
    /// Defines the arguments of an event holding a value of type TData.
    /// </summary>
    /// <typeparam name="TData">The type of the data</typeparam>
    public class DataEventArgs<TData> : EventArgs
    {
        /// <summary>
        /// The field is readonly and set only in the constructor, so the wrapper cannot be changed
        /// to point at another value after publication.
        /// </summary>
        private readonly TData _value;

        /// <summary>                                                                    
        /// Initializes a new instance of the <see cref="DataEventArgs{TData}"/> class.
        /// </summary>                                                                   
        /// <param name="value">The value to pass as arugment.</param>                   
        public DataEventArgs(TData value)
        {
            _value = value;
        }

        /// <summary>                                       
        /// Gets the value to pass as arugment.             
        /// </summary>                                      
        public TData Value
        {
            get { return _value; }
        }
    }
}
