/*
 * Stores a string-to-string map on a Revit element as XML text in a named string parameter, and
 * rebuilds the map from that text. Load and Save use the same serializer type and take the
 * parameter name from the caller, so what Save writes under a name is what Load reads back under
 * that name. An element without that parameter, or whose parameter does not hold a string, is
 * skipped both ways.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.ElementData
{
        [Serializable]
        public class SMElementData : PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses.SerializableDictionary<string, string>
        {
                public SMElementData() : base()
                {
                }


                /// <summary>
                /// Returns null when the element is null, the parameter is missing or not a string,
                /// or its text is empty or only whitespace. An exception thrown by Deserialize is
                /// not caught here, so it reaches the caller.
                /// </summary>
                public static SMElementData Load(Element element, string parameterName)
                {
                        if (element == null)
                        {
                                return null;
                        }

                        SMElementData result = null;
                        Parameter param = element.LookupParameter(parameterName);
                        if (param != null && param.StorageType == Autodesk.Revit.DB.StorageType.String)
                        {
                                string xml = param.AsString();
                                if (xml != null && xml.Trim().Length > 0)
                                {
                                        XmlSerializer serializer = new XmlSerializer(typeof(SMElementData));
                                        StringReader sr = new StringReader(xml);
                                        result = (SMElementData)serializer.Deserialize(sr);
                                }
                        }

                        return result;
                }

                /// <summary>
                /// Returns silently when the element is null or has no string parameter of that
                /// name. Writing the parameter changes the Revit document, so the caller needs an
                /// open transaction.
                /// </summary>
                public void Save(Element element, string parameterName)
                {
                        if (element == null)
                        {
                                return;
                        }

                        Parameter param = element.LookupParameter(parameterName);
                        if (param != null && param.StorageType == Autodesk.Revit.DB.StorageType.String)
                        {
                                var ns = new XmlSerializerNamespaces();
                                // Mapping the empty prefix to the empty namespace stops the
                                // serializer from writing its default xsi and xsd namespace
                                // declarations into the stored text.
                                ns.Add("", "");
                                XmlSerializer serializer = new XmlSerializer(typeof(SMElementData));
                                StringWriter sw = new StringWriter();
                                serializer.Serialize(sw, this, ns);
                                string xml = sw.ToString();
                                param.Set(xml);
                        }


                }

        }
}
