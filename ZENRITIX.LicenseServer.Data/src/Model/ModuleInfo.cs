/*
 * Plain struct of public fields that pairs a module id string with its expiry time.
 */
using System;

namespace ZENRITIX.LicenseServer.Data.Model
{
    public struct ModuleInfo
    {
        public string Id;
        public DateTime Expires;
    }
}
