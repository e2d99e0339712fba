/*
 * Holds one part of a mark, either literal text or a parameter reference. Type tells which field
 * is filled; the typed constructors set both, and the empty one leaves Type as NotDefined.
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
	[Serializable]
	public class SMConfigMarkPart
	{
		public enum PartType
		{
			NotDefined,
			Text,
			Parameter
		}

		public SMConfigMarkPart.PartType Type;

		public SMParameter Parameter;

		public string Text;

		public SMConfigMarkPart()
		{
		}

		public SMConfigMarkPart(string text)
		{
			this.Type = SMConfigMarkPart.PartType.Text;
			this.Text = text;
		}

		public SMConfigMarkPart(SMParameter parameter)
		{
			this.Type = SMConfigMarkPart.PartType.Parameter;
			this.Parameter = parameter;
		}
	}
}
