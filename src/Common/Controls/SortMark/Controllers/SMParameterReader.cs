/*
 * Reads one value from an element for a sort/mark parameter. GetParameterValueAsDBValue is the
 * public entry. GetParameterValue first picks the element that carries the parameter: the
 * instance, its type, family, host, host type or space. It then does one of three things: maps an
 * integer through the configuration's enum marks, reads a Revit parameter by its storage type, or
 * computes a predefined value such as position, level, unique id or room data. Every case it
 * cannot resolve ends as null.
 */
using System;
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controllers
{
	class SMParameterReader
	{
		/// <summary>
		/// Turns a null result into DBNull.Value, the ADO.NET marker for a missing value; any other
		/// result is returned unchanged.
		/// </summary>
		public static object GetParameterValueAsDBValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
		{
			object value = GetParameterValue(element, param, config, linkedDocuments);
			if (value != null) {
				return value;
			} else {
				return DBNull.Value;
			}
		}

		/// <summary>
		/// Returns value of specified parameter for specified element
		/// </summary>
		/// <param name="element">Source element</param>
		/// <param name="param">Parameter of element to read</param>
		/// <param name="config">Configuration including enumeration matching</param>
		/// <returns>Value of given element parameter</returns>
		private static object GetParameterValue(Element element, SMParameter param, SMConfig config, List<Document> linkedDocuments)
		{
			// Stays null for a source not listed below or when a lookup finds nothing, and the
			// method then returns null at the check that follows.
			Element requredElement = null;
			switch (param.Source) {
				case SMParameter.ParameterSource.Instance:
					requredElement = element;
					break;
				case SMParameter.ParameterSource.Type:
					requredElement = element.ObjectType;
					break;
				case SMParameter.ParameterSource.Family:
					// Only a FamilyInstance with a symbol has a family here; any other element
					// leaves requredElement null.
					if (element is FamilyInstance) {
						var fi = element as FamilyInstance;
						if (fi.Symbol != null) {
							requredElement = fi.Symbol.Family;
						}
					}
					break;
				case SMParameter.ParameterSource.Host:
					// HostElement may be null for an unhosted element, which ends in the null
					// return below.
					ElementInfoCS hostData = ElementInfoCS.GetHostData(element);
					requredElement = hostData.HostElement;
					break;
				case SMParameter.ParameterSource.HostType:
					ElementInfoCS hostData1 = ElementInfoCS.GetHostData(element);
					if (hostData1.HostElement != null) {
						requredElement = hostData1.HostElement.ObjectType;
					}
					break;
				case SMParameter.ParameterSource.Space:
					ElementInfoCS ei = new ElementInfoCS(element, true);
					requredElement = ei.Space;
					break;
			}
			
			// Nothing to do without element to return parameter from
			if (requredElement == null) {
				return null;
			}
			
			// Handle configurable parameter
			if (config.IsConfigurableParameter(param)) {
				
				// Get value
				switch (param.Type) {
					// For a configurable parameter, the raw integer is a key into the enum that
					// the configuration holds for this parameter, and the mapped mark is returned.
					// For example, if that enum is the structural material one, an integer 2
					// yields its Concrete mark.
					case SMParameter.ParameterType.RevitDefined:
					case SMParameter.ParameterType.UserDefined:
						Autodesk.Revit.DB.Parameter p = null;
						switch (param.Type) {
							case SMParameter.ParameterType.UserDefined:
								p = requredElement.get_Parameter(param.InternalName);
								break;
							case SMParameter.ParameterType.RevitDefined:
								// InternalName must be the exact name of a BuiltInParameter
								// member; Enum.Parse throws on any other name, and nothing in this
								// method catches it.
								BuiltInParameter builtInParam = (BuiltInParameter)System.Enum.Parse(typeof(BuiltInParameter), param.InternalName);
								p = requredElement.get_Parameter(builtInParam);
								break;
						}
						if (p == null) {
							return null;
						}
						int paramValue = 0;
						// Only Integer storage can be mapped through the enum marks; every other
						// storage type returns null.
						switch ((SMParameter.ParameterStorageType)param.StorageType) {
							case SMParameter.ParameterStorageType.Integer:
								paramValue = p.AsInteger();
								break;
							default:
								return null;
						}
						// return mapped value
						return config.Enums[param.ID()].Marks[Convert.ToInt32(paramValue)];
				}
			} else {

				// Not configurable parameter

				// Handle different reading mechanism based on parameter type
				switch (param.Type) {
					case SMParameter.ParameterType.RevitDefined:
					case SMParameter.ParameterType.UserDefined:
						Autodesk.Revit.DB.Parameter p = null;
						switch (param.Type) {
							case SMParameter.ParameterType.UserDefined:
								p = requredElement.get_Parameter(param.InternalName);
								break;
							case SMParameter.ParameterType.RevitDefined:
								BuiltInParameter builtInParam = (BuiltInParameter)System.Enum.Parse(typeof(BuiltInParameter), param.InternalName);
								p = requredElement.get_Parameter(builtInParam);
								break;
						}

						if (p == null) {
							return null;
						}

						// Without configuration, the storage type declared on the SMParameter, not
						// the Revit parameter's own, decides which reader is used.
						switch ((SMParameter.ParameterStorageType)param.StorageType) {
							case SMParameter.ParameterStorageType.Integer:
								return p.AsInteger();
							case SMParameter.ParameterStorageType.Double:
								// The raw double is passed with the parameter's DisplayUnitType to
								// MyUnit.CovertFromAPI, and the result is rounded to 2 decimals,
								// e.g. 3.14159 becomes 3.14.
								return Math.Round(MyUnit.CovertFromAPI(p.DisplayUnitType, p.AsDouble()), 2);
							case SMParameter.ParameterStorageType.String:
								return p.AsString();
							case SMParameter.ParameterStorageType.ElementId:
								// DisplayType Integer returns the raw id number. DisplayType
								// String returns the referenced element's Name, or "" if no
								// element has that id. Any other DisplayType breaks out and ends
								// as null.
								switch (param.DisplayType) {
									case SMParameter.ParameterStorageType.Integer:
										return p.AsElementId().IntegerValue;
									case SMParameter.ParameterStorageType.String:
										// The lookup uses the document of the original element,
										// even when the parameter was read from its type, host or
										// space.
										Element elementById = element.Document.get_Element(p.AsElementId());
										if (elementById != null) {
											return elementById.Name;
										}
										return "";
								}
								break;
						}
						break;
					case SMParameter.ParameterType.Calculated:
						// Calculated values use the original element, not requredElement, and each
						// predefined parameter is recognised by comparing it with the
						// configuration's PredefinedParameters.
						if (param == config.PredefinedParameters.ParameterPositionMinusZ
						|| param == config.PredefinedParameters.ParameterPositionX
						|| param == config.PredefinedParameters.ParameterPositionMinusX
						|| param == config.PredefinedParameters.ParameterPositionY
						|| param == config.PredefinedParameters.ParameterPositionMinusY
						|| param == config.PredefinedParameters.ParameterPositionZ) {
							// A null location, when the element has neither a point nor a curve
							// location, gives a null value.
							XYZ location = GetElementLocationPoint(element);
							if (location == null) {
								return null;
							}

							if (param == config.PredefinedParameters.ParameterPositionX) {
								// Coordinates are rounded to 5 decimals, and the Minus variants
								// return the negated value. For example, X = 12.3456789 gives
								// 12.34568 for PositionX and -12.34568 for PositionMinusX.
								return Math.Round(location.X, 5);
							}
							if (param == config.PredefinedParameters.ParameterPositionMinusX) {
								return Math.Round(-location.X, 5);
							}
							if (param == config.PredefinedParameters.ParameterPositionY) {
								return Math.Round(location.Y, 5);
							}
							if (param == config.PredefinedParameters.ParameterPositionMinusY) {
								return Math.Round(-location.Y, 5);
							}
							if (param == config.PredefinedParameters.ParameterPositionZ) {
								return Math.Round(location.Z, 5);
							}
							if (param == config.PredefinedParameters.ParameterPositionMinusZ) {
								return Math.Round(-location.Z, 5);
							}
						}

						if (param == config.PredefinedParameters.ParameterLevelName) {
							// An exception is swallowed and control falls through to the remaining
							// checks, which end in null.
							try {
								return LevelUtil.GetLevelName(element);
							} catch (Exception ex) {
							}
						}

						if (param == config.PredefinedParameters.ParameterLevelNumber) {
							try {
								var levelName = LevelUtil.GetLevelName(element);
								// If level object isn't null, try parsing level name and return number.
								if (levelName != null) {
									var builder = "";
									var found = false;

									// The scan runs from the end of the name, prepends digits and
									// '-' and stops at the first other character after a match.
									// "Level 02" gives "02", which parses to 2. "B-1 Floor" gives
									// "-1", which parses to -1. "Level 3A" skips the trailing 'A'
									// and gives 3.
									for (var i = levelName.Length - 1; i >= 0; i--) {
										char ch = levelName[i];
										if (char.IsNumber(ch) || ch == '-') {
											builder = ch + builder;
											found = true;
										} else if (found) {
											break;
										}
									}

									int levelNumber = 0;
									// A name with no digits leaves builder empty, and a result
									// such as "1-2" is not an integer, so both fail TryParse and
									// return null.
									if (int.TryParse(builder, out levelNumber)) {
										return levelNumber;
									}
									return null;
								}
							} catch (Exception ex) {
							}
						}

						if (param == config.PredefinedParameters.ParameterElementUniqueId) {
							try {
								return element.UniqueId;
							} catch (Exception) {
							}
						}
						
						if (param == config.PredefinedParameters.ParameterLevelElevation) {
							try {
								var level = ElementInfoCS.GetLevel(element);
								if (level != null) {
									// The level elevation is converted as a length for the level's
									// document and rounded to 2 decimals.
									return Math.Round(MyUnit.CovertFromAPI(level.Document, UnitType.UT_Length, level.Elevation), 2);
								}
							} catch (Exception) {
							}
						}

						// Room name and number
						if (param == config.PredefinedParameters.ParameterRoomName || param == config.PredefinedParameters.ParameterRoomNumber) {
							
							try {
								
								// Candidates for the space are checked in order: the element
								// itself if it is a Space, then a FamilyInstance's Space, then the
								// space at an Area's location point. A later match overwrites an
								// earlier one.
								Autodesk.Revit.DB.Mechanical.Space space = null;
								
								if (element is Autodesk.Revit.DB.Mechanical.Space) {
									space = element as Autodesk.Revit.DB.Mechanical.Space;
								}
								
								if (element is FamilyInstance) {
									var fi = element as FamilyInstance;
									try {
										if (fi.Space != null) {
											space = fi.Space;
										}
									} catch (Exception) {}
								}
								
								if (element is Area
								    && element.Location is LocationPoint) {
									if (element.PhaseCreated != null) {
										// When the element has a creation phase, the space is
										// looked up in that phase; without one, the phase-less
										// overload is used.
										space = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point, element.PhaseCreated);
									} else {
										space = element.Document.GetSpaceAtPoint(((LocationPoint)element.Location).Point);
									}
								}
								
								// A room found through ElementInfoCS.GetRoom, with the linked
								// documents passed in, takes precedence. The space is used only
								// when no room is found: first its Room, otherwise the room number
								// or name parameters that the space stores.
								Room room = ElementInfoCS.GetRoom(element, linkedDocuments);
								
								if (room == null && space != null) {
									
									if (space.Room != null) {
										room = space.Room;
									} else {
										if (param == config.PredefinedParameters.ParameterRoomNumber) {
											var roomParam = space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER);
											if (roomParam != null) {
												return roomParam.AsString();
											}
										} else if (param == config.PredefinedParameters.ParameterRoomName) {
											var roomParam = space.get_Parameter(BuiltInParameter.SPACE_ASSOC_ROOM_NAME);
											if (roomParam != null) {
												return roomParam.AsString();
											}
										}
									}
								}
								
								// ROOM_NUMBER answers the number parameter and ROOM_NAME the name
								// parameter, and a missing parameter falls through to null.
								if (room != null) {
									if (param == config.PredefinedParameters.ParameterRoomNumber) {
										var roomParam = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
										if (roomParam != null) {
											return roomParam.AsString();
										}
									} else if (param == config.PredefinedParameters.ParameterRoomName) {
										var roomParam = room.get_Parameter(BuiltInParameter.ROOM_NAME);
										if (roomParam != null) {
											return roomParam.AsString();
										}
									}
								}
							} catch (Exception) {
							}
						}
						
						if (param == config.PredefinedParameters.ParameterToRoomName
						    || param == config.PredefinedParameters.ParameterFromRoomNumber
						    || param == config.PredefinedParameters.ParameterFromRoomName
						    || param == config.PredefinedParameters.ParameterToRoomNumber) {
							try {
								if (element is FamilyInstance) {
									var fi = element as FamilyInstance;
									Room room = null;
									// The from and to rooms are taken in the phase where the
									// instance was created. Elements that are not family instances
									// return null.
									var phase = fi.PhaseCreated;
									if (param == config.PredefinedParameters.ParameterFromRoomNumber
									    || param == config.PredefinedParameters.ParameterFromRoomName) {
										room = fi.get_FromRoom(phase);
									}
									if (param == config.PredefinedParameters.ParameterToRoomNumber
									    || param == config.PredefinedParameters.ParameterToRoomName) {
										room = fi.get_ToRoom(phase);
									}
									
									if (room != null) {
										if (param == config.PredefinedParameters.ParameterFromRoomNumber
										    || param == config.PredefinedParameters.ParameterToRoomNumber) {
											var roomParam = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
											if (roomParam != null) {
												return roomParam.AsString();
											}
										} else if (param == config.PredefinedParameters.ParameterFromRoomName
										           || param == config.PredefinedParameters.ParameterToRoomName) {
											var roomParam = room.get_Parameter(BuiltInParameter.ROOM_NAME);
											if (roomParam != null) {
												return roomParam.AsString();
											}
										}
									}
								}
							} catch (Exception ex) {
							}
						}
						
						// Calculated parameters that match no check, or whose checks find nothing,
						// leave this switch and return null.
						break;
				}
			}

			return null;
		}

		private static XYZ GetElementLocationPoint(Element element)
		{
			XYZ location = null;
			// A point location gives its point and a curve location gives its end point 0. No
			// location, or any other kind of location, gives null.
			if (element.Location != null) {
				if (element.Location is LocationPoint) {
					LocationPoint p = (LocationPoint)element.Location;
					location = p.Point;
				} else if (element.Location is LocationCurve) {
					LocationCurve c = (LocationCurve)element.Location;
					Curve crv = c.Curve;
					location = crv.get_EndPoint(0);
				}
			}
			return location;
		}
	}
}
