using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.HellperClasses;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.RoomData.Forms
{
    /// <summary>
    /// Shows the walls around rooms (one row per wall segment), with the columns the room data
    /// configuration makes visible, sorted by the checked grouping fields.
    /// </summary>
    public partial class FormShowRoomsData : Form
    {
        private readonly DataTable _roomCurves;
        private readonly DataTable _selection;
        private readonly ExternalCommandData _commandData;
        private readonly string _viewName;

        /// <summary>
        /// A view name ending in "Compact" uses the compact configuration (_RoomDataCompact.xml),
        /// any other the full one (_RoomData.xml).
        /// </summary>
        public FormShowRoomsData(DataTable roomCurves, DataTable selection, ExternalCommandData commandData, string viewName)
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
            _roomCurves = roomCurves;
            _selection = selection;
            _commandData = commandData;
            _viewName = viewName;
        }

        private void FormShowRoomsData_Load(object sender, System.EventArgs e)
        {
            RoomsData configuration = _viewName != null && _viewName.EndsWith("Compact")
                ? RoomsData.GetRoomDataConfigurationCompact()
                : RoomsDataUtil.GetRoomDataConfiguration();
            DataView view = new DataView(_roomCurves);
            if (configuration.GroupingFields != null)
            {
                string sort = configuration.GetGroupingFieldsSortString();
                if (!string.IsNullOrEmpty(sort) && _roomCurves.Columns.Contains(sort.Split(',')[0]))
                    view.Sort = sort;
            }
            dataGrid.DataSource = view;
            if (dataGrid.Columns.Contains("RoomObject"))
                dataGrid.Columns["RoomObject"].Visible = false;
            configuration.SetDatagrid(ref dataGrid);
        }

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
