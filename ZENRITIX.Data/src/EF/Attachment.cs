/*
 * Holds metadata for an attached file: name, path, type, version, date and caption, plus the
 * integer parent and optional object type it belongs to.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class Attachment
    {
        /// <summary>
        /// Makes a shallow copy and resets Id to 0. Path is copied unchanged, so both records point
        /// at the same file.
        /// </summary>
        public Attachment Clone()
        {
            var copy = (Attachment)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public int Type { get; set; }

        public int Version { get; set; }

        public DateTime Date { get; set; }

        public int ParentId { get; set; }

        public string Caption { get; set; }

        public int? ObjectType { get; set; }
    }
}
