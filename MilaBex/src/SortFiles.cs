/*
 * Lists the files in a directory that match a search pattern, as full paths sorted by creation
 * time, oldest first. A non-generic comparer reads each file's creation time again on every
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Milabex
{
    public class SortFiles
    {
        public class CompareFileByDate : System.Collections.IComparer
        {
            int System.Collections.IComparer.Compare(object a, object b)
            {
                FileInfo aInfo = new FileInfo((String)a);
                FileInfo bInfo = new FileInfo((String)b);
                DateTime aCreationTime = aInfo.CreationTime;
                DateTime bCreationTime = bInfo.CreationTime;
                return DateTime.Compare(aCreationTime, bCreationTime);
            }
        }

        public static List<string> GetDateSortedFiles(string directory, string extension)
        {
            DirectoryInfo dInfo = new DirectoryInfo(directory);
            String[] sortedDir;

            // extension is passed to GetFiles as a search pattern, such as "*.csv", not as a bare
            // extension.
            sortedDir = dInfo.GetFiles(extension).Select(file => file.FullName).ToArray();
            Array.Sort(sortedDir, new CompareFileByDate());

            //return as a list for easy resize.
            return sortedDir.ToList();
        }
    }
}
