/*
 * Holds a note with a subject, body, date and user id, an optional position given by Left and Top,
 * a display value, and an integer parent and object type.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class Note
    {
        /// <summary>
        /// Makes a shallow copy with Id reset to 0, keeping the date, position and parent.
        /// </summary>
        public Note Clone()
        {
            var copy = (Note)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }

        public int Id { get; set; }

        public DateTime? Date { get; set; }

        public int? UserId { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public int? ParentId { get; set; }

        public double? Left { get; set; }

        public double? Top { get; set; }

        public int? Display { get; set; }

        public int ObjectType { get; set; }
    }
}
