/*
 * Builds a DataTable from Revit elements for the browsers, and writes edited cell values back into
 * parameters. The public BuildTable overloads all call Build. Build gathers each element's
 * parameters with AddParameters, adds a typed column for every entry of allParameters and,
 * optionally, the grouping columns. It then fills one row per element using GetCellValue and
 * FillGroupingFields. The allParameters and commonParameters dictionaries passed by ref only gain
 * entries, so they build up across calls that reuse them. The caller's hiddenColumns set gains the
 * two hidden column names. SetParameterFromCell reverses GetCellValue's conversions when a cell is
 * written back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Turns elements into the table the element browsers show: one row per element, one column per
    /// parameter of the elements (instance parameters, then their types'), the browser's grouping
    /// fields (document, level, category, family, type, host, room, space, ...), and two hidden
    /// columns: AGAElementHid holds the row's ElementInfoCS and AGAElementHIDParameters the names
    /// of the element's own writable parameters. Numbers are shown in their display units.
    /// </summary>
    public class ElementsToDataTable
    {
        /// <summary>
        /// RefillDataTable treats a table without this column as not built by this class and
        /// returns it untouched.
        /// </summary>
        public const string ElementColumn = "AGAElementHid";
        public const string ElementParametersColumn = "AGAElementHIDParameters";

        /// <summary>
        /// The grouping fields and their localization codes, in the order they are added.
        /// </summary>
        private static readonly string[,] GroupingFields =
        {
            { "Document", "globalCaptionDocument" }, { "Level", "globalCaptionLevel" },
            { "Category", "globalCaptionCategory" }, { "Family", "globalCaptionFamily" },
            { "Type", "globalCaptionType" }, { "Phase", "globalCaptionPhase" },
            { "Mark", "globalCaptionMark" }, { "Id", "globalCaptionId" },
            { "NestLevel", "globalCaptionNestLevel" }, { "System Type", "globalCaptionSystemType" },
            { "System Name", "globalCaptionSystemName" }, { "Zone Name", "globalCaptionZoneName" },
            { "Space Name", "globalCaptionSpaceName" }, { "Space Number", "globalCaptionSpaceNumber" },
            { "Department", "globalCaptionDepartment" }, { "Room Name", "globalCaptionRoomName" },
            { "Room Number", "globalCaptionRoomNumber" }, { "Host Category", "globalCaptionHostCategory" },
            { "Host Family", "globalCaptionHostFamily" }, { "Host Type", "globalCaptionHostType" },
            { "Host Mark", "globalCaptionHostMark" }, { "Host ID", "globalCaptionHostID" },
            { "Assembly Category", "globalCaptionAssemblyCategory" }, { "Assembly Family", "globalCaptionAssemblyFamily" },
            { "Assembly Type", "globalCaptionAssemblyType" }, { "Assembly Mark", "globalCaptionAssemblyMark" },
            { "Assembly ID", "globalCaptionAssemblyID" }, { "Functionality", "globalCaptionFunctionality" },
            { "Section", "globalCaptionSection" }, { "BID_Phase", "globalCaptionBIDPhase" },
            { "BID_Keynote", "globalCaptionBIDKeynote" },
        };

        /// <summary>
        /// When set, Build shows a marquee progress window and checks it for a cancel after each
        /// row.
        /// </summary>
        private readonly bool _showProgress;

        public ElementsToDataTable(bool showProgress)
        {
            _showProgress = showProgress;
        }

        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns,
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
            List<Document> allDocuments)
        {
            // This dictionary receives the grouping fields and is thrown away; with this overload
            // both instance and type parameters get columns, and grouping fields are always added.
            Dictionary<string, ParameterInfo> groupingParameters = new Dictionary<string, ParameterInfo>();
            return BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);
        }

        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters,
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
            List<Document> allDocuments, bool addBidGroupingParameters)
        {
            Dictionary<string, ParameterInfo> groupingParameters = new Dictionary<string, ParameterInfo>();
            // Only this overload passes hiddenParameters, so parameters named there get neither a
            // column nor a cell.
            return Build(elements, hiddenColumns, hiddenParameters, ref allParameters, ref commonParameters, false, addBidGroupingParameters, ref groupingParameters);
        }

        /// <summary>
        /// With instanceParametersOnly the types' parameters get no columns. The grouping fields
        /// are returned in groupingParameters.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns,
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
            List<Document> allDocuments, bool instanceParametersOnly, bool addBidGroupingParameters,
            ref Dictionary<string, ParameterInfo> groupingParameters)
        {
            return Build(elements, hiddenColumns, null, ref allParameters, ref commonParameters, instanceParametersOnly, addBidGroupingParameters, ref groupingParameters);
        }

        /// <summary>
        /// Reads the newly needed field groups of every element and writes the grouping fields of
        /// the existing table again; other columns keep their values.
        /// </summary>
        public DataTable RefillDataTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns,
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
            List<Document> allDocuments, bool addBidGroupingParameters, DataTable dataTable,
            ElementInfoCS.ElementFieldGroups newGroups, List<Document> documents)
        {
            // A null table is returned as null.
            if (dataTable == null || !dataTable.Columns.Contains(ElementColumn))
            {
                return dataTable;
            }
            foreach (DataRow row in dataTable.Rows)
            {
                // Reading a field of a Deleted row throws, so such rows are skipped.
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                ElementInfoCS info = row[ElementColumn] as ElementInfoCS;
                if (info == null || info.Element == null)
                {
                    continue;
                }
                // documents takes precedence, and allDocuments is used only when documents is
                // null.
                info.InitalizeFieldsByGroups(info.Element, documents ?? allDocuments, info.ReadOnly, newGroups);
                if (addBidGroupingParameters)
                {
                    // Set overwrites the fields it writes, but fields written through
                    // SetIfNotParameter keep any non-empty value they already hold.
                    FillGroupingFields(row, info);
                }
            }
            return dataTable;
        }

        private DataTable Build(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters,
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
            bool instanceParametersOnly, bool addBidGroupingParameters, ref Dictionary<string, ParameterInfo> groupingParameters)
        {
            if (elements == null)
            {
                return null;
            }
            // Because these are ref parameters, a caller that passed null gets the new dictionary
            // back.
            if (allParameters == null) allParameters = new Dictionary<string, ParameterInfo>();
            if (commonParameters == null) commonParameters = new Dictionary<string, ParameterInfo>();
            if (groupingParameters == null) groupingParameters = new Dictionary<string, ParameterInfo>();
            // A set created here is local, so the caller does not see the hidden column names
            // added below.
            if (hiddenColumns == null) hiddenColumns = new HashSet<string>();

            if (_showProgress)
            {
                Ac.Gui.Forms.Progress.Show(true);
                Ac.Gui.Forms.Progress.ProgressMargue();
            }
            try
            {
                DataTable table = new DataTable();
                table.Columns.Add(ElementColumn, typeof(ElementInfoCS));
                table.Columns.Add(ElementParametersColumn, typeof(HashSet<string>));
                // The caller's set learns that both helper columns must stay hidden.
                hiddenColumns.Add(ElementColumn);
                hiddenColumns.Add(ElementParametersColumn);

                // The parameters of each element by name: its own first, then its type's.
                List<Dictionary<string, Parameter>> rowsParameters = new List<Dictionary<string, Parameter>>();
                HashSet<string> common = null;
                // rowsParameters gets one entry per element, including null ones, so the row loop
                // below can index it with the same i as elements.
                foreach (ElementInfoCS info in elements)
                {
                    Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
                    if (info != null && info.Element != null)
                    {
                        AddParameters(parameters, info.Element, true, hiddenParameters, allParameters);
                        // If the type has a parameter with the same name as an instance parameter,
                        // it is skipped, because the instance one is added first.
                        Element type = instanceParametersOnly ? null : ElementInfoCS.GetObjectTypeAsElement(info.Element);
                        if (type != null)
                        {
                            AddParameters(parameters, type, false, hiddenParameters, allParameters);
                        }
                        // common is the intersection over valid elements only; e.g. {Mark, Width}
                        // and {Mark, Height} give {Mark}. If no element is valid it stays null and
                        // commonParameters is left as it was.
                        if (common == null)
                        {
                            common = new HashSet<string>(parameters.Keys);
                        }
                        else
                        {
                            common.IntersectWith(parameters.Keys);
                        }
                    }
                    rowsParameters.Add(parameters);
                }

                // Every entry of allParameters gets a column, including entries left from earlier
                // calls with the same dictionary.
                foreach (ParameterInfo parameterInfo in allParameters.Values)
                {
                    if (!table.Columns.Contains(parameterInfo.Name))
                    {
                        table.Columns.Add(parameterInfo.Name, GetColumnType(parameterInfo));
                    }
                }
                if (common != null)
                {
                    foreach (string name in common)
                    {
                        // The lookup cannot miss, because AddParameters registers in allParameters
                        // every name it puts into a row's dictionary.
                        commonParameters[name] = allParameters[name];
                    }
                }

                if (addBidGroupingParameters)
                {
                    for (int i = 0; i < GroupingFields.GetLength(0); i++)
                    {
                        string name = GroupingFields[i, 0];
                        // Grouping fields are always described as String, even where the column
                        // below is int.
                        groupingParameters[name] = new ParameterInfo(name, StorageType.String, GroupingFields[i, 1]);
                        if (!table.Columns.Contains(name))
                        {
                            // If a parameter column already has this name, it keeps the
                            // parameter's type and the parameter's values.
                            table.Columns.Add(name, name == "Id" || name == "Host ID" || name == "Assembly ID" || name == "NestLevel" ? typeof(int) : typeof(string));
                        }
                    }
                }

                for (int i = 0; i < elements.Count; i++)
                {
                    ElementInfoCS info = elements[i];
                    // Null entries produce no row, so row count can be lower than elements.Count.
                    if (info == null || info.Element == null)
                    {
                        continue;
                    }
                    DataRow row = table.NewRow();
                    row[ElementColumn] = info;
                    HashSet<string> writable = new HashSet<string>();
                    foreach (KeyValuePair<string, Parameter> item in rowsParameters[i])
                    {
                        Parameter parameter = item.Value;
                        // Only the element's own parameters that are not read-only count as
                        // writable; type parameters never do.
                        if (parameter.Element == info.Element && !parameter.IsReadOnly)
                        {
                            writable.Add(item.Key);
                        }
                        object value = GetCellValue(parameter);
                        if (value != null)
                        {
                            // The column type comes from the first ParameterInfo seen for the
                            // name. If another element's value does not fit that type, the
                            // assignment throws and the cell stays DBNull.
                            try { row[item.Key] = value; } catch { }
                        }
                    }
                    row[ElementParametersColumn] = writable;
                    if (addBidGroupingParameters)
                    {
                        FillGroupingFields(row, info);
                    }
                    table.Rows.Add(row);
                    // On cancel the partly built table is dropped and null is returned; the
                    // finally block still hides the progress window.
                    if (_showProgress && Ac.Gui.Forms.Progress.WasTerminatedByUser)
                    {
                        return null;
                    }
                }
                // Rows are marked Unchanged, so later edits show up as Modified rows.
                table.AcceptChanges();
                return table;
            }
            finally
            {
                // The window is hidden on every exit, including the cancel path and exceptions.
                if (_showProgress && Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
            }
        }

        private static void AddParameters(Dictionary<string, Parameter> parameters, Element element, bool instance,
            HashSet<string> hiddenParameters, Dictionary<string, ParameterInfo> allParameters)
        {
            foreach (Parameter parameter in element.Parameters)
            {
                string name = parameter.Definition.Name;
                // The first parameter with a given name wins, and hidden names are left out
                // entirely.
                if (parameters.ContainsKey(name) || (hiddenParameters != null && hiddenParameters.Contains(name)))
                {
                    continue;
                }
                parameters.Add(name, parameter);
                if (!allParameters.ContainsKey(name))
                {
                    // allParameters keeps the ParameterInfo of the first element that showed the
                    // name, so its instance flag reflects that element.
                    allParameters.Add(name, new ParameterInfo(parameter, instance, true));
                }
            }
        }

        private static Type GetColumnType(ParameterInfo parameterInfo)
        {
            switch (parameterInfo.StorageType)
            {
                case StorageType.Double:
                    return typeof(double);
                case StorageType.Integer:
                    // Yes/No parameters become bool columns to match the bool that GetCellValue
                    // returns; ElementId and String storage both fall to string.
                    return parameterInfo.ParameterType == ParameterType.YesNo ? typeof(bool) : typeof(int);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// The value a cell shows: numbers in the parameter's display unit, ids as the name of the
        /// element they point to, Yes/No as a check.
        /// </summary>
        public static object GetCellValue(Parameter parameter)
        {
            // A null result leaves the cell as DBNull.
            if (parameter == null || !parameter.HasValue)
            {
                return null;
            }
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    DisplayUnitType unit = parameter.DisplayUnitType;
                    double value = parameter.AsDouble();
                    // Converted values are rounded to six decimals, e.g. 0.12345678 becomes
                    // 0.123457; values with an undefined display unit are returned as stored.
                    return unit == DisplayUnitType.DUT_UNDEFINED ? value : Math.Round(MyUnit.CovertFromAPI(unit, value), 6);
                case StorageType.Integer:
                    if (parameter.Definition.ParameterType == ParameterType.YesNo)
                    {
                        // Any nonzero integer reads as checked.
                        return parameter.AsInteger() != 0;
                    }
                    return parameter.AsInteger();
                case StorageType.ElementId:
                    // The id's display text is shown, which the ElementId branch of
                    // SetParameterFromCell matches against element names.
                    return parameter.AsValueString();
                default:
                    return parameter.AsString();
            }
        }

        /// <summary>
        /// Writes a cell's value into the parameter: numbers from the display unit, a check as 1 or
        /// 0, text for ids names the element of the parameter's document to point to. Returns
        /// whether the parameter took the value.
        /// </summary>
        public static bool SetParameterFromCell(Parameter parameter, object value)
        {
            // An empty cell (DBNull) or a read-only parameter is rejected without calling Set.
            if (parameter == null || parameter.IsReadOnly || value == null || value is DBNull)
            {
                return false;
            }
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    // Text is parsed with the current culture, and an unparsable value throws
                    // rather than returning false.
                    double number = Convert.ToDouble(value, System.Globalization.CultureInfo.CurrentCulture);
                    DisplayUnitType unit = parameter.DisplayUnitType;
                    return parameter.Set(unit == DisplayUnitType.DUT_UNDEFINED ? number : MyUnit.CovertToAPI(number, unit));
                case StorageType.Integer:
                    // A bool from a check column becomes 1 or 0; anything else goes through
                    // Convert.ToInt32.
                    return parameter.Set(value is bool ? ((bool)value ? 1 : 0) : Convert.ToInt32(value));
                case StorageType.ElementId:
                    string name = value.ToString();
                    // Element types are searched before other elements, and the first element
                    // whose name equals the text is used.
                    Element target = new FilteredElementCollector(parameter.Element.Document).WhereElementIsElementType().ToElements()
                        .Concat(new FilteredElementCollector(parameter.Element.Document).WhereElementIsNotElementType().ToElements())
                        .FirstOrDefault(e => e.Name == name);
                    // If no element has that name, false is returned and the parameter is not
                    // touched.
                    return target != null && parameter.Set(target.Id);
                default:
                    return parameter.Set(value.ToString());
            }
        }

        private static void FillGroupingFields(DataRow row, ElementInfoCS info)
        {
            Element element = info.Element;
            DataTable table = row.Table;
            string typeName, familyName, familyAndTypeName;
            Autodesk.Revit.DB.Mechanical.Space space;
            // Family and type names come from this helper, not from parameters.
            ElementInfoCS.GetFamilyAndTypeInfo(element, out typeName, out familyName, out familyAndTypeName, out space);

            // Set ignores null values, so a missing document, level or category leaves the cell as
            // it was.
            Set(row, "Document", element.Document != null ? element.Document.Title : null);
            Set(row, "Level", info.Level != null ? info.Level.Name : null);
            Set(row, "Category", element.Category != null ? element.Category.Name : null);
            Set(row, "Family", familyName);
            Set(row, "Type", typeName);
            Set(row, "Phase", ElementInfoCS.GetParameterValueString(element, "Phase Created"));
            // Mark and the system fields are written only when no parameter column of the same
            // name has already filled them.
            SetIfNotParameter(row, element, "Mark", ElementInfoCS.GetParameterValueString(element, "Mark"));
            Set(row, "Id", element.Id.IntegerValue);
            Set(row, "NestLevel", ElementInfoCS.GetNestLevel(element));
            SetIfNotParameter(row, element, "System Type", ElementInfoCS.GetParameterValueString(element, "System Type"));
            SetIfNotParameter(row, element, "System Name", ElementInfoCS.GetParameterValueString(element, "System Name"));
            // Space and room fields are written only when the element has a space or room.
            if (info.Space != null)
            {
                Set(row, "Space Name", info.Space.Name);
                Set(row, "Space Number", info.Space.Number);
                Set(row, "Zone Name", ElementInfoCS.GetParameterValueString(info.Space, "Zone"));
            }
            if (info.Room != null)
            {
                Set(row, "Room Name", info.Room.Name);
                Set(row, "Room Number", info.Room.Number);
                Set(row, "Department", ElementInfoCS.GetParameterValueString(info.Room, "Department"));
            }
            // The host fields stay empty for elements without a host.
            Element host = info.HostElement;
            if (host != null)
            {
                string hostType, hostFamily, hostFamilyAndType;
                Autodesk.Revit.DB.Mechanical.Space hostSpace;
                ElementInfoCS.GetFamilyAndTypeInfo(host, out hostType, out hostFamily, out hostFamilyAndType, out hostSpace);
                Set(row, "Host Category", host.Category != null ? host.Category.Name : null);
                Set(row, "Host Family", hostFamily);
                Set(row, "Host Type", hostType);
                Set(row, "Host Mark", ElementInfoCS.GetParameterValueString(host, "Mark"));
                Set(row, "Host ID", host.Id.IntegerValue);
            }
            // These project fields are filled only from parameters with these exact names, and
            // only when the cell is still empty.
            foreach (string name in new[] { "Functionality", "Section", "BID_Phase", "BID_Keynote" })
            {
                SetIfNotParameter(row, element, name, ElementInfoCS.GetParameterValueString(element, name));
            }
        }

        private static void Set(DataRow row, string column, object value)
        {
            // Writing is skipped when the table has no such column, e.g. when the grouping columns
            // were not added.
            if (value != null && row.Table.Columns.Contains(column))
            {
                row[column] = value;
            }
        }

        /// <summary>
        /// A grouping field that is also a parameter of the element already holds the parameter's
        /// value.
        /// </summary>
        private static void SetIfNotParameter(DataRow row, Element element, string column, string value)
        {
            // An empty string counts as no value, so the cell stays DBNull.
            if (row.Table.Columns.Contains(column) && row[column] is DBNull && !string.IsNullOrEmpty(value))
            {
                Set(row, column, value);
            }
        }
    }
}
