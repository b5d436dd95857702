/*
 * Reads the stored DicondeAttribute rows that belong to one DicondeModule. The enum is compared as
 * its int value, and an empty list is returned when the module has no rows.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.Core.Diconde;
using Milabex.Core.Serialization;
using Milabex.Core.Util;
using Milabex.WPF.Services;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{    

    public class DicondeController : DataController
    {
        public DicondeController()
        {
        }


        public List<DicondeAttribute> ListAttributeTags(DicondeModule module)
        {
            return Entities.DicondeAttributes.Where(da => da.Module == (int)module).ToList();
        }
    }
}
