/*
 * Serializable settings for one part of a mark: a parameter, a space count, a prefix and suffix, a
 * letters flag, and a start number. The parameterless constructor keeps StartNr at 1, while the
 * full constructor overwrites it.
 */
using System;
 

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
    [Serializable]
    public class SMMarkPart
    {
        public SMParameter Parameter;
        public int Spaces;
        public String Prefix;
        public String Suffix;
        public bool Letters;
        public int StartNr = 1;
        public SMMarkPart()
        {
        }
        public SMMarkPart(SMParameter parameter, int spaces, int startNr, string prefix, string suffix, bool letters)
        {
            Parameter = parameter;
            Spaces = spaces;
            Prefix = prefix;
            StartNr = startNr;
            Suffix = suffix;
            Letters = letters;
        }
    }

}
