/*
 * Shows every extensible-storage schema currently loaded in a grid dialog and lets the user erase
 * selected ones. ManageSchemas builds a DataTable with one row per schema, subscribes to the
 * dialog's after-shown event and opens it modally. That handler appends a Delete Schemas item to
 * the grid's context menu. Its click handler walks back from the menu item to the owning form and
 * erases the schema of each selected row by its GUID.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Autodesk.Revit.DB.ExtensibleStorage;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
	public class MySchemaManager
	{
		public void ManageSchemas()
		{
			System.Collections.Generic.IList<Schema> schemasList = Schema.ListSchemas();

			DataTable dtSchema = new DataTable();
			dtSchema.Columns.Add("SchemaName");
			dtSchema.Columns.Add("Documentation");
			dtSchema.Columns.Add("VendorId");
			dtSchema.Columns.Add("WriteAccessLevel");
			// Typed as Guid so the column holds real Guid values; the delete handler turns each
			// one back into a string before erasing.
			dtSchema.Columns.Add("GUID", typeof(Guid));

			foreach (Schema sch in schemasList)
			{
				dtSchema.Rows.Add
					(
						sch.SchemaName,
						sch.Documentation,
						sch.VendorId,
						sch.WriteAccessLevel.ToString(),
						sch.GUID
					);
			}

			FormShowData formShowData = new FormShowData(dtSchema.DefaultView, "Schema Manager");
			formShowData.InitGridContextMenuStrip();
			formShowData.ShowDataAfterShown += CheckParametersValuesAll_ShowDataAfterShown;

			formShowData.ShowDialog();
		}

		private void CheckParametersValuesAll_ShowDataAfterShown(object sender, EventArgs e)
		{
			FormShowData formShowDataType = sender as FormShowData;

			if (formShowDataType != null)
			{
				ToolStripMenuItem toolStripMenuItemProcessAll = new ToolStripMenuItem();
				toolStripMenuItemProcessAll.Name = "miDeleteSchemas";
				toolStripMenuItemProcessAll.Text = "Delete Schemas";
				toolStripMenuItemProcessAll.Click += new EventHandler(miDeleteSchemas_Click);

				formShowDataType.GridContextMenuStrip.Items.Add(toolStripMenuItemProcessAll);
			}
		}

		private void miDeleteSchemas_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;

			if (toolStripMenuItem != null)
			{
				// The item's parent is the context menu, and its SourceControl is the grid that
				// opened it, which leads to the form.
				ContextMenuStrip contextMenuStrip = toolStripMenuItem.GetCurrentParent() as ContextMenuStrip;

				FormShowData formShowData = contextMenuStrip.SourceControl.FindForm() as FormShowData;

				if (formShowData != null)
				{
					foreach (DataGridViewRow dgvr in formShowData.dataGrid.SelectedRows)
					{
						MySchema.EraseSchemaAndAllEntities(dgvr.Cells["GUID"].Value.ToString());
					}
				}
			}
		}
	}
}
