using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses
{
    /// <summary>
    /// The identity of a Sort Mark parameter; equal when the values are, so it can key a dictionary.
    /// </summary>
    [Serializable]
    public class SMParameterId
    {
        public string Value;

        public SMParameterId()
        {
        }

        public SMParameterId(string value)
        {
            Value = value;
        }

        public override bool Equals(object obj)
        {
            SMParameterId other = obj as SMParameterId;
            return other != null && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
