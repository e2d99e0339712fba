/*
 * Wraps one Revit Element to read its location curve or point, its grid curve and its parameter
 * values, with static variants that take the element directly. Parameter lookups by
 * BuiltInParameter or by name all go through one of two private converters. One returns a typed
 * object chosen by storage type: bool for Yes/No integers, int, double, string or ElementId. The
 * other returns display text and resolves ElementId parameters to the referenced element's name.
 * Lookup failures are swallowed and turned into null, an empty string or a supplied default,
 * depending on the method.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    [Obsolete("Use ElementInfoCS.")]
    public class ManageElement
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; ElementIdValue then reports -1,
        /// and the other instance readers need an element set.
        /// </summary>
        private Element _element = null;

        public ManageElement() { }

        public ManageElement(Element oElement)
        {
            _element = oElement;
        }

        public Element Element
        {
            get { return _element; }
        }

        public int ElementIdValue
        {
            get { if (_element == null)return -1;
            return _element.Id.IntegerValue; }
        }

        public Curve GetLocationCurveCurve()
        {
            // Yields a curve only for elements whose Location is a LocationCurve; point-based or
            // unlocated elements give null.
            if (_element.Location != null && _element.Location is LocationCurve)
            {
                LocationCurve oLocationCurve = _element.Location as LocationCurve;
                if (oLocationCurve.Curve != null)
                    return oLocationCurve.Curve;
            }
            return null;
        }

        public XYZ GetLocationPointPoint()
        {
            if (_element.Location != null && _element.Location is LocationPoint)
            {
                LocationPoint oLocationPoint = _element.Location as LocationPoint;
                if (oLocationPoint.Point != null)
                    return oLocationPoint.Point;
            }
            return null;
        }

        public object GetParameterValue(BuiltInParameter oBuiltInParameter)
        {
            Parameter p = _element.get_Parameter(oBuiltInParameter);
            if (p == null)
                return null;

            return GetParameterValue(p);
        }

        /// <summary>
        /// Returns null if the element has no such parameter.
        /// </summary>
        public static object GetParameterValue(Element element, BuiltInParameter oBuiltInParameter)
        {
            Parameter p = element.get_Parameter(oBuiltInParameter);
            if (p == null)
                return null;
            return GetParameterValue(p);
        }

        /// <summary>
        /// Returns defaulValue if the parameter is missing or its value isn't an int, for example a
        /// double or a Yes/No parameter that comes back as bool. Any exception also gives
        /// defaulValue.
        /// </summary>
        public static int GetParameterValueInteger(Element element, BuiltInParameter oBuiltInParameter, int defaulValue)
        {
            try
            {
                int iDefaulValue = defaulValue;
                Parameter p = element.get_Parameter(oBuiltInParameter);
                if (p == null)
                    return defaulValue;

                object oValor = GetParameterValue(p);
                if (oValor.GetType() == typeof(int))
                    iDefaulValue = System.Convert.ToInt32(oValor);

                return iDefaulValue;
            }
            catch
            {
            }
            return defaulValue;
        }

        public object GetParameterValue(string ParameterName)
        {
            try
            {
                Parameter p = _element.get_Parameter(ParameterName);
                if (p == null)
                    return null;
                return GetParameterValue(p);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Yes/No parameters are stored as integers, so the Definition check maps 1 to true and any
        /// other value to false. Unlisted storage types and any exception yield null.
        /// </summary>
        private static object GetParameterValue(Parameter p)
        {
            try
            {

                switch (p.StorageType)
                {
                    case StorageType.Integer:
                        if (p.Definition.ParameterType == ParameterType.YesNo)
                        {
                            if (p.AsInteger() == 1)
                                return true;
                            return false;
                        }
                        return p.AsInteger();
                    case StorageType.Double:
                        return p.AsDouble();
                    case StorageType.String:
                        return p.AsString();
                    case StorageType.ElementId:
                        return p.AsElementId();
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// A missing parameter or any exception yields an empty string, while the Nullable variants
        /// below return null for a missing parameter.
        /// </summary>
        public string GetParameterValueString(string ParameterName)
        {
            try
            {
                Parameter p = _element.get_Parameter(ParameterName);
                if (p == null)
                    return "";
                return GetParameterValueString(p);

            }
            catch
            {
            }
            return "";
        }

        public string GetParameterValueString(BuiltInParameter oBuiltIn)
        {
            try
            {
                Parameter p = _element.get_Parameter(oBuiltIn);
                if (p == null)
                    return "";
                return GetParameterValueString(p);

            }
            catch
            {
            }
            return "";
        }

        public string GetParameterValueStringNullable(BuiltInParameter oBuiltIn)
        {
            try
            {
                Parameter p = _element.get_Parameter(oBuiltIn);
                if (p == null)
                    return null;
                return GetParameterValueString(p);

            }
            catch
            {
            }
            return null;
        }

        public string GetParameterValueStringNullable(string paramName)
        {
            try
            {
                Parameter p = _element.get_Parameter(paramName);
                if (p == null)
                    return null;
                return GetParameterValueString(p);

            }
            catch
            {
            }
            return null;
        }

        private string GetParameterValueString(Parameter p)
        {
            try
            {
                switch (p.StorageType)
                {
                    case StorageType.Integer:
                        if (p.Definition.ParameterType == ParameterType.YesNo)
                        {
                            if (p.AsInteger() == 1)
                                return Convert.ToString(true);
                            return Convert.ToString(false);
                        }
                        return Convert.ToString(p.AsInteger());
                    case StorageType.Double:
                        // Doubles are returned as Revit's display-formatted text from
                        // AsValueString, not as the stored number.
                        return p.AsValueString();

                    case StorageType.String:
                        return p.AsString();
                    case StorageType.ElementId:
                        // The referenced element's Name is returned instead of the id; an id that
                        // resolves to no element, or an element with a null name, gives an empty
                        // string.
                        ElementId uid = new ElementId(p.AsElementId().IntegerValue);
                        Autodesk.Revit.DB.Element oName = p.Element.Document.get_Element(uid);
                        if (oName == null)
                            return "";
                        if (oName.Name == null)
                            return "";
                        return oName.Name;

                }
            }

            catch (Exception) { }
            return "";
        }


        public Curve GetGridCurve()
        {
            if (_element is Grid)
            {
                Grid oGrid = _element as Grid;
                if (oGrid.Curve != null)
                    return oGrid.Curve;
            }
            return null;
        }

        /// <summary>
        /// The loop returns the first element of the current selection; an empty selection, or any
        /// exception while reading it, gives null.
        /// </summary>
        public static Element GetElementSelected(UIDocument document)
        {
            try
            {
                SelElementSet oSelectedElements = document.Selection.Elements;
                foreach (Element e in oSelectedElements)
                    return e;
            }
            catch
            { }
            return null;
        }
    }
}
