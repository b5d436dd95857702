/*
 * Wraps a list of report model objects as a repeatable mail-merge table. MoveNext walks a cursor
 * over the items, and GetValue and GetChildDataSource resolve names against the item under that
 * cursor by reflection. Items that implement IImageProvider have image fields rendered on demand,
 * with optional pixel sizes parsed from the field name. Callers fill the list with AddItem and can
 * reorder it with OrderBy before the merge starts; MoveNext must be called before any value can be
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Aspose.Words.Reporting;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ItemList<T> : IMailMergeDataSource
    {
        private List<T> items;
        /// <summary>
        /// Matches names like "AScanImage[400,300]": the name group gets "AScanImage", sizex gets
        /// 400 and sizey gets 300. The pattern is not anchored, so it can also match inside a
        /// longer field name.
        /// </summary>
        private const string IMAGE_REGEX_PATTERN = "(?<name>([A-Za-z]+)Image)\\[(?<sizex>[0-9]+),(?<sizey>[0-9]+)\\]";

        private string tableName;

        private T currentItem;
        /// <summary>
        /// -1 means there is no current row, either before the first MoveNext or after the list has
        /// been exhausted.
        /// </summary>
        private int itemIndex = -1;

        public ItemList(string tableName)
        {
            this.tableName = tableName;

            items = new List<T>();
        }

        public void AddItem(T item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Returns the live list. OrderBy swaps in a new list, so a reference taken before sorting
        /// does not see the new order.
        /// </summary>
        public List<T> Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Sorts by building a new list. LINQ OrderBy is stable, so items with equal keys keep
        /// their insertion order.
        /// </summary>
        public void OrderBy<TKey>(Func<T, TKey> keySelector)
        {
            items = items.OrderBy(keySelector).ToList();
        }

        /// <summary>
        /// Resolves the dotted property path from the current row rather than from the list itself,
        /// so nested regions follow the cursor. Any failure comes back as null.
        /// </summary>
        public IMailMergeDataSource GetChildDataSource(string tableName)
        {
            try
            {
                string[] properties = tableName.Split(new char[] { '.' });
                object currentObject = currentItem;

                foreach (string property in properties)
                {
                    currentObject = currentObject.GetType().GetProperty(property).GetValue(currentObject);
                }

                return (IMailMergeDataSource)currentObject;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// For reference-type items, currentItem is null before the first MoveNext, so any lookup
        /// throws and the method returns false with a null value.
        /// </summary>
        public bool GetValue(string fieldName, out object fieldValue)
        {
            try
            {
                // Check if the item is an image provider.
                if (currentItem is IImageProvider)
                {
                    // Determine if the field name contains image sizing information.
                    // The fields for images have the form: XXXXXImage[width,height]
                    var match = Regex.Match(fieldName, IMAGE_REGEX_PATTERN);
                    // Sized form: the image is requested under the name group, using the bracketed
                    // width and height.
                    if (match.Success)
                    {
                        int width = int.Parse(match.Groups["sizex"].Value);
                        int height = int.Parse(match.Groups["sizey"].Value);

                        Size size = new Size(width, height);
                        string name = match.Groups["name"].Value;

                        fieldValue = (currentItem as IImageProvider).GenerateImage(name, size);
                    }
                    else if (fieldName.ToLower().EndsWith("image"))
                    {
                        // A name ending in "image", in any letter case and without brackets, is
                        // passed whole with a 0 x 0 size. ReportArea's gradient, for one, replaces
                        // a zero size with its own default.
                        fieldValue = (currentItem as IImageProvider).GenerateImage(fieldName, new Size(0, 0));
                    }
                    else
                    {
                        // Other fields on an image provider fall back to plain property lookup.
                        fieldValue = currentItem.GetType().GetProperty(fieldName).GetValue(currentItem);
                    }
                }
                else
                {
                    fieldValue = currentItem.GetType().GetProperty(fieldName).GetValue(currentItem);
                }

                return true;
            }
            catch (Exception ex)
            {
                fieldValue = null;
                return false;
            }
        }

        /// <summary>
        /// Trace with two items: the first call moves -1 to 0 and returns true. The next call
        /// disposes item 0 and moves to 1. The call after that disposes item 1, reaches 2, resets
        /// to -1 and returns false. The list can then be merged again, although its disposable
        /// items have already been disposed.
        /// </summary>
        public bool MoveNext()
        {
            if (itemIndex > -1)
            {
                // If the current item is disposable then dispose of it.
                IDisposable currentItemAsDisposable = items[itemIndex] as IDisposable;
                currentItemAsDisposable?.Dispose();
            }

            ++itemIndex;

            if (itemIndex < items.Count)
            {
                currentItem = items[itemIndex];
                return true;
            }

            // Resetting lets a later region restart from the first item, while currentItem still
            // holds the last item.
            itemIndex = -1;
            return false;
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }
    }
}
