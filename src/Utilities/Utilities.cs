/*
 * Shared static helpers for the add-in. They hide and unhide elements in a view with errors only
 * logged, and serialize objects to and from XML files or strings through XmlSerializer. They also
 * show message boxes, look up localized text, sort and filter the element browser's rows, and
 * replace the document's selection. None of the classes has fields, so no state is kept between
 * calls. The serializers handle an ExternalException while building the serializer by recording it
 * through GlobalErrorHandler, showing a localized error box and returning early; read and write
 * errors propagate to the caller.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public static class VisibilityUtilities
    {
        /// <summary>
        /// Does nothing when either argument is null. An exception from View.Hide is written to
        /// DebugUtilities and swallowed, so the caller gets no sign that hiding failed.
        /// </summary>
        public static void HideElements(ElementSet elementsForHide, View view)
        {
            if (elementsForHide != null && view != null)
            {
                try
                {
                    view.Hide(elementsForHide);
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" HideElements(Autodesk.Revit.DB.ElementSet elementsForHide, View view)  ", ex);
                }
            }
        }

        /// <summary>
        /// Mirror of HideElements using View.Unhide, with the same null guard and swallowed
        /// exception.
        /// </summary>
        public static void UnHideElements(ElementSet elementsForUnHide, View view)
        {
            if (elementsForUnHide != null && view != null)
            {
                try
                {
                    view.Unhide(elementsForUnHide);
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" UnHideElements(ElementSet elementsForUnHide, View view)  ", ex);
                }
            }
        }

    }


    public static class Serializer
    {
        #region Public Methods (4) 

        /// <summary>
        /// Deserializes an XML file into an object list
        /// </summary>
        /// <param name="oSerializationClass">class type</param>
        /// <param name="sFileName">name of the file to serialize to</param>
        /// <returns>object list</returns>
        public static object DeserializeXml(System.Type oSerializationClass, string sFileName)
        {
            sFileName = PrepareFileName(sFileName);
            System.Xml.Serialization.XmlSerializer oXmlSerializer =
                new System.Xml.Serialization.XmlSerializer(oSerializationClass);

            //The StreamReader is the stream that will hold the contents
            //of the XML file. The file is opened in read-only.
            System.IO.FileStream oFileStream =
                new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

            // FileMode.Open throws if the file is missing, before the try. Once the file is open,
            // the finally closes the stream whether or not Deserialize throws, and that exception
            // still reaches the caller.
            object oObject = null;
            try
            {
                //Deserialize returns the deserialized contents as an Object
                oObject = (object)oXmlSerializer.Deserialize(oFileStream);
            }

            finally
            {
                oFileStream.Close();
            }

            return oObject;
        }

        /// <summary>
        /// Extension method on string that parses s as XML of the given type through a
        /// StringReader; malformed XML makes XmlSerializer throw InvalidOperationException.
        /// </summary>
        public static object DeserializeXml(this string s, System.Type oSerializationClass)
        {
            System.Xml.Serialization.XmlSerializer oXmlSerializer =
               new System.Xml.Serialization.XmlSerializer(oSerializationClass);

            StringBuilder sb = new StringBuilder(s);

            StringReader sr = new StringReader(s);
            object objRes = (object)oXmlSerializer.Deserialize(sr);

            return objRes;
        }

        /// <summary>
        /// Only strips angle brackets, so for example "&lt;Keys&gt;.xml" becomes "Keys.xml". A null
        /// name throws, because Replace is called on it.
        /// </summary>
        public static string PrepareFileName(string fileName)
        {
            string sFile = fileName;
            sFile = sFile.Replace("<", "");
            sFile = sFile.Replace(">", "");
            return sFile;
        }

        /// <summary>
        /// Serialize an object list, using XML serialization
        /// </summary>
        /// <param name="oSerializationObject">object list to serialize</param>
        /// <param name="sFileName">name of file to serialize to</param>
        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            // Only an ExternalException from building the serializer is caught. In that case the
            // error is recorded, a localized box is shown, and no file is opened.
            sFileName = PrepareFileName(sFileName);
            System.Xml.Serialization.XmlSerializer oXmlSerializer = null;
            try
            {
                oXmlSerializer = new System.Xml.Serialization.XmlSerializer(oSerializationObject.GetType());
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                GlobalErrorHandler.SetLastSerializationError();
                Utilities.ShowTextError(Ac.Mui.Localization.GetString("message055"));
                return;
            }
            // FileMode.Create replaces the contents of an existing file.
            System.IO.FileStream oFileStream = new System.IO.FileStream(sFileName, System.IO.FileMode.Create);
            try
            {
                oXmlSerializer.Serialize(oFileStream, oSerializationObject);
            }
            finally
            {
                oFileStream.Close();
            }
        }

        /// <summary>
        /// Serialize an object list, using XML serialization
        /// </summary>
        /// <param name="oSerializationObject">object list to serialize</param>
        public static string SerializeXml(object oSerializationObject)
        {
            // Returns String.Empty on the same serializer-construction failure as the file
            // overload.
            System.Xml.Serialization.XmlSerializer oXmlSerializer = null;

            try
            {
                oXmlSerializer = new System.Xml.Serialization.XmlSerializer(oSerializationObject.GetType());
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                GlobalErrorHandler.SetLastSerializationError();
                Utilities.ShowTextError(Ac.Mui.Localization.GetString("message055"));
                return String.Empty;
            }

            // StringWriter reports UTF-16, so the XML declaration written here names utf-16.
            var writer = new System.IO.StringWriter();

            oXmlSerializer.Serialize(writer, oSerializationObject);

            StringBuilder sb = writer.GetStringBuilder();
            return sb.ToString();
        }



        #endregion Public Methods 
    }

    /// <summary>
    /// Small helpers shared by the add-in: messages, document regeneration, selection.
    /// </summary>
    public static class Utilities
    {
        public static void RegenerateDocument(Document document)
        {
            document.Regenerate();
        }

        /// <summary>
        /// Modal box captioned with the component's display name; it blocks until the user clicks
        /// OK.
        /// </summary>
        public static void ShowText(string text)
        {
            System.Windows.Forms.MessageBox.Show(text, Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

        /// <summary>
        /// Same as ShowText, but with the error icon.
        /// </summary>
        public static void ShowTextError(string text)
        {
            System.Windows.Forms.MessageBox.Show(text, Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// The text of a message code in the user's language.
        /// </summary>
        public static string GetMessageText(string code)
        {
            return Ac.Mui.Localization.GetString(code);
        }

        /// <summary>
        /// A null list stays null. Otherwise a new list holds the same strings, so adding or
        /// removing items does not affect the source.
        /// </summary>
        public static System.Collections.Generic.List<string> Clone(System.Collections.Generic.List<string> list)
        {
            return list == null ? null : new System.Collections.Generic.List<string>(list);
        }

        /// <summary>
        /// Sorts the browser's shown rows (e.Main) by e.Fields into e.Temporary: values that read
        /// as numbers compare as numbers (2 before 10), the others as text. Each new row is mapped
        /// to its source row in e.NewOldRows.
        /// </summary>
        public static void SortDataNumeric(Common.Controls.ElementBrowserModify2 browser, Common.EventHandlers.BidBrowserSortDataEventArgs e)
        {
            System.Collections.Generic.List<System.Data.DataRow> rows = new System.Collections.Generic.List<System.Data.DataRow>();
            foreach (System.Data.DataRow row in e.Main.Rows)
            {
                rows.Add(row);
            }
            // Sort fields missing from e.Main are dropped. With none left, the comparer returns 0
            // for every pair and the rows keep their order.
            System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
            foreach (string field in e.Fields)
            {
                if (e.Main.Columns.Contains(field))
                {
                    fields.Add(field);
                }
            }
            // A stable sort: rows equal in every field keep their order.
            System.Collections.Generic.List<System.Data.DataRow> sorted = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(rows, r => r,
                System.Collections.Generic.Comparer<System.Data.DataRow>.Create((a, b) =>
                {
                    foreach (string field in fields)
                    {
                        // Fields are compared in order; a later field decides only when all
                        // earlier ones are equal.
                        int result = CompareNumeric(a[field], b[field]);
                        if (result != 0)
                        {
                            return result;
                        }
                    }
                    return 0;
                })));
            foreach (System.Data.DataRow row in sorted)
            {
                // Only columns present in both tables are copied; other columns in the new row
                // keep Temporary's defaults.
                System.Data.DataRow newRow = e.Temporary.NewRow();
                foreach (System.Data.DataColumn column in e.Main.Columns)
                {
                    if (e.Temporary.Columns.Contains(column.ColumnName))
                    {
                        newRow[column.ColumnName] = row[column.ColumnName];
                    }
                }
                e.Temporary.Rows.Add(newRow);
                // Recorded for each new row, so every sorted row can be traced back to its row in
                // e.Main.
                e.NewOldRows[newRow] = row;
            }
            // The browser's sort is set to the full e.Fields, including any fields skipped above.
            browser.bidBrowser.Sort = e.Fields;
        }

        /// <summary>
        /// Null and DBNull become empty text, which does not parse, so they compare as text and
        /// come before non-empty text. Parsing uses the current culture. Example: "10" and "2" both
        /// parse, giving 10 &gt; 2; "10" and "9a" fall back to text, where "10" sorts first.
        /// </summary>
        private static int CompareNumeric(object a, object b)
        {
            string textA = a == null || a is DBNull ? "" : a.ToString();
            string textB = b == null || b is DBNull ? "" : b.ToString();
            double numberA, numberB;
            if (double.TryParse(textA, out numberA) && double.TryParse(textB, out numberB))
            {
                return numberA.CompareTo(numberB);
            }
            return string.Compare(textA, textB, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Filters the browser's rows to the tree path of the node (the root shows all); with
        /// clearSelect the sort is dropped as well.
        /// </summary>
        public static void SetRowFilter(Common.Controls.ElementBrowserModify2 browser, System.Windows.Forms.TreeNode node, bool clearSelect)
        {
            // A new controller is built on each call, so nothing is kept between filter calls.
            new Common.Controls.Modify2.Controllers.SortFilterController2("").SetRowFilter(browser.bidBrowser, node, clearSelect);
        }

        /// <summary>
        /// Makes the elements the document's selection.
        /// </summary>
        public static void SelectElements<T>(UIDocument uiDocument, System.Collections.Generic.IEnumerable<T> elements) where T : Element
        {
            // Clearing first makes this a replacement of the selection; an empty sequence leaves
            // nothing selected.
            uiDocument.Selection.Elements.Clear();
            foreach (T element in elements)
            {
                uiDocument.Selection.Elements.Add(element);
            }
        }
    }
}
