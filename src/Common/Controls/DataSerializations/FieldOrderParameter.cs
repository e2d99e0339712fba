namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations
{
    /// <summary>
    /// The position a field takes inside one group of the report configuration.
    /// </summary>
    public class FieldOrderParameter
    {
        public string Field;
        public string Group;
        public int Index;

        public FieldOrderParameter()
        {
        }

        public FieldOrderParameter(string field, string group, int index)
        {
            Field = field;
            Group = group;
            Index = index;
        }
    }
}
