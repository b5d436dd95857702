using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Versioning.Updates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZENRITIX.Data.Versioning
{
    public static class DatabaseUpdater
    {
        public static void CheckUpdateDatabase()
        {
            using (var controller = new VersionController())
            {
                var databaseVersion = controller.GetLatestVersion();
                if (databaseVersion.VersionMajor != RELEASENUMBER || databaseVersion.VersionMinor != SCRIPTNUMBER)
                {
                    if ((databaseVersion.VersionMajor > RELEASENUMBER) || (databaseVersion.VersionMajor == RELEASENUMBER && databaseVersion.VersionMinor > SCRIPTNUMBER))
                    { //we can't run backup updates to an older year automatically - this has to be a manual procees
                        ThrowIncompatibilityException(databaseVersion);
                    }
                    else if ((databaseVersion.VersionMajor < RELEASENUMBER) || (databaseVersion.VersionMajor == RELEASENUMBER && databaseVersion.VersionMinor < SCRIPTNUMBER))
                    {
                        RunUpdates(databaseVersion, controller);
                    }
                }
            }
        }

        private static void ThrowIncompatibilityException(EF.Version databaseVersion)
        {
            throw new Exception(string.Format("Incompatible database version Software:{0}.{1} Database:{2}.{3}", RELEASENUMBER, SCRIPTNUMBER, databaseVersion.VersionMajor, databaseVersion.VersionMinor));
        }

        private static void RunUpdates(EF.Version databaseVersion, VersionController versionController)
        {
            //this can include the possibility of importing updates from older years if we have support it
            if (databaseVersion.VersionMajor == RELEASENUMBER)
            { //we need to run all updates for the current year in order
                RunVersionUpdates(databaseVersion, versionController);
            }
            else if (databaseVersion.VersionMajor < RELEASENUMBER)
            {
                RunVersionUpdates(databaseVersion, versionController);
            }
            else
            {
                ThrowIncompatibilityException(databaseVersion);
            }
        }

        private static void RunPatchUpdates(EF.Version databaseVersion, VersionController versionController)
        {
            var versions = versionController.ListMinorVersions(databaseVersion.VersionMajor);
        }

        private static void RunVersionUpdates(EF.Version databaseVersion, VersionController versionController)
        {
            var appliedVersions = versionController.ListVersions();            

            //run updates including the current patch number
            foreach (var versionUpdate in VersionUpdates)
            {
                if(versionUpdate.ApplicationVersion > RELEASENUMBER)
                {
                    continue;   //we don't want to run updates for later releases
                }
                if (NotApplied(versionUpdate, appliedVersions))
                {
                    //run the update
                    versionUpdate.Apply();
                }
            }
        }

        private static bool NotApplied(VersionUpdate versionUpdate, List<EF.Version> appliedUpdates)
        {
            foreach(var av in appliedUpdates)
            {
                if(av.VersionMajor == versionUpdate.ApplicationVersion && av.VersionMinor == versionUpdate.ScriptNumber)
                {
                    return false;
                }
            }
            return true;
        }

        private static List<VersionUpdate> VersionUpdates
        {
            get
            {
                //find all the subclasses of VersionUpdate and construct instances of them
                var list = new List<VersionUpdate>();
                foreach (var type in Assembly.GetExecutingAssembly().ExportedTypes)
                {
                    if (typeof(VersionUpdate).IsAssignableFrom(type) && type.Name != "VersionUpdate")
                    {
                        list.Add((VersionUpdate)Activator.CreateInstance(type));
                    }
                }
                //return them ordered by year and script number
                return list.OrderBy(v => v.ApplicationVersion).ThenBy(v => v.ScriptNumber).ToList();
            }
        }

        /// <summary>
        /// The release this software is designed for
        /// </summary>
        public const int RELEASENUMBER = 3;
    
        /// <summary>
        /// The script number. Must have an associated VersionUpdate_YEAR_Script class created with an apply method to perform the update. These must be sequential within the release.
        /// </summary>
        public const int SCRIPTNUMBER = 14;
    }
}
