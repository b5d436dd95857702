/*
 * Adds a copy of the array found by position, through StoredDataIndexer, under a new key, and with
 * Consuming set then removes the entry it copied from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing
{
	[Serializable]
	class CloneFilter : IFilter
	{
        private Boolean Consuming;
        private int Index;
        private String Name;
		public CloneFilter(int Index, String Name, Boolean Consuming)
		{
			this.Name = Name;
			this.Index = Index;
			this.Consuming = Consuming;
		}
		public void ApplyFilter(ref Dictionary<String, double[,]> previousData, int batches)
		{
            // Clone gives a separate double array, so later changes to either entry leave the
            // other alone; Add throws if Name is already a key.
            previousData.Add(Name, ((double[,]) previousData.ElementAt(StoredDataIndexer.GetIndex(Index,ref previousData)).Value.Clone()));
            if(Consuming)
            {
                // The key is looked up again here, after the copy has been added to the
                // dictionary.
                previousData.Remove(StoredDataIndexer.GetKey(Index,ref previousData));
            }
            
		}
        public void GenerateStructure()
        {
        }
        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }
        
	}
}
