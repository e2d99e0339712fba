/*
 * Converts formatting settings into integer alignment codes (Center 128, Left 64, Right 256), one
 * per visible entry with a recognised value, separately for header alignment and text alignment.
 */
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.DrawDataTable
{
	internal class PopulateAlignmentSettings
	{

		public static List<int> PopulateAlignmentSettingsForHeaders(List<DataFormattingSettings> formatingContent)
		{
			List<int> list = new List<int>();
			int count = formatingContent.Count;
			for (int i = 0; i < count; i++)
			{
				// Hidden entries add nothing, so the result can be shorter than the input.
				if (!formatingContent[i].hidden)
				{
					string alignment;
					alignment = formatingContent[i].alignment;
					// Matching is exact and case-sensitive; any other value, including null, adds
					// no code and shifts later positions.
					if (alignment== "Center")
					{
						list.Add(128);
					}
					if (alignment == "Left")
					{
						list.Add(64);
					}
					if (alignment == "Right")
					{
						list.Add(256);
					}
				}
			}
			return list;
		}

		public static List<int> PopulateAlignmentSettingsForText(List<DataFormattingSettings> formatingContent)
		{
			List<int> list = new List<int>();
			int count = formatingContent.Count;
			for (int i = 0; i < count; i++)
			{
				if (!formatingContent[i].hidden)
				{
					string alignmentText;
					// Reads alignmentText instead of alignment; otherwise the same as the header
					// method.
					alignmentText = formatingContent[i].alignmentText;
					if (alignmentText== "Center")
					{
						list.Add(128);
					}
					if (alignmentText== "Left")
					{
						list.Add(64);
					}
					if (alignmentText== "Right")
					{
						list.Add(256);
					}
				}
			}
			return list;
		}
	}
}
