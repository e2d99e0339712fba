/*
 * Holds one command id and its shortcut text, each stored as an XML attribute of the same name.
 */
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.KeyboardShortcuts
{
    public class ShortcutItem
    {
        [XmlAttribute("CommandId")]
        public string CommandId;

        [XmlAttribute("Shortcuts")]
        public string Shortcuts;
    }
}
