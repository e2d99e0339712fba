/*
 * Names a field group; mlCode resolves its translated caption.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations
{
    public class Group
    {
        public string Name;
        public string mlCode;
    }
}
