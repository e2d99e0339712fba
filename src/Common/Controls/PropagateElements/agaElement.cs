using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.PropagateElements
{
    /// <summary>
    /// Wraps a model element for the propagation commands: collects elements by class and
    /// category, writes text values and reads a grid's curve.
    /// </summary>
    public class agaElement
    {
        public Element Element { get; private set; }

        public agaElement(Element element)
        {
            Element = element;
        }

        /// <summary>
        /// All elements of the document of the given class and category, each wrapped once.
        /// </summary>
        public static HashSet<agaElement> GetElementsByTypeAndCategory(Document document, Type type, BuiltInCategory category)
        {
            HashSet<agaElement> elements = new HashSet<agaElement>();
            FilteredElementCollector collector = new FilteredElementCollector(document).OfClass(type).OfCategory(category);
            foreach (Element element in collector)
            {
                elements.Add(new agaElement(element));
            }
            return elements;
        }

        /// <summary>
        /// Sets a text parameter by name. A missing, read-only or non-text parameter is left as it is.
        /// </summary>
        public static bool SetParameterValue(Element element, string parameterName, string value)
        {
            if (element == null || string.IsNullOrEmpty(parameterName))
                return false;
            Parameter parameter = element.LookupParameter(parameterName);
            if (parameter == null || parameter.IsReadOnly || parameter.StorageType != StorageType.String)
                return false;
            return parameter.Set(value);
        }

        /// <summary>
        /// The curve of a grid, or null when the element is not a grid.
        /// </summary>
        public Curve GetGridCurve()
        {
            Grid grid = Element as Grid;
            if (grid == null)
                return null;
            return grid.Curve;
        }
    }
}
