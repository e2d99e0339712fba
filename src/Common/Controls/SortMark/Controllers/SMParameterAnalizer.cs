/*
 * Builds the list of parameters a user can pick from for a set of Revit elements. The elements are
 * first cut down to one representative per type, with rebar also kept per shape. Each
 * representative's instance parameters and type parameters are read and labelled with localized
 * prefixes. The configured built-in parameters and sort-mark parameter are then checked against
 * every representative, which updates those SMParameter objects in place. Room parameters are
 * forced to exist. Finally, entries that are not flagged as existing are removed.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controllers
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
    using Autodesk.Revit.DB.Electrical;

    class SMParameterAnalizer
    {
        /// <summary>
        /// An element whose ObjectType is null is always kept. For non-rebar elements, only the
        /// first element of each type is kept. A rebar is kept if its type is new or its shape is
        /// new. Example: A(T1,S1) is kept and records T1 and S1, B(T1,S2) is kept because S2 is
        /// new, and C(T1,S1) is dropped.
        /// </summary>
        public static List<Element> GetElementsWithUniqueObjectTypes(List<Element> elements)
        {
            List<Element> result = new List<Element>();
            ElementSet processedTypes = new ElementSet();
            ElementSet rebarShapes = new ElementSet();
            foreach (Element element in elements)
            {
                if (element.ObjectType != null)
                {
                    if (element is Rebar)
                    {
                        Rebar rebar = element as Rebar;
                        if (rebar.RebarShape != null)
                        {
                            if (!processedTypes.Contains(element.ObjectType))
                            {
                                result.Add(element);
                                processedTypes.Insert(element.ObjectType);
                                if (!rebarShapes.Contains(rebar.RebarShape))
                                {
                                    rebarShapes.Insert(rebar.RebarShape);
                                }
                            }
                            else if (!rebarShapes.Contains(rebar.RebarShape))
                            {
                                result.Add(element);
                                rebarShapes.Insert(rebar.RebarShape);
                            }
                        }
                        else
                        {
                            // A rebar without a shape skips deduplication entirely and is always
                            // kept.
                            result.Add(element);
                        }
                    }
                    else if (!processedTypes.Contains(element.ObjectType))
                    {
                        result.Add(element);
                        processedTypes.Insert(element.ObjectType);
                    }
                }
                else
                {
                    result.Add(element);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the merged parameter list. As a side effect, it sets Exists and DisplayName on
        /// parameter objects held by config.PredefinedParameters and on the objects returned by
        /// GetBuildInParameters.
        /// </summary>
        public static SMParameters CollectParameters(SMConfig config, List<Element> elements)
        {
            string prefixInstance = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Instance", "Instance");
            string prefixType = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Type", "Type");
            string prefixFamily = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Family", "Family");
            string prefixHost = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Host", "Host");
            string prefixSpace = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Space", "Space");

            // Elements that share a type expose the same parameter names, so only the
            // representatives are scanned.
            List<Element> filteredElements = GetElementsWithUniqueObjectTypes(elements);

            SMParameters buildInParameters = config.GetBuildInParameters();

            // The sort-mark parameter is checked against each element to update its flags and
            // label on the config, but it is not added to the returned list.
            SMParameters systemParametersToCollect = new SMParameters();
            systemParametersToCollect.Add(config.PredefinedParameters.ParameterSortMark);

            SMParameters predefinedParameters = new SMParameters();
            predefinedParameters.AddRangeIfNotContains(buildInParameters);

            foreach (Element element in filteredElements)
            {
                // The element's own parameters are labelled Instance, and its ObjectType's
                // parameters are labelled Type. AddRangeIfNotContains skips entries the list
                // already holds, so a parameter shared by many elements appears once.
                predefinedParameters.AddRangeIfNotContains(CollectElementPublicParameters(config, element, SMParameter.ParameterSource.Instance, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace));

                if (element.ObjectType != null)
                {
                    predefinedParameters.AddRangeIfNotContains(CollectElementPublicParameters(config, element.ObjectType, SMParameter.ParameterSource.Type, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace));
                }

                // The same buildInParameters instance that was merged into the list before the
                // loop is passed here, so matches found on any element update those entries.
                CollectCheckPredefinedParams(element, buildInParameters, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace);
                CollectCheckPredefinedParams(element, systemParametersToCollect, prefixInstance, prefixType, prefixFamily, prefixHost, prefixSpace);

                // Room number and name are offered for every element, whatever the element's
                // actual room data.
                config.PredefinedParameters.ParameterRoomNumber.Exists = true;
                predefinedParameters.AddIfNotContains(config.PredefinedParameters.ParameterRoomNumber);
                config.PredefinedParameters.ParameterRoomName.Exists = true;
                predefinedParameters.AddIfNotContains(config.PredefinedParameters.ParameterRoomName);

                // From/to room parameters are offered only when at least one representative is a
                // FamilyInstance.
                if (element is FamilyInstance)
                {
                    config.PredefinedParameters.ParameterFromRoomNumber.Exists = true;
                    predefinedParameters.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomNumber);
                    config.PredefinedParameters.ParameterFromRoomName.Exists = true;
                    predefinedParameters.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomName);
                    config.PredefinedParameters.ParameterToRoomNumber.Exists = true;
                    predefinedParameters.AddIfNotContains(config.PredefinedParameters.ParameterToRoomNumber);
                    config.PredefinedParameters.ParameterToRoomName.Exists = true;
                    predefinedParameters.AddIfNotContains(config.PredefinedParameters.ParameterToRoomName);
                }
            }
            // The result is filtered by the Exists flags set above. A built-in entry survives if
            // CollectCheckPredefinedParams matched it on some element or if its flag was already
            // set.
            predefinedParameters.RemoveNotExisting();
            return predefinedParameters;
        }

           /// <summary>
           /// Turns every Double, Integer, String or ElementId parameter of one element into an
           /// SMParameter of type Parameter. InternalName is set to the definition name, and Exists
           /// is set to true.
           /// </summary>
           private static SMParameters CollectElementPublicParameters(SMConfig config,
                                                                  Element element,
                                                                  SMParameter.ParameterSource source,
                                                                  string prefixInstance,
                                                                  string prefixType,
                                                                  string prefixFamily,
                                                                  string prefixHost,
                                                                  string prefixSpace)
        {
            SMParameters parameters = new SMParameters();
            foreach (Parameter element_parameter in element.Parameters)
            {
                // Because && binds tighter than ||, the "Level" name exclusion applies only to
                // ElementId parameters.
                if (element_parameter.StorageType == StorageType.Double ||
                    element_parameter.StorageType == StorageType.Integer ||
                    element_parameter.StorageType == StorageType.String ||
                    element_parameter.StorageType == StorageType.ElementId && element_parameter.Definition.Name != "Level")
                {
                    SMParameter parameter = new SMParameter();
                    parameter.Type = SMParameter.ParameterType.Parameter;
                    parameter.InternalName = element_parameter.Definition.Name;
                    parameter.Source = source;
                    // With the English fallback prefixes, a type parameter "Width" is shown as
                    // "Type: Width". The Host and HostType cases both give "Instance: Host -
                    // Width", and the Space case gives "Instance: Space - Width".
                    switch (parameter.Source)
                    {
                        case SMParameter.ParameterSource.Instance:
                            parameter.DisplayName = prefixInstance + ": " + element_parameter.Definition.Name;
                            break;

                        case SMParameter.ParameterSource.Type:
                            parameter.DisplayName = prefixType + ": " + element_parameter.Definition.Name;
                            break;

                        case SMParameter.ParameterSource.Family:
                            parameter.DisplayName = prefixFamily + ": " + element_parameter.Definition.Name;
                            break;

                        case SMParameter.ParameterSource.Host:
                            parameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + element_parameter.Definition.Name;
                            break;

                        case SMParameter.ParameterSource.HostType:
                            parameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + element_parameter.Definition.Name;
                            break;

                        case SMParameter.ParameterSource.Space:
                            parameter.DisplayName = prefixInstance + ": " + prefixSpace + " - " + element_parameter.Definition.Name;
                            break;
                    }
                    parameter.StorageType = element_parameter.StorageType;
                    // ElementId parameters are shown as strings. The StorageType value is cast by
                    // its underlying number into the display enum.
                    parameter.DisplayType = (SMParameter.ParameterStorageType)(element_parameter.StorageType == StorageType.ElementId ? StorageType.String : element_parameter.StorageType);
                    parameter.Exists = true;
                    parameters.Add(parameter);
                }
            }

            return parameters;
        }

        /// <summary>
        /// For each given parameter, this finds the object that owns it for this element and looks
        /// it up by name or by BuiltInParameter. When the lookup finds a parameter with the same
        /// storage type, it refreshes the label and sets Exists to true. Exists is never reset to
        /// false here, so one matching element is enough.
        /// </summary>
        private static void CollectCheckPredefinedParams(
            Element element,
            SMParameters parametersToCheck,
            string prefixInstance,
            string prefixType,
            string prefixFamily,
            string prefixHost,
            string prefixSpace)
        {
            foreach (SMParameter parameter in parametersToCheck)
            {
                Element parameterOwnerObject = null;
                // Each owner can come out as null: a missing type, a non-FamilyInstance for
                // Family, or no host or space. A null owner means the parameter is skipped for
                // this element.
                switch (parameter.Source)
                {
                    case SMParameter.ParameterSource.Instance:
                        parameterOwnerObject = element;
                        break;

                    case SMParameter.ParameterSource.Type:
                        parameterOwnerObject = element.ObjectType;
                        break;

                    case SMParameter.ParameterSource.Family:
                        if (element is FamilyInstance)
                        {
                            FamilyInstance instance = element as FamilyInstance;
                            if (instance.Symbol != null)
                            {
                                parameterOwnerObject = instance.Symbol.Family;
                            }
                        }
                        break;

                    case SMParameter.ParameterSource.Host:
                        ElementInfoCS elementInfo = ElementInfoCS.GetHostData(element);
                        parameterOwnerObject = elementInfo.HostElement;
                        break;

                    case SMParameter.ParameterSource.HostType:
                        ElementInfoCS elementInfo_host_type = ElementInfoCS.GetHostData(element);
                        if (elementInfo_host_type.HostElement != null)
                        {
                            parameterOwnerObject = elementInfo_host_type.HostElement.ObjectType;
                        }
                        break;

                    case SMParameter.ParameterSource.Space:
                        ElementInfoCS elementInfo_space = new ElementInfoCS(element, true);
                        parameterOwnerObject = elementInfo_space.Space;
                        break;
                }

                if (parameterOwnerObject != null)
                {
                    Parameter actualParameter = null;
                    switch (parameter.Type)
                    {
                        case SMParameter.ParameterType.Parameter:
                            // For Parameter entries, InternalName holds the definition name that
                            // CollectElementPublicParameters recorded.
                            actualParameter = parameterOwnerObject.get_Parameter(parameter.InternalName);
                            break;

                        case SMParameter.ParameterType.BuiltIn:
                            // Enum.Parse throws ArgumentException when InternalName is not a
                            // BuiltInParameter member name.
                            BuiltInParameter bip = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), parameter.InternalName);
                            actualParameter = parameterOwnerObject.get_Parameter(bip);
                            break;
                    }

                    // A same-named parameter with a different storage type does not count as a
                    // match.
                    if (actualParameter != null && actualParameter.StorageType == parameter.StorageType)
                    {
                        switch (parameter.Source)
                        {
                            case SMParameter.ParameterSource.Instance:
                                // The label is rebuilt from the owner's actual definition name, so
                                // built-in entries get the name that Revit displays.
                                parameter.DisplayName = prefixInstance + ": " + actualParameter.Definition.Name;
                                break;

                            case SMParameter.ParameterSource.Type:
                                parameter.DisplayName = prefixType + ": " + actualParameter.Definition.Name;
                                break;

                            case SMParameter.ParameterSource.Family:
                                parameter.DisplayName = prefixFamily + ": " + actualParameter.Definition.Name;
                                break;

                            case SMParameter.ParameterSource.Host:
                                parameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + actualParameter.Definition.Name;
                                break;

                            case SMParameter.ParameterSource.HostType:
                                parameter.DisplayName = prefixInstance + ": " + prefixHost + " - " + actualParameter.Definition.Name;
                                break;

                            case SMParameter.ParameterSource.Space:
                                parameter.DisplayName = prefixInstance + ": " + prefixSpace + " - " + actualParameter.Definition.Name;
                                break;
                        }

                        parameter.Exists = true;
                    }
                }
            }
        }
    }
}
