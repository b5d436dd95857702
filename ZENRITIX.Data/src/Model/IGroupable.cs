/*
 * Items with a nullable group id and an integer z-order.
 */
using System;

namespace ZENRITIX.Data.Model
{
    public interface IGroupable
    {
        Nullable<int> GroupId { get; set; }
        int ZIndex { get; set; }
    }
}
