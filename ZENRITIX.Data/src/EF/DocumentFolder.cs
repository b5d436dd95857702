/*
 * Holds a named folder, tied to a parent by an id and an integer parent type.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class DocumentFolder
    {
        public int Id { get; set; }

        public int ParentId { get; set; }

        public int ParentType { get; set; }

        public string Name { get; set; }
    }
}
