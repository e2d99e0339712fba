/*
 * Captures one Revit parameter's storage type, definition, name and current value at construction.
 * The restore methods later write that value back to a matching parameter on a family instance,
 * wall or wall type. Only the value field that matches the storage type is filled; the others keep
 * their defaults. A parameter whose storage type is None stores no value, and restoring it writes
 * nothing. Matching is by name in RestoreParameterByName and by definition everywhere else.
 */
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
  public class ParameterInformation
  {
    /// <summary>
    /// Chooses which stored field the restore methods write.
    /// </summary>
    StorageType storageType;
    double doubleVal;
    ElementId elementIdVal;
    int intVal;
    string stringVal;
    public Definition definition;
    string parameterName;

    public ParameterInformation(Parameter p)
    {
      storageType = p.StorageType;
      definition = p.Definition;
      parameterName = p.Definition.Name;
      switch (p.StorageType)
      {
        case StorageType.Integer:
          {
            intVal = p.AsInteger();
            break;
          }
        case StorageType.Double:
          {
            doubleVal = p.AsDouble();
            break;
          }
        case StorageType.String:
          {
            stringVal = p.AsString();
            break;
          }
        case StorageType.ElementId:
          {
            elementIdVal = p.AsElementId();
            break;
          }
      }
    }
    /// <summary>
    /// Finds the target by parameter name, so parameters from different definitions that share a
    /// name can match. If no parameter is found, nothing is written, and exceptions from Set reach
    /// the caller.
    /// </summary>
    public void RestoreParameterByName (FamilyInstance fi)
    {
      Parameter p=fi.get_Parameter (parameterName);
      if (p!=null)
      {
        switch (storageType)
        {
          case StorageType.Integer:
            {
              p.Set(intVal);
              break;
            }
          case StorageType.Double:
            {
              p.Set(doubleVal);
              break;
            }
          case StorageType.String:
            {
              p.Set(stringVal);
              break;
            }
          case StorageType.ElementId:
            {
              p.Set(elementIdVal);
              break;
            }
        }
      }
    }
		/// <summary>
		/// The door number parameter is never restored, and read-only parameters are skipped. A
		/// missing parameter or a failed Set ends in the empty catch.
		/// </summary>
		public void RestoreParameter (FamilyInstance fi)
		{
			try 
			{
				
				Parameter p = fi.get_Parameter (definition);
                // The parameter is fetched before this check, but nothing is written for the door
                // number either way.
                if (definition is InternalDefinition && ((InternalDefinition)definition).BuiltInParameter == BuiltInParameter.DOOR_NUMBER) 
                {
                    return;
                }
				if (!p.IsReadOnly)
				{
					switch (storageType)
					{
						case StorageType.Integer:
						{
							p.Set(intVal);
							break;
						}
						case StorageType.Double:
						{
							p.Set(doubleVal);
							break;
						}
						case StorageType.String:
						{
							p.Set(stringVal);
							break;
						}
						case StorageType.ElementId:
						{
							p.Set(elementIdVal);
							break;
						}
					}
				}
			}
			catch {}
		}
        /// <summary>
        /// Unlike the family-instance overload, nothing here catches exceptions, so a missing
        /// parameter or a failed Set reaches the caller.
        /// </summary>
        public void RestoreParameter(Autodesk.Revit.DB.Wall fi)
        {
            Parameter p = fi.get_Parameter(definition);
            if (!p.IsReadOnly)
            {
                switch (storageType)
                {
                    case StorageType.Integer:
                        {
                            p.Set(intVal);
                            break;
                        }
                    case StorageType.Double:
                        {
                            p.Set(doubleVal);
                            break;
                        }
                    case StorageType.String:
                        {
                            p.Set(stringVal);
                            break;
                        }
                    case StorageType.ElementId:
                        {
                            p.Set(elementIdVal);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Missing and read-only parameters are skipped, but exceptions thrown by Set still reach
        /// the caller.
        /// </summary>
        public void RestoreParameterType(Autodesk.Revit.DB.WallType fi)
        {
            Parameter p = fi.get_Parameter(definition);
            if (p != null && !p.IsReadOnly)
            {
                switch (storageType)
                {
                    case StorageType.Integer:
                        {
                            p.Set(intVal);
                            break;
                        }
                    case StorageType.Double:
                        {
                            p.Set(doubleVal);
                            break;
                        }
                    case StorageType.String:
                        {
                            p.Set(stringVal);
                            break;
                        }
                    case StorageType.ElementId:
                        {
                            p.Set(elementIdVal);
                            break;
                        }
                }
            }
        }

    }
}
