/*
 * Saves, loads, renames and removes named sort and filter settings of a BidBrowserModify2 as XML
 * files, at a path built from the constructor's subfolder, a category name and a configuration
 * name. It also derives a browser row filter from a tree node's ancestry. SetRowFilter walks from
 * the chosen TreeNode up toward the root, gathering each node's tag, and turns that list into the
 * browser's RowFilter. SetSortAndFilter reads a saved file through Deserialize, copies Sort,
 * RowFilter and RowFilterGrid back into the browser, and then asks it to collect and set its UI
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.EventHandlers;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers
{
    public class SortFilterController2
    {
        public bool FromSelection = false;

        /// <summary>
        /// First path segment of every settings file; the constructor replaces the initial value
        /// with its argument.
        /// </summary>
        private string _appSubFolder = @"SFS";
        
        public SortFilterController2(string appSubFolder)
        {
            _appSubFolder = appSubFolder;
        }
        /// <summary>
        /// Default overload: the browser's sort is also cleared whenever the filter is set or
        /// cleared.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node)
        {
            SetRowFilter(bidBrowser, node, true);
        }
        /// <summary>
        /// Builds the filter from the tags of the node and its ancestors, but never the root. For
        /// root → A → B with B selected, the list is [B, A]. A root node yields an empty list, so
        /// the filter is cleared instead. clearSelect only decides whether Sort is cleared too.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                List<BidBrowserTreeViewTag> families = new List<BidBrowserTreeViewTag>();
                SetRowFilter(node, ref families);

                if (families.Count != 0)
                {
                    // Replaces the RowFilter object with one built from the tag list.
                    bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(families);
                    if (clearSelect)
                    {
                        bidBrowser.Sort.Clear();
                    }
                }
                else
                {
                    // Here the existing RowFilter is cleared in place rather than replaced.
                    bidBrowser.RowFilter.Clear();
                    if (clearSelect)
                    {
                        bidBrowser.Sort.Clear();
                    }
                }
            }
            catch
            {
                // Any failure while building the filter ends in the same state as an empty list.
                bidBrowser.RowFilter.Clear();
                if (clearSelect)
                {
                    bidBrowser.Sort.Clear();
                }
            }
        }
        /// <summary>
        /// Recursive helper that appends the node's tag, cast with as, and then its parent's. The
        /// same ref list is filled by every call.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            // The root's tag is never added, which ends the recursion.
            if (node.Parent == null)
            {
                return;
            }
            BidBrowserTreeViewTag nli = node.Tag as BidBrowserTreeViewTag;
            fields.Add(nli);

            SetRowFilter(node.Parent, ref fields);

        }
        /// <summary>
        /// Copies the browser's three sort and filter objects into one serialization object and
        /// writes it as XML. The name is used exactly as passed, with no extension added.
        /// </summary>
        public void Serialize(string categoryName, string serializationName, BidBrowserModify2 bidBrowser)
        {
            SortFilterSerialization2 serialization = new SortFilterSerialization2();
            serialization.Sort = bidBrowser.Sort;
            serialization.RowFilter = bidBrowser.RowFilter;
            serialization.RowFilterGrid = bidBrowser.RowFilterGrid;
            string sortFilterSerializationFilePath = Path.Combine(_appSubFolder, categoryName, serializationName);
            ApplicationData.SerializeXml(serialization, sortFilterSerializationFilePath);
        }
        /// <summary>
        /// Returns null when reading fails, after logging the error, or when the result is not a
        /// SortFilterSerialization2.
        /// </summary>
        public SortFilterSerialization2 Deserialize(string categoryName, string serializationName)
        {
            try
            {
                string sortFilterSerializationFilePath = Path.Combine(_appSubFolder, categoryName, serializationName);
                SortFilterSerialization2 result = ApplicationData.DeserializeXml(typeof(SortFilterSerialization2), sortFilterSerializationFilePath) as SortFilterSerialization2;
                return result;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
        /// <summary>
        /// Acts only when exactly one category name is given, loading that category's settings.
        /// With zero or several names nothing changes.
        /// </summary>
        public void SetSortAndFilter_scrap(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)
        {
            try
            {
                if (categoryNames.Count == 1)
                {
                    string categoryName = categoryNames.FirstOrDefault();
                    SetSortAndFilter(ref bidBrowser, categoryName, serializationName);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ", e);
            }
        }
        /// <summary>
        /// Leaves the browser unchanged if nothing could be loaded; errors are logged, not thrown.
        /// </summary>
        public void SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)
        {

            try
            {
                SortFilterSerialization2 sfs = Deserialize(categoryName, serializationName);
                if (sfs != null)
                {
                    bidBrowser.Sort = sfs.Sort;
                    bidBrowser.RowFilter = sfs.RowFilter;
                    bidBrowser.RowFilterGrid = sfs.RowFilterGrid;


                    // Runs only after all three properties hold the loaded values.
                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();

                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)  ", e);
            }

        }
        /// <summary>
        /// Event-handler form: the sender is taken as the browser and the node is the first entry
        /// of e.Objects. The sort is cleared as in the default overload.
        /// </summary>
        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {
            BidBrowserModify2 bidBrowser = sender as BidBrowserModify2;
            TreeNode node = e.Objects[0] as TreeNode;

            SetRowFilter(bidBrowser, node);
        }
        /// <summary>
        /// Unlike in Serialize and Deserialize, an .xml extension is appended to both configuration
        /// names here.
        /// </summary>
        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {
                string sourceSortFilterSerializationFileName = Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");
                string destinationSortFilterSerializationFileName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");

                ApplicationData.RenameFile(sourceSortFilterSerializationFileName, destinationSortFilterSerializationFileName);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }
        /// <summary>
        /// Builds the same category/name.xml path as Rename and passes it with true to
        /// ApplicationData.GetFileName; exceptions are logged.
        /// </summary>
        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                string sortFilterSerializationFileName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.GetFileName(sortFilterSerializationFileName, true);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
        }
    }
}
