/*
 * Sorts the radiators found in a room into those whose type should change to suit a window and
 * those that are only counted in the power calculation. AddRadiator starts each radiator as
 * IncludeInPowerCalculation, then tries to pair it with a window. It first uses the pairing stored
 * in InsertedRadiatorDataPersistenceData; otherwise it collects windows in a box along the
 * radiator's facing direction, in the host model and then in each linked model. A paired radiator
 * becomes ChangeType unless its size lock is set. New geometric pairings are stored, serialized
 * and passed to CorrectRadiatorsPositions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using PelreLia.Revit.BID.ExtentionsSmartBrowser;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using DB = Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Undefined is zero, so it is the value an unassigned field of this enum holds.
        /// </summary>
        public enum RadiatorAction
        {
            ChangeType = 1,
            IncludeInPowerCalculation = 2,
            Undefined = 0
        }

        public partial class FoundRadiatorsData
        {
            /// <summary>
            /// With initNew true, the passed window list is ignored and a new list is built from
            /// windows found near the radiators; SetWindowsInRoom hands that list back. Otherwise
            /// windows are matched only against the given list.
            /// </summary>
            public FoundRadiatorsData(List<ElementInfoCS> windowsInRoom, List<LinkedDocumentInformation> _linkedDocumentInformationData, RadiatorParameters radiatorParameters, bool initNew = false)
            {
                _initWindowsInRoom = initNew;
                this._linkedDocumentInformationData = _linkedDocumentInformationData;
                _radiatorParameters = radiatorParameters;

                if (_initWindowsInRoom)
                {
                    _windowsInRoom = new List<ElementInfoCS>();
                }
                else
                {
                    _windowsInRoom = windowsInRoom;
                }
            }

            public void AddRadiator(ElementInfoCS Radiator, SpatialElement spatialElement)
            {
                FoundRadiator foundRadiator = new FoundRadiator(Radiator);

                SetAction(ref foundRadiator, spatialElement);

                Radiators.Add(foundRadiator);
            }

            /// <summary>
            /// Any exception is logged and leaves the radiator with the action reached so far,
            /// which is IncludeInPowerCalculation unless a pairing was already made.
            /// </summary>
            private void SetAction(ref FoundRadiator foundRadiator, SpatialElement spatialElement)
            {
                try
                {
                    foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;

                    ElementInfoCS radiator = foundRadiator.Radiator;
                    FamilyInstance familyInstance = radiator.Element as FamilyInstance;

                    // A true value keeps a paired radiator in the power calculation instead of
                    // marking it for a type change.
                    bool fix = ElementInfoCS.GetParameterValueAsBooleanNotNullable(familyInstance, SizeLock_ParameterName);

                    if (familyInstance != null && _windowsInRoom != null)
                    {
                        // Half-length of the search box along the facing direction, in Revit
                        // internal units (feet). A wall host replaces it with twice the wall
                        // width. For example, a 0.5 ft wall gives ww = 1.0, so the box runs from
                        // one foot behind to one foot in front of the radiator point.
                        double ww = 2.0;

                        try
                        {
                            if (radiator.HostElement != null)
                            {
                                Autodesk.Revit.DB.Wall wall = radiator.HostElement as DB.Wall;
                                if (wall != null)
                                {
                                    ww = wall.Width * 2.0;
                                }
                            }
                        }
                        catch { }

                        String linkedInstanceUID = null;
                        DB.Instance instance;
                        Element window;
                        // A stored pairing takes precedence over the geometric search. The
                        // instance returned is the link instance recorded with that pairing, if
                        // any.
                        _radiatorParameters.InsertedRadiatorDataPersistenceData.GetData(familyInstance, out instance, out window);
                        if (instance != null)
                        {
                            linkedInstanceUID = instance.UniqueId;
                        }



                        if (window != null)
                        {
                            if (_initWindowsInRoom)
                            {
                                // When windows are being collected, the stored window is added so
                                // SetWindowsInRoom returns it and later radiators can match it.
                                AddWindow(ref _windowsInRoom, window);
                            }
                            SetAction(ref foundRadiator, fix, window, familyInstance, linkedInstanceUID);
                        }
                        else
                        {
                            XYZ radiatorPoint = MyGeometry.GetLocationPointPoint(familyInstance);
                            XYZ forward = familyInstance.FacingOrientation.Normalize();

                            XYZ maximum = radiatorPoint + forward * ww;
                            XYZ minimum = radiatorPoint + forward * ww * -1.0;
                            Document document = familyInstance.Document;

                            bool find = false;
                            int num_linkedDocumentInformation = -1;

                            // Each pass searches one document: the radiator's own document first,
                            // then the linked documents in list order. The loop stops once a
                            // window from the room list is paired, or when there are no links, the
                            // list is exhausted, or an entry or its instance is null.
                            while (true)
                            {
                                FilteredElementCollector filteredElementCollectorByOutlinePoints = FilteredElementCollectorUtilities.GetFilteredElementCollectorByOutlinePoints(document, maximum, minimum, ww);

                                if (filteredElementCollectorByOutlinePoints != null)
                                {
                                    filteredElementCollectorByOutlinePoints.OfCategory(BuiltInCategory.OST_Windows);

                                    foreach (Element element in filteredElementCollectorByOutlinePoints)
                                    {
                                        bool find1 = false;
                                        // A window already in the room list is paired at once,
                                        // which ends both the element loop and the search over
                                        // documents.
                                        foreach (ElementInfoCS windowsInRoomElement in _windowsInRoom)
                                        {
                                            if (windowsInRoomElement.Element.UniqueId == element.UniqueId)
                                            {
                                                SetAction(ref foundRadiator, fix, element, familyInstance, linkedInstanceUID);

                                                find1 = true;
                                                find = true;
                                                break;
                                            }
                                        }
                                        if (find1)
                                        {
                                            break;
                                        }

                                        // A window not yet in the room list is offered to
                                        // SetAction1, which pairs it only when it shares the
                                        // radiator's room. The pairing is stored and serialized
                                        // only for a window that SetAction1 paired.
                                        Element window1 = GetWindow(element);
                                        SetAction1(ref foundRadiator, fix, window1, familyInstance, linkedInstanceUID);
                                        if (window1 == null || foundRadiator.WindowsUid != window1.UniqueId)
                                        {
                                            continue;
                                        }
                                        // The row is set only when AddInsertedRadiatorData adds a
                                        // new one, so positions are corrected once per new
                                        // pairing. The list of deleted ids is local to this step.
                                        DataRow dr = null;
                                        List<String> importDeletedUniqueIds = new List<string>();
                                        _radiatorParameters.InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(ref dr, familyInstance, window1, true);
                                        if (dr != null)
                                        {
                                            _radiatorParameters.CorrectRadiatorsPositions(dr, ref importDeletedUniqueIds);
                                        }
                                    }
                                }

                                if (find)
                                {
                                    break;
                                }

                                if (_linkedDocumentInformationData == null)
                                {
                                    break;
                                }

                                // Starts from -1, so the first increment selects the first linked
                                // document.
                                num_linkedDocumentInformation++;
                                if (num_linkedDocumentInformation >= _linkedDocumentInformationData.Count)
                                {
                                    break;
                                }

                                LinkedDocumentInformation linkedDocumentInformation = _linkedDocumentInformationData[num_linkedDocumentInformation];
                                if (linkedDocumentInformation == null)
                                {
                                    break;
                                }
                                if (linkedDocumentInformation.instance == null)
                                {
                                    break;
                                }

                                // Windows found from here on belong to this link, so each new
                                // pairing records its instance.
                                linkedInstanceUID = linkedDocumentInformation.instance.UniqueId;

                                // The search points are built in host coordinates and mapped into
                                // the link's own coordinates with the inverse of the link instance
                                // transform, because elements of the linked document are located
                                // in those coordinates.
                                var invertedTransform = linkedDocumentInformation.instance.GetTransform().Inverse;
                                maximum = MyGeometry.GetPointTransformed(invertedTransform, radiatorPoint + forward * ww);
                                minimum = MyGeometry.GetPointTransformed(invertedTransform, radiatorPoint + forward * ww * -1.0);

                                document = linkedDocumentInformation.document;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine(" Check4Windows(ref FoundRadiator radiator)  ", exc);
                }
            }

            /// <summary>
            /// Does nothing unless windows are being collected. The window and the radiator are
            /// paired only when both resolve to the same spatial element, compared by UniqueId, and
            /// the window is then added to the room list.
            /// </summary>
            private void SetAction1(ref FoundRadiator foundRadiator, bool fix, Element window, FamilyInstance radiator, String linkedInstanceUID = null)
            {
                if (_initWindowsInRoom)
                {
                    ElementInfoCS window_ElementInfoCS = new ElementInfoCS(window
                                        , null
                                        , true
                                        , _linkedDocumentInformationData);

                    DB.SpatialElement window_spatialElement = MyElement.GetSpatialElement(window_ElementInfoCS, false);
                    DB.SpatialElement radiator_spatialElement = MyElement.GetSpatialElement(foundRadiator.Radiator, false);

                    if (window_spatialElement.UniqueId == radiator_spatialElement.UniqueId)
                    {
                        AddWindow(ref _windowsInRoom, window_ElementInfoCS.Element);
                        SetAction(ref foundRadiator, fix, window, radiator, linkedInstanceUID);
                    }
                }
            }

            /// <summary>
            /// Records the pairing. fix chooses between keeping the radiator in the power
            /// calculation and marking it for a type change.
            /// </summary>
            private void SetAction(ref FoundRadiator foundRadiator, bool fix, Element el, FamilyInstance radiator, String linkedInstanceUID = null)
            {
                if (fix)
                {
                    foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;
                }
                else
                {
                    foundRadiator.Action = RadiatorAction.ChangeType;
                }

                foundRadiator.WindowsUid = el.UniqueId;
                foundRadiator.RadiatorUid = radiator.UniqueId;
                foundRadiator.LinkedInstanceUID = linkedInstanceUID;
            }

            /// <summary>
            /// Returns null rather than an empty list when no radiator has this action, and also
            /// when the query throws.
            /// </summary>
            public List<FoundRadiator> GetIncludeInPowerCalculation()
            {
                try
                {
                    List<FoundRadiator> includeInPowerCalculation = (from item in Radiators
                                                                     where item.Action == RadiatorAction.IncludeInPowerCalculation
                                                                     select item).ToList();

                    if (includeInPowerCalculation.Count == 0)
                    {
                        return null;
                    }

                    return includeInPowerCalculation;
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine("   GetIncludeInPowerCalculation()  ", exc);
                }
                return null;
            }

            /// <summary>
            /// Works the same way as GetIncludeInPowerCalculation, but for ChangeType radiators.
            /// </summary>
            public List<FoundRadiator> GetChangeTypeCalculation()
            {
                try
                {
                    List<FoundRadiator> ListWindowFamilyInstance = (from item in Radiators
                                                                    where item.Action == RadiatorAction.ChangeType
                                                                    select item).ToList();

                    if (ListWindowFamilyInstance.Count == 0)
                    {
                        return null;
                    }

                    return ListWindowFamilyInstance;
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine("   GetChangeTypeCalculation()  ", exc);
                }
                return null;
            }

            /// <summary>
            /// Overwrites the caller's list only when this object built its own list; otherwise the
            /// caller's list is left as it was.
            /// </summary>
            public void SetWindowsInRoom(ref List<ElementInfoCS> windowsInRoom)
            {
                if (_initWindowsInRoom)
                {
                    windowsInRoom = _windowsInRoom;
                }
            }

            /// <summary>
            /// A radiator whose family hosting behavior differs from that of the given family is
            /// taken out of the type change and kept in the power calculation. Radiators whose
            /// behavior matches keep their current action.
            /// </summary>
            public void CheckBehavior(Family family)
            {
                foreach(FoundRadiator foundRadiator in Radiators)
                {
                    FamilyInstance radiator = foundRadiator.Radiator.Element as FamilyInstance;
                    if (radiator != null)
                    {
                        int value11 = (int)ElementInfoCS.GetParameterValue(radiator.Symbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
                        int value1 = (int)ElementInfoCS.GetParameterValue(family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

                        if (value11 != value1)
                        {
                            foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;
                        }
                    }
                }
            }
        }
    }
}
