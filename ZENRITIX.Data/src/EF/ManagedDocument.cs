/*
 * Holds a named document record that refers to stored content through the FileId string and to its
 * parent by id and type.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class ManagedDocument
    {
        /// <summary>
        /// Makes a shallow copy with Id reset to 0. FileId is kept, so both records refer to the
        /// same stored content.
        /// </summary>
        public ManagedDocument Clone()
        {
            var copy = (ManagedDocument)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        public int Id { get; set; }

        public int ParentId { get; set; }

        public int ParentType { get; set; }

        public string Name { get; set; }

        public string FileId{ get; set; }

        public string Notes{ get; set; }
    }
}
