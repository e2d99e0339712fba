/*
 * Holds per-category, per-parameter swing-direction settings and stores them as XML under a file
 * name built from both names. Load falls back to a fresh default config when reading fails; Save
 * writes to the file named by the current CategoryName and ParameterName.
 */
using System;
using System.Text;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Config
{
  [Serializable]
  public class SDConfig
  {
    public string CategoryName = "Unknown";
    public string ParameterName = "Undefined";

    public string MarkLeft = "Left";
    public string MarkRight = "Right";

    public bool InversedSwingDirection = false;


    /// <summary>
    /// The localized mark texts replace the "Left" and "Right" field defaults.
    /// </summary>
    public SDConfig()
    {
      MarkLeft = Localization.GetString("SwingDirection_MarkLeft");
      MarkRight = Localization.GetString("SwingDirection_MarkRight");
    }

    public SDConfig(string categoryName, string parameterName): this()
    {
      CategoryName = categoryName;
      ParameterName = parameterName;
    }

    public static SDConfig Load(string categoryName, string parameterName)
    {
      SDConfig loadedSDC = null;

      try
      {
        // Example: categoryName Doors and parameterName Swing read
        // PelreLia.Revit.BID.SwingDirection.Config.SDConfig-Doors-Swing.xml.
        loadedSDC = Utilities.ApplicationData.DeserializeXml(typeof(SDConfig), "PelreLia.Revit.BID.SwingDirection.Config.SDConfig-" + categoryName + "-" + parameterName + ".xml") as SDConfig;
        // ParameterName is forced to the requested value. Any exception, including a missing file
        // or a null result making this line throw, leaves loadedSDC null and falls through to the
        // default below.
        loadedSDC.ParameterName = parameterName;
      }
      catch (Exception)
      {
      }
      if (loadedSDC == null)
      {
        loadedSDC = new SDConfig(categoryName, parameterName);
      }

      return loadedSDC;
    }


    public void Save()
    {
      Utilities.ApplicationData.SerializeXml(this, "PelreLia.Revit.BID.SwingDirection.Config.SDConfig-" + CategoryName + "-" + ParameterName + ".xml");
    }

  }
}
