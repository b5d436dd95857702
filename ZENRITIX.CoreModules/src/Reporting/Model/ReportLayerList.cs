using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    // An alternate implementation may be have a generic list that holds data of any type.
    // Creating a new list would involve specifying the object type.
    // This unfortunately complicates data binding in the report layout.
    public class ReportLayerList<T> : ILayerList where T : BaseDataSource
    {
        internal View View { get; private set; }

        public int OwnerId { get; private set; }

        public ItemList<T> Layers { get; } = new ItemList<T>("Layers");

        public ReportLayerList(int ownerId)
        {
            OwnerId = ownerId;
        }
    }
}
