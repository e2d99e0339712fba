/*
 * Works out which default configuration files apply to the current category and loads them into
 * the user's working state. A category is set first, either directly or from a set that holds
 * exactly one id. Its BuiltInCategory name then picks files in the library folder, which is
 * LibraryLocation joined with the folder given to the constructor. The per-category parameter and
 * grouping files are copied over the user's own files and read back into the filter objects the
 * caller passes in. The grouping files that have a matching filter file are listed as rows of a
 * DataTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using ElementFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.ElementFilter;
using Group = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.Group;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers
{
    public class DefaultConfigurationControler
    {
        /// <summary>
        /// Subfolder under the controller's LibraryLocation that holds the per-category default
        /// files.
        /// </summary>
        private string _folder;
        /// <summary>
        /// Supplies the library location, the user file names and the fallback column setup; this
        /// class uses it and does not create it.
        /// </summary>
        private ElementInfoControlerModify2 _elementInfoControler;

        /// <summary>
        /// Stays 0 until a SetCategoryData overload assigns it, and every file lookup depends on
        /// it.
        /// </summary>
        private int CategoryId;

        public DefaultConfigurationControler(ElementInfoControlerModify2 elementInfoControler, string folder)
        {
            this._elementInfoControler = elementInfoControler;
            this._folder = folder;
        }

        public void SetCategoryData(int categoryId)
        {
            this.CategoryId = categoryId;
        }

        /// <summary>
        /// With zero or several categories the previous CategoryId is kept, so a mixed selection
        /// keeps using the last single category.
        /// </summary>
        public void SetCategoryData(System.Collections.Generic.HashSet<Autodesk.Revit.DB.ElementId> categories)
        {
            try
            {
                if (categories.Count == 1)
                {
                    this.CategoryId = categories.FirstOrDefault().IntegerValue;
                }
            }
            catch (System.Exception err)
            {
                DebugUtilities.WriteLine(" SetCategoryData(HashSet<ElementId> categories)  ", err);
            }
        }

        /// <summary>
        /// Appends one Field per saved parameter to elementFilter.Fields, leaving the fields
        /// already there in place, and tags each new field with the given group's name.
        /// </summary>
        public void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            string libraryFolder = System.IO.Path.Combine(this._elementInfoControler.LibraryLocation, this._folder);
            string categoryIdString = this.GetCategoryIdString();
            if (string.IsNullOrEmpty(categoryIdString)) return;
            string defaultSelectedParametersFile = System.IO.Path.Combine(libraryFolder, categoryIdString + ".xml");
            string userSelectedParametersFile = ApplicationData.GetFilePath(this._elementInfoControler.selectedParametersFileName);
            // The default file overwrites the user's selected-parameters file, which is then read
            // back by its file name rather than by the copied path. A category without a library
            // file gets the built-in columns.
            if (!InputOutputUtilities.CopyFile(defaultSelectedParametersFile, userSelectedParametersFile))
            {
                this._elementInfoControler.DefaultColumnsInitialization();
                return;
            }
            System.Threading.Thread.Sleep(400);
            // If the read gives null, no fields are added and the built-in columns are not set up
            // either.
            List<ParameterInfo> selectedParameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), this._elementInfoControler.selectedParametersFileName);
            if (selectedParameters != null)
            {
                foreach (ParameterInfo pr in selectedParameters)
                {
                    // Only the name, mlCode and the single group name are carried over from each
                    // ParameterInfo.
                    Field field1 = new Field();
                    field1.Name = pr.Name;
                    field1.mlCode = pr.mlCode;
                    field1.GroupCollection = new List<string>();
                    field1.GroupCollection.Add(groupingSelectedParameters.Name);
                    elementFilter.Fields.Add(field1);
                }
            }
        }

        /// <summary>
        /// Turns CategoryId into its BuiltInCategory name, for example OST_Walls. For a value the
        /// enum does not define, .NET gives back the digits, which match no library file name.
        /// </summary>
        private string GetCategoryIdString()
        {
            try
            {
                string categoryIdString = ((BuiltInCategory)this.CategoryId).ToString();
                return categoryIdString;
            }
            catch (System.Exception err)
            {
                DebugUtilities.WriteLine(" GetCategoryIdString()  ", err);
            }
            return null;
        }
        /// <summary>
        /// Copies "grouping_&lt;category&gt;.xml", for example grouping_OST_Walls.xml, over the
        /// user's grouping file. It then replaces filterSelected with what the filter deserializes.
        /// </summary>
        public void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            string libraryFolder = System.IO.Path.Combine(this._elementInfoControler.LibraryLocation, this._folder);
            string categoryIdString = this.GetCategoryIdString();
            if (string.IsNullOrEmpty(categoryIdString)) return;
            string fileName = "grouping_" + categoryIdString + ".xml";
            string defaultSelectedFile = System.IO.Path.Combine(libraryFolder, fileName);
            string userSelectedFile = ApplicationData.GetFilePath(this._elementInfoControler.groupingFileName);
            // The copy result is ignored, so when no default file exists filterSelected is still
            // rebuilt from whatever the user's file already holds.
            InputOutputUtilities.CopyFile(defaultSelectedFile, userSelectedFile);
            System.Threading.Thread.Sleep(400);
            filterSelected = filter.DeserializeSelected();
        }
        /// <summary>
        /// Adds one row (filter file path, configuration name, null, true) for each library
        /// grouping file that matches the category and has a matching filter file.
        /// </summary>
        public void AddDefaultConfigurations(ref DataTable dt)
        {
            // Takes the text after the first underscore, for example "OST_Walls" gives "Walls"; a
            // name without an underscore (no single category) or a missing folder adds nothing.
            string[] categoryNameParts = this.GetCategoryIdString().Split('_');
            string libraryFolder = System.IO.Path.Combine(this._elementInfoControler.LibraryLocation, this._folder);
            if (categoryNameParts.Length < 2 || !Directory.Exists(libraryFolder)) return;
            string categoryName = categoryNameParts[1];
            string[] filePaths = Directory.GetFiles(libraryFolder);

            // Picks names that start with "grouping". The category is the second part when there
            // are two parts and the third when there are more. "grouping_Walls" and
            // "grouping_OST_Walls" both give "Walls".
            var groupingFiles = (from item in filePaths
                               let fn = Path.GetFileNameWithoutExtension(item)
                               let sa = fn.Split('_')
                               let grouping = sa.Length > 0 ? sa[0] : ""
                               let cat = sa.Length == 2 ? sa[1] : (sa.Length > 2) ? sa[2] : ""
                               where grouping == "grouping" && cat == categoryName
                               select new { fn, cat, FullName = item });

            foreach (var item in groupingFiles)
            {
                // A file that fails to deserialize or has no ConfigurationName adds no row.
                ElementFilterSelected grouping = ElementFilterSelected.DeserializeXml(item.FullName);
 
                if (grouping != null && !string.IsNullOrEmpty(grouping.ConfigurationName))
                {
                    // Substring(9) drops the nine characters of "grouping_", so grouping_OST_Walls
                    // looks for a file named OST_Walls with any extension.
                    var filters = (from item2 in filePaths
                                   let fn = Path.GetFileNameWithoutExtension(item2)
                                   where fn == item.fn.Substring(9)
                                   select new { fn, FullName = item2 });

                    // No match, or several files sharing that name with different extensions, adds
                    // no row.
                    if (filters.Count() == 1)
                    {
                        var ffn = "";
                        foreach (var ff in filters)
                        {
                            ffn = ff.FullName.ToString();
                        }
                        dt.Rows.Add(ffn, grouping.ConfigurationName, null, true);
                    }
                }
            }
        }
    }
}
