/*
 * Works out, as a flags value, which element field groups a saved selection touches. Each selected
 * caption is matched against the filter's fields by the translated text of their mlCode. The first
 * match's first GroupCollection entry is then matched to a Group by Name. That group's translated
 * caption is turned into a flag by GetAgregattedGroupFromGroupName and OR-ed into the result, so
 * every match depends on the current localization.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations
{
    static public class GroupUtils
    {

        static public ElementInfoCS.ElementFieldGroups GetAgregattedGroupsFromFields(ElementFilterSelected elementFilterSelected, ElementFilter elementFilter)
        {
            // Common is set from the start and flags are only ever OR-ed in, so the result always
            // includes Common.
            ElementInfoCS.ElementFieldGroups agregatedFieldGroup = ElementInfoCS.ElementFieldGroups.Common;
            try
            {
                // Selected entries are compared with translated captions, not with Field.Name.
                foreach (string selectedCaption in elementFilterSelected.Fields)
                {
                    //find selected field by caption
                    List<Field> listField = new List<Field>();
                    if (elementFilter.Fields != null)
                        foreach (Field field in elementFilter.Fields)
                        {
                            if (field != null && field.mlCode != null)
                            {
                                try
                                {
                                    // A localization failure for one field is swallowed and that
                                    // field is skipped. Every matching field is collected, but
                                    // only the first one is used.
                                    if ((Ac.Mui.Localization.GetString(field.mlCode) == selectedCaption))
                                        listField.Add(field);
                                }
                                catch
                                { }
                            }
                        }
                    //if field found and group name is not null
                    if ((listField.Count != 0) && (listField[0].GroupCollection != null) && (listField[0].GroupCollection.Count != 0))
                    {
                        //find group by groupname
                        List<Group> listGroup = new List<Group>();
                        // Only listField[0] and its GroupCollection[0] are used; Field.Group is
                        // not consulted. Groups that lack a Name or an mlCode cannot match.
                        foreach (Group group in elementFilter.Groups)
                        {
                            if (
                                    (group != null) &&
                                    (group.Name != null) &&
                                    (listField[0].GroupCollection[0] != null) &&
                                    (group.mlCode != null) &&
                                    (group.Name == listField[0].GroupCollection[0])
                               )
                            {
                                listGroup.Add(group);
                            }
                        }
                        //if group found
                        if ((listGroup != null) && (listGroup.Count != 0))
                        {
                            // The flag mapping compares the group's translated caption, not its
                            // Name.
                            string groupKind = Ac.Mui.Localization.GetString(listGroup[0].mlCode);
                            //adding group to agregatedFieldGroup
                            GetAgregattedGroupFromGroupName(ref agregatedFieldGroup, groupKind);
                        }
                    }

                }
            }
            catch
            { 
            }
            // An exception anywhere in the outer loop, for example null Fields or Groups, stops
            // aggregation, and the flags gathered so far are returned.
            return agregatedFieldGroup;
        }

        /// <summary>
        /// Compares groupName with six translated captions in separate ifs, so every caption that
        /// matches OR-s in its flag, and an unmatched name leaves the value unchanged. Example: a
        /// name equal to the translation of globalCaptionHost turns Common into Common | Host.
        /// </summary>
        static public void
            GetAgregattedGroupFromGroupName(ref ElementInfoCS.ElementFieldGroups agregatedFieldGroup, string groupName)
        {
            if (groupName == Ac.Mui.Localization.GetString("globalCaptionArchitectural"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Architectural;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionCommon"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Common;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionHost"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Host;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionMechanical"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Mechanical;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionCosts"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Cost;
            }

            if (groupName == Ac.Mui.Localization.GetString("globalCaptionAssembly"))
            {
                agregatedFieldGroup = agregatedFieldGroup | ElementInfoCS.ElementFieldGroups.Assembly;
            }

        }
    }
}
