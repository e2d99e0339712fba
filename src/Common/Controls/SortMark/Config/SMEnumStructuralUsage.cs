/*
 * Supplies the short marks and display names for structural usage values as an SMEnum. The
 * constructor fills two int-keyed dictionaries with texts from Localization.GetString, and the
 * keys match the numbers of the Values enum. Key 0 gets the literal mark "NA" but no name, so
 * callers reading Names with key 0 find no entry. Marks can be replaced as a whole through its
 * setter, while Names only hands out the dictionary built here.
 */
using System;
using System.Text;
using System.Data;

using Ac.Mui;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
  /// <summary>
  /// Both maps use SerializableDictionary so that instances of this class can be serialized
  /// together with the field values.
  /// </summary>
  [Serializable]
  public class SMEnumStructuralUsage : SMEnum
  {
    /// <summary>
    /// Short mark per Values number, e.g. key 8 holds the text for
    /// "SortMark_SMEnumStructuralUsage_Mark_HorizontalBracing".
    /// </summary>
    private SerializableDictionary<int, string> _marks;
    /// <summary>
    /// Display name per Values number. It has keys 1 to 12 only.
    /// </summary>
    private SerializableDictionary<int, string> _names;

    /// <summary>
    /// Имена функций
    /// </summary>
    public enum Values
    {
      /// <summary>
      /// Has a mark ("NA") but no entry in _names.
      /// </summary>
      Undefined = 0,
      Wall=1,
      Column=2,
      Girder=3,
      Joist=4,
      Purlin=5,
      Other=6,
      Brace=7,
      HorizontalBracing=8,
      KickerBracing=9,
      Automatic=10,
      TrussChord=11,
      TrussWeb=12
    }
    /// <summary>
    /// Новый экземпляр класса SMEnumStructuralUsage
    /// </summary>
    /// <remarks>Заполняет словари <see cref="_marks"/> и <see cref="_names"/></remarks>
    public SMEnumStructuralUsage()
    {
      _marks = new SerializableDictionary<int, string>();
      // The only mark not taken from Localization.
      _marks[0] = "NA";
      _marks[1] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Wall", "W");
      _marks[2] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Column", "C");
      _marks[3] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Girder", "G");
      _marks[4] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Joist", "J");
      _marks[5] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Purlin", "P");
      _marks[6] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Other", "O");
      _marks[7] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Brace", "B");
      _marks[8] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_HorizontalBracing", "HB");
      _marks[9] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_KickerBracing", "KB");
      _marks[10] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Automatic", "A");
      _marks[11] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_TrussChord", "TC");
      _marks[12] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_TrussWeb", "TW");
      _marks[6] = Localization.GetString("SortMark_SMEnumStructuralUsage_Mark_Other", "O");

      _names = new SerializableDictionary<int, string>();
      _names[1] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Wall", "Wall");
      _names[2] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Column", "Column");
      _names[3] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Girder", "Girder");
      _names[4] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Joist", "Joist");
      _names[5] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Purlin", "Purlin");
      _names[6] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Other", "Other");
      _names[7] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Brace", "Brace");
      _names[8] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_HorizontalBracing", "Horizontal Bracing");
      _names[9] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_KickerBracing", "Kicker Bracing");
      _names[10] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Automatic", "Automatic");
      _names[11] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_TrussChord", "Truss Chord");
      _names[12] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_TrussWeb", "Truss Web");
      _names[6] = Localization.GetString("SortMark_SMEnumStructuralUsage_Name_Other", "Other");
    }
    /// <summary>
    /// The setter swaps in a whole new dictionary, and the constructor's entries are dropped.
    /// </summary>
    public override SerializableDictionary<int,string> Marks
    {
      get { return _marks; }
      set { _marks = value; }
    }
    /// <summary>
    /// Read-only property. Callers receive the live dictionary, not a copy, so changes to its
    /// entries are kept.
    /// </summary>
    public override SerializableDictionary<int,string> Names
    {
      get { return _names; }
    }
  }
}
