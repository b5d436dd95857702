/*
 * Pairs a display name, returned by ToString, with a separator string whose first character the
 * CSV parser splits rows on.
 */
namespace ZENRITIX.CSV.Services.Importers
{
    public class DataSeparator
    {

        public string Name { get; set; }
        public string Separator { get; set; }

        public DataSeparator(string name, string separator)
        {
            Name = name;
            Separator = separator;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
