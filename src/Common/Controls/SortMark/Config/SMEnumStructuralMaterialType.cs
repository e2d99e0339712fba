/*
 * Supplies mark and display-name lookups for structural material codes, keyed by the integer
 * values of the nested Values enum. Both maps are filled in the constructor, with each text
 * fetched from Localization by a resource key and an English string passed alongside. Marks can be
 * replaced through its setter, while Names is read-only.
 */
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
	[System.Serializable]
	public class SMEnumStructuralMaterialType : SMEnum
	{
		private SerializableDictionary<int, string> _marks;

		private SerializableDictionary<int, string> _names;

		public override SerializableDictionary<int, string> Marks {
			get {
				return this._marks;
			}

			set {
				this._marks = value;
			}
		}

		public override SerializableDictionary<int, string> Names {
			get {
				return this._names;
			}
		}

		public SMEnumStructuralMaterialType()
		{
			// Keys follow Values, where 4 is Other and 5 is PrecastConcrete, so listing 5 before 4
			// changes nothing for lookups by key. Key 0 (Undefined) gets a fixed "NA" mark that is
			// not localized.
			this._marks = new SerializableDictionary<int, string> {
				{
					0,
					"NA"
				},
				{
					1,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_Steel", "S")
				},
				{
					2,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_Concrete", "C")
				},
				{
					3,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_Wood", "W")
				},
				{
					5,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_PrecastConcrete", "PC")
				},
				{
					4,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Mark_Other", "O")
				}
			};
			// Names has no entry for key 0, so Undefined has a mark but no display name.
			this._names = new SerializableDictionary<int, string> {
				{
					1,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_Steel", "Steel")
				},
				{
					2,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_Concrete", "Concrete")
				},
				{
					3,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_Wood", "Wood")
				},
				{
					5,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_PrecastConcrete", "Precast Concrete")
				},
				{
					4,
					Localization.GetString("SortMark_SMEnumStructuralMaterialType_Name_Other", "Other")
				}
			};
		}

		/// <summary>
		/// The implicit numbering gives Undefined=0 through PrecastConcrete=5, and these numbers
		/// are the keys of both maps above, so reordering members would misalign them.
		/// </summary>
		public enum Values
		{
			Undefined,
			Steel,
			Concrete,
			Wood,
			Other,
			PrecastConcrete
		}
	}
}
