/*
 * Serializable record for one prefab; ParentId and PrefabType are int? and may be null, unlike Id
 * and ListType.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class Prefab
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public string Name { get; set; }
        public int ListType { get; set; }
        public int? PrefabType { get; set; }
    }
}
