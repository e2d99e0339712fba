/*
 * Builds the field filter and its default selection for a data reader form from a list of field
 * names given at construction. GetFilter fills both out parameters. With a non-empty list, each
 * name becomes a field whose name and code are the same string; otherwise a single type-column
 * field is used. The saved selection is read back through the filter, and when none can be read, a
 * default one is built and stored through the filter.
 */
using System.Collections.Generic;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    class DataReaderFormControler : BidBrowserControler
    {
        #region mebers
        private List<string> _controlerFields;
        /// <summary>
        /// Number of trailing entries in _controlerFields held apart from the rest; zero or less
        /// means none are.
        /// </summary>
        private int _fieldsNumberNotInGroup;
        /// <summary>
        /// When true, the trailing _fieldsNumberNotInGroup names are left out of the filter's
        /// fields; when false, every name is added.
        /// </summary>
        public bool InsertToConfigureOnlyYellowFields { get; set; }

        #endregion

        #region ctors

        public DataReaderFormControler() : base() { }
        public DataReaderFormControler(List<string> controlerFields) : base()
        {
            _controlerFields = controlerFields;
        }
        public DataReaderFormControler(List<string> controlerFields, int fieldsNumberNotInGroup) : base()
        {
            _controlerFields = controlerFields;
            _fieldsNumberNotInGroup = fieldsNumberNotInGroup;
        }
        #endregion
        #region public
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {

            // Both outputs start null, so an exception caught below leaves them null or only
            // partly set.
            filter = null;
            filterSelected = null;
            if (_controlerFields != null && _controlerFields.Count > 0)
            {
                try
                {
                    ElementFilter temp_filter = new ElementFilter();
                    temp_filter.Fields = new List<Field>();
                    temp_filter.Groups = new List<Group>();
                    temp_filter.SerializationName = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader.GlobalParametersDataReader.XML_ReadDataConfigureFilter_DataFile;


                    if (InsertToConfigureOnlyYellowFields == false)
                    {
                        foreach (var item in _controlerFields)
                        {
                            Field f = new Field();
                            f.Name = item;
                            f.mlCode = item;
                            temp_filter.Fields.Add(f);
                        }
                    }
                    else
                    {
                        if (_fieldsNumberNotInGroup == 0 || _fieldsNumberNotInGroup < 0)
                        {
                            foreach (var item in _controlerFields)
                            {
                                Field f = new Field();
                                f.Name = item;
                                f.mlCode = item;
                                temp_filter.Fields.Add(f);
                            }
                        }
                        else
                        {
                            // Takes the list without its trailing entries. For example, with 5
                            // names and 2 not in a group, names 0 to 2 are added. If the count is
                            // at least the list size, nothing is added.
                            for (int i = 0; i < (_controlerFields.Count - _fieldsNumberNotInGroup); i++)
                            {
                                Field f = new Field();
                                f.Name = _controlerFields[i];
                                f.mlCode = _controlerFields[i];
                                temp_filter.Fields.Add(f);
                            }
                        }
                    }

                    filter = temp_filter;

                    try
                    {
                        // A selection read back through the filter is used as is; any exception
                        // here counts as no saved selection.
                        filterSelected = filter.DeserializeSelected();
                    }
                    catch
                    {
                        filterSelected = null;
                    }
                    if (filterSelected == null)
                    {
                        filterSelected = new ElementFilterSelected();
                        filterSelected.Fields = new List<string>();
                        filterSelected.Groups = new List<string>();
                        // The default selection follows the count, not
                        // InsertToConfigureOnlyYellowFields. With no positive count, only the
                        // first name is selected; otherwise every name before the trailing ones
                        // is.
                        if (_fieldsNumberNotInGroup == 0 || _fieldsNumberNotInGroup < 0)
                        {
                            filterSelected.Fields.Add(_controlerFields[0]);
                        }
                        else
                        {
                            for (int i = 0; i < (_controlerFields.Count - _fieldsNumberNotInGroup); i++)
                            {
                                filterSelected.Fields.Add(_controlerFields[i]);
                            }
                        }
                        // Stores the newly built default through the filter, so a later
                        // DeserializeSelected call can read it back.
                        filter.SerializeSelected(filterSelected);
                    }
                }
                catch { }
                // Returns here so the type-column fallback below runs only for a null or empty
                // field list.
                return;
            }

            try
            {
                ElementFilter type_filter = new ElementFilter();
                type_filter.Fields = new List<Field>();
                type_filter.Groups = new List<Group>();
                type_filter.SerializationName = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader.GlobalParametersDataReader.XML_ReadDataConfigureFilter_DataFile;
                Field f2 = new Field();
                f2.Name = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader.DataReaderGlobalParameters.columnName_Type;
                // Unlike the named-field branch, name and code differ here: the code is a fixed
                // string, not the column name.
                f2.mlCode = "globalCaptionType";
                type_filter.Fields.Add(f2);
                filter = type_filter;
                try
                {
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }
                if (filterSelected == null)
                {
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();

                    filterSelected.Fields.Add(PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader.DataReaderGlobalParameters.columnName_Type);
                    filter.SerializeSelected(filterSelected);
                }

            }
            catch
            {

            }
        }
        #endregion
    }
}
