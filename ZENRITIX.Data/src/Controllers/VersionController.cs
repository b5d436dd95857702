/*
 * Reads and adds Versions rows: all of them, the minors of one major, the majors, or the latest by
 * Applied.
 */
using ZENRITIX.Data.EF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class VersionController : DataController
    {
        public VersionController()
        {
        }

        public List<EF.Version> ListVersions()
        {
            return Entities.Versions.ToList();
        }

        public List<EF.Version> ListMinorVersions(int majorVersion)
        {
            return Entities.Versions.Where(v => v.VersionMajor == majorVersion).OrderBy(c => c.VersionMinor).ToList();
        }

        public List<EF.Version> ListMajorVersions()
        {
            // Majors are rows whose minor is 0, so 2.0 is listed and 2.3 is not.
            return Entities.Versions.Where(v => v.VersionMinor == 0).OrderBy(c => c.VersionMajor).ToList();
        }

        public EF.Version GetLatestVersion()
        {
           // Latest means the most recent Applied value, not the highest number; First throws if
           // the table is empty.
           return (from v in Entities.Versions
                   orderby v.Applied descending
                   select v).First();
        }

        public void AddVersion(EF.Version version)
        {
            Entities.Versions.Add(version);
            // Saved at once.
            Entities.SaveChanges();
        }
    }
}
