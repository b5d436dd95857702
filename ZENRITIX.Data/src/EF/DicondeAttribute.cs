/*
 * Plain entity row describing one named attribute by tag, VR, VM, type and optional module, with a
 * nullable Active flag. It has no behaviour, and its table layout comes from DicondeAttributeMap,
 * which the context registers.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using ZENRITIX.Data.EF.Mapping;
using System.Reflection;
using ZENRITIX.Core.IO;
using System.IO.Compression;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class DicondeAttribute
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Tag { get; set; }
        public string VR { get; set; }
        public string VM { get; set; }
        public string Type { get; set; }
        public int? Module { get; set; }
        public string Description { get; set; }
        public bool? Active { get; set; }
    }
}
