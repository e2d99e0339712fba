/*
 * Plain holder pairing a Name and mlCode string with a Checked flag, filled field by field or
 * through the three-argument constructor.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.HellperClasses
{
    public class agaDataGridCheckBox
    {
        public string Name;
        public string mlCode;
        public bool Checked;

        public agaDataGridCheckBox()
        {

        }

        /// <summary>
        /// Parameters share the field names, so this. is needed to reach the fields instead of
        /// reassigning the arguments.
        /// </summary>
        public agaDataGridCheckBox(string Name,string mlCode , bool Checked) 
        {
            this.Name = Name;
            this.mlCode = mlCode;
            this.Checked = Checked;
        }
    }
}
