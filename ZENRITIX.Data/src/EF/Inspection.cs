/*
 * Entity for an inspection with name, description, optional start date and a LocationId.
 * LocationId is a non-nullable int, so every row carries one.
 */
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using ZENRITIX.Data.EF.Mapping;
using MoreLinq;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class Inspection
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public int LocationId { get; set; }
    }
}
