/*
 * Debugging helpers: WriteLine overloads taking a source text, an exception and an object, a
 * reading of the current process's private memory size, and a text list of element ids.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
	public class DebugUtilities
	{  
        public static void WriteLine(string source)
        { }
        public static void WriteLine(string source, Exception exception)
        { }
        public static void WriteLine(string source, Exception exception, object sourceObject)
        {
            try
            {
                if (sourceObject != null)
                {
                    String objectText = sourceObject.ToString();
                }
            }
            catch
            { 
            }
        }
        public static void WriteLine(Exception exception)
        { }
        /// <summary>
        /// Private memory of the current process in bytes, read afresh from a new Process object on
        /// each call.
        /// </summary>
        public static long GetCurrentProcessPrivateMemorySize64()
        { 
            long memory = System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64;
            return memory;
        }
        /// <summary>
        /// Joins the ids with a trailing separator, e.g. ids 5 and 7 give "5, 7, "; an empty list
        /// gives an empty string.
        /// </summary>
        public static string GetElementListIds(List<Element> elements)
        {
            try
            {
                string s = "";
                foreach (Element e in elements)
                {
                    s += e.Id.IntegerValue + ", ";
                }
                return s;
            }
            catch (Exception ex)
            {
                // A null list or element throws in the loop; the exception is handed to WriteLine
                // and an empty string is returned.
                WriteLine(" aaaa  ", ex);
            }
            return "";
        }
	}
}
