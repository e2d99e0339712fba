/*
 * Pairs a string key with an untyped value in two public fields, which can be set through the
 * two-argument constructor or assigned directly after the parameterless one.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Ac.Mui;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public  class KeyValueObject
    {
        public string Key;

        public object Value;

        public KeyValueObject() { }

        public KeyValueObject(string Key, object Value)
        {
            this.Key = Key;
            this.Value = Value;
        }
    }
}
