/*
 * Adds nothing to ExpandableObjectConverter, so property grids show an object's members as nested,
 * expandable properties.
 */
using System.ComponentModel;
using System.Windows;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class TagPropertiesConverter : ExpandableObjectConverter
    {
        public TagPropertiesConverter()
        {

        }

    }
}
