/*
 * Holds one appointment record: a subject, details, a start date with an optional end date, and
 * integer parent, appointment-type and object-type fields.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class Appointment
    {
        public int Id { get; set; }

        public string Subject { get; set; }

        public string Details { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int ParentId { get; set; }

        public int AppointmentType { get; set; }

        public int ObjectType { get; set; }
    }
}
