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
        public static void HideElements(ElementSet elementsForHide, View view)
        {
            // A null set or null view is skipped without doing anything. Errors from Revit are
            // logged and not thrown, so the caller cannot tell that hiding failed.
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
            // Removes angle brackets from the path before opening the file. No other characters
            // are cleaned.
            sFileName = PrepareFileName(sFileName);
            System.Xml.Serialization.XmlSerializer oXmlSerializer =
                new System.Xml.Serialization.XmlSerializer(oSerializationClass);

            //The StreamReader is the stream that will hold the contents
            //of the XML file. The file is opened in read-only.
            System.IO.FileStream oFileStream =
                new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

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
        /// The argument order is reversed from the file overload (content first, then type), so the
        /// two overloads stay distinct. Invalid XML throws to the caller.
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
            // FileMode.Create truncates an existing file. If Serialize fails partway, the file may
            // be left incomplete.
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
            System.Xml.Serialization.XmlSerializer oXmlSerializer = null;

            try
            {
                oXmlSerializer = new System.Xml.Serialization.XmlSerializer(oSerializationObject.GetType());
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                GlobalErrorHandler.SetLastSerializationError();
                Utilities.ShowTextError(Ac.Mui.Localization.GetString("message055"));
                // On a serializer construction failure the result is an empty string, not null, so
                // callers cannot tell it apart from empty output.
                return String.Empty;
            }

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

        public static void ShowText(string text)
        {
            System.Windows.Forms.MessageBox.Show(text, Common.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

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

        public static System.Collections.Generic.List<string> Clone(System.Collections.Generic.List<string> list)
        {
            return list == null ? null : new System.Collections.Generic.List<string>(list);
        }

        /// <summary>
        /// Makes the elements the document's selection.
        /// </summary>
        public static void SelectElements<T>(UIDocument uiDocument, System.Collections.Generic.IEnumerable<T> elements) where T : Element
        {
            uiDocument.Selection.Elements.Clear();
            foreach (T element in elements)
            {
                uiDocument.Selection.Elements.Add(element);
            }
        }
    }
}
