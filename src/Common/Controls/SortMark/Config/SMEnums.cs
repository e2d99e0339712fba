/*
 * Serializable map from parameter IDs to enum definitions, which can be pre-filled from a
 * configuration.
 */
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
	[Serializable]
	public class SMEnums : SerializableDictionary<SMParameterId, SMEnum>
	{
		public SMEnums()
		{
		}

		public SMEnums(SMConfig config)
			: this()
		{
			// When enums are disabled the dictionary is left empty, just as the parameterless
			// constructor leaves it.
			if (config.EnableEnums)
			{
				this[config.PredefinedParameters.ParameterStructuralMaterialType.ID()] = new SMEnumStructuralMaterialType();
				this[config.PredefinedParameters.ParameterStructuralUsage.ID()] = new SMEnumStructuralUsage();
			}
		}
	}
}
