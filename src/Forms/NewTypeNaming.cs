/*
 * Holds three strings, a name, a separator and a suffix, as read-write properties over private
 * fields; the parameterless constructor leaves all three null, and the other sets them in one
 * call.
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    public class NewTypeNaming
    {
        public NewTypeNaming()
        {
        }

        public NewTypeNaming(string name, string separator, string suffix)
        {
            _name = name;
            _separator = separator;
            _suffix = suffix;
        }

        private String _name;
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private String _separator;
        public String Separator
        {
            get { return _separator; }
            set { _separator = value; }
        }

        private String _suffix;
        public String Suffix
        {
            get { return _suffix; }
            set { _suffix = value; }
        }
    }
}
