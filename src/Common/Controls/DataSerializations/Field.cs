/*
 * Describes one selectable property. mlCode resolves its translated caption, and the first
 * GroupCollection entry links it to a Group by name.
 */
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations
{
    public class Field
    {
        public string Name; // property name
        public string Caption; // property translated value
        public string mlCode; // property localization code
        public string Group;
        public List<string> GroupCollection;
        public List<FieldOrderParameter> fieldOrderIndex = new List<FieldOrderParameter>();
    }
}
