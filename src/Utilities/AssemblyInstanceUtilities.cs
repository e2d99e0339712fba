/*
 * Links views and elements to Revit assembly instances. GetAssemblyInstance resolves a view's
 * associated assembly through ElementInfoCS.GetElement. AddMember wraps one element id in a list
 * for AssemblyInstance.AddMemberIds. CopyAssemblyInstanceId chains the two, adding the destination
 * view as a member of the source view's assembly. Each method catches every exception and logs it
 * instead of rethrowing.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit;
using Autodesk.Revit.Attributes; 
using Autodesk.Revit.DB; 
using Autodesk.Revit.UI; 
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class AssemblyInstanceUtilities
    {
        /// <summary>
        /// A null argument of either kind does nothing. AddMemberIds changes the document, so
        /// callers need an open transaction.
        /// </summary>
        public static void AddMember(ref AssemblyInstance assemblyInstance, Element member)
        {
            try
            {
                if ((assemblyInstance != null) &&
                    (member != null))
                {
                    List<ElementId> memberIds = new List<ElementId>();
                    memberIds.Add(member.Id);

                    assemblyInstance.AddMemberIds(memberIds);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddMember(ref AssemblyInstance assemblyInstance, Element member)  ", ex);
            }
        }

        public static void CopyAssemblyInstanceId(View source, ref View destination)
        {
            try
            {
                // A source view with no associated assembly leaves the destination untouched.
                if (source.AssociatedAssemblyInstanceId != ElementId.InvalidElementId)
                {
                    AssemblyInstance assemblyInstance = AssemblyInstanceUtilities.GetAssemblyInstance(source);
                    AssemblyInstanceUtilities.AddMember(ref assemblyInstance, destination);
                }
            }

            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Returns null for a null view, for a view with no associated assembly, or for an element
        /// that is not an AssemblyInstance.
        /// </summary>
        public static AssemblyInstance GetAssemblyInstance(View view)
        {
            try
            {
                if (view == null)
                    return null;
                if (view.AssociatedAssemblyInstanceId == ElementId.InvalidElementId)
                    return null;

                return ElementInfoCS.GetElement(view.Document, view.AssociatedAssemblyInstanceId) as AssemblyInstance;
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" aaaa  ", ex); }
            
            return null;
        }
    }
}
