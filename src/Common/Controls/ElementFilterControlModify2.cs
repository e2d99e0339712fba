/*
 * Hosts the body of a dialog in which the user picks which element fields are shown and in what
 * order. The upper checkbox list holds fields and the lower one holds field groups. Init takes an
 * ElementFilter, which holds the known fields and groups, and an ElementFilterSelected, which
 * holds the current choice. It forces the "Common" group and a default "Level" field, then fills
 * both lists from saved field indexes, from older serialized data, or from the group rules in
 * FillFieldsListView. Checking or unchecking a group rebuilds the selection from the checked items
 * and inserts or removes that group's fields at rule-based positions. The check handlers keep at
 * least "Level" checked, the move buttons reorder the field list, and OK serializes both lists
 * through the filter before closing the parent form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
	/// <summary>
	/// List items carry the field or group Name in Tag and the display text in Text. Some lookups
	/// here match by Tag and others by Text, so the two are not interchangeable when a caption
	/// differs from the name.
	/// </summary>
	public class ElementFilterControlModify2 : System.Windows.Forms.UserControl
    {
        #region Fields

        /// <summary>
        /// Source of all fields and groups. Init sets it before FromXml and the fill methods read
        /// it, so those methods must not run before Init.
        /// </summary>
        private DataSerializations.ElementFilter _filter;
		/// <summary>
		/// The selection being edited. RefreshFieldData replaces its Fields and Groups with new
		/// lists built from the checked items, and btOK_Click puts back the lists captured in Init.
		/// </summary>
		private DataSerializations.ElementFilterSelected _filterSelected;
		/// <summary>
		/// Gates both check handlers. Init sets it to false so that filling the lists does not
		/// trigger the group refresh or the last-checked-field rules; the handlers do nothing until
		/// something sets it to true.
		/// </summary>
		public bool _isLoaded = false;
		/// <summary>
		/// Set to true on Load and to false by listViewGroups_Click; no other shown code reads it.
		/// </summary>
		private bool _sys = true;

		/// <summary>
		/// References to the selection's Fields and Groups lists, taken in Init right after
		/// EnforceCommonGroup. RefreshFieldData assigns new lists rather than editing these.
		/// </summary>
		List<string> originalSelectedFields;
		List<string> originalSelectedGroups;

		#endregion

		#region WindowsFormsDesigner

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.listViewFields = new System.Windows.Forms.ListView();
			this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.listViewGroups = new System.Windows.Forms.ListView();
			this.bottomnPanel = new System.Windows.Forms.Panel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.bottomnPanel.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel3);
			this.splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
			this.splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.splitContainer1.Size = new System.Drawing.Size(162, 394);
			this.splitContainer1.SplitterDistance = 200;
			this.splitContainer1.TabIndex = 6;
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.AutoSize = true;
			this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel3.ColumnCount = 1;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.Controls.Add(this.listViewFields, 0, 0);
			this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 1;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.Size = new System.Drawing.Size(162, 200);
			this.tableLayoutPanel3.TabIndex = 6;
			// 
			// listViewFields
			// 
			this.listViewFields.CheckBoxes = true;
			this.listViewFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.listViewFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewFields.FullRowSelect = true;
			this.listViewFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewFields.HideSelection = false;
			this.listViewFields.Location = new System.Drawing.Point(3, 3);
			this.listViewFields.Name = "listViewFields";
			this.listViewFields.Size = new System.Drawing.Size(156, 194);
			this.listViewFields.TabIndex = 4;
			this.listViewFields.UseCompatibleStateImageBehavior = false;
			this.listViewFields.View = System.Windows.Forms.View.Details;
			this.listViewFields.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewFields_ItemCheck);
			this.listViewFields.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewFields_ItemSelectionChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 150;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.listViewGroups, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.bottomnPanel, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 190);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// listViewGroups
			// 
			this.listViewGroups.CheckBoxes = true;
			this.listViewGroups.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewGroups.FullRowSelect = true;
			this.listViewGroups.HideSelection = false;
			this.listViewGroups.Location = new System.Drawing.Point(3, 3);
			this.listViewGroups.Name = "listViewGroups";
			this.listViewGroups.Size = new System.Drawing.Size(156, 126);
			this.listViewGroups.TabIndex = 4;
			this.listViewGroups.UseCompatibleStateImageBehavior = false;
			this.listViewGroups.View = System.Windows.Forms.View.List;
			this.listViewGroups.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewGroups_ItemChecked);
			this.listViewGroups.SelectedIndexChanged += new System.EventHandler(this.listViewGroups_SelectedIndexChanged);
			this.listViewGroups.Click += new System.EventHandler(this.listViewGroups_SelectedIndexChanged);
			// 
			// bottomnPanel
			// 
			this.bottomnPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.bottomnPanel.AutoSize = true;
			this.bottomnPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.bottomnPanel.Controls.Add(this.tableLayoutPanel2);
			this.bottomnPanel.Location = new System.Drawing.Point(0, 132);
			this.bottomnPanel.Margin = new System.Windows.Forms.Padding(0);
			this.bottomnPanel.Name = "bottomnPanel";
			this.bottomnPanel.Size = new System.Drawing.Size(162, 58);
			this.bottomnPanel.TabIndex = 5;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.buttonMoveUp, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.buttonMoveDown, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.buttonOK, 0, 1);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(162, 58);
			this.tableLayoutPanel2.TabIndex = 2;
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.AutoSize = true;
			this.buttonMoveUp.Location = new System.Drawing.Point(3, 3);
			this.buttonMoveUp.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Size = new System.Drawing.Size(75, 23);
			this.buttonMoveUp.TabIndex = 0;
			this.buttonMoveUp.Text = "btMoveUp";
			this.buttonMoveUp.UseVisualStyleBackColor = true;
			this.buttonMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.Location = new System.Drawing.Point(84, 32);
			this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.AutoSize = true;
			this.buttonMoveDown.Location = new System.Drawing.Point(84, 3);
			this.buttonMoveDown.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.Size = new System.Drawing.Size(75, 23);
			this.buttonMoveDown.TabIndex = 0;
			this.buttonMoveDown.Text = "btMoveDo";
			this.buttonMoveDown.UseVisualStyleBackColor = true;
			this.buttonMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.AutoSize = true;
			this.buttonOK.Location = new System.Drawing.Point(3, 32);
			this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "btOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// ElementFilterControlModify2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.splitContainer1);
			this.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.Name = "ElementFilterControlModify2";
			this.Size = new System.Drawing.Size(165, 394);
			this.Load += new System.EventHandler(this.ElementFilterControl_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.bottomnPanel.ResumeLayout(false);
			this.bottomnPanel.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);

        }


        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		internal System.Windows.Forms.ListView listViewGroups;
		internal System.Windows.Forms.Panel bottomnPanel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonMoveDown;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		internal System.Windows.Forms.ListView listViewFields;
		private System.Windows.Forms.ColumnHeader columnHeader1;

		#endregion

		public ElementFilterControlModify2()
		{
			InitializeComponent();

			// Localized text is applied only when DesignMode is false, so the designer shows the
			// raw control texts.
			if (!DesignMode)
			{
				Ac.Mui.Localization.SetControlsText(this);
			}
		}

		// get output after form is closed
		public ElementFilterSelected GetElementFilterSelected
		{
			// Returns the same object that was passed to Init, not a copy. After OK, its Fields
			// and Groups have been reassigned to the lists captured in Init.
			get { return _filterSelected; }
		}


		/// <summary>
		/// Removes every item whose Tag equals the name of a filter field that lists group in its
		/// GroupCollection; groupName is not consulted. A field that belongs to several groups is
		/// removed even when another of its groups is still checked.
		/// </summary>
		public void RemoveFormListView(ElementFilter filter, string group,string groupName)
		{
			foreach (var gr in filter.Fields)
			{
				if (gr.GroupCollection.Any(x => x == group))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == gr.Name)
						{
							listViewFields.Items.Remove(item);
						}
					}
				}
			}

		}
		/// <summary>
		/// Acts only when group equals the localized caption for groupName, and it matches fields
		/// whose GroupCollection holds that localized caption. Items are matched by displayed Text
		/// against the field Name, unlike RemoveFormListView, which matches by Tag.
		/// </summary>
		public void RemoveFormListViewByViewIfChecked(ElementFilter filter, string @group, string groupName)
		{
			if(@group == Ac.Mui.Localization.GetString(groupName))
			{
				foreach (var gr in filter.Fields)
				{
					if (gr.GroupCollection.Any(x => x == Ac.Mui.Localization.GetString(groupName)))
					{
						foreach (ListViewItem item in listViewFields.Items)
						{
							if (item.Text == gr.Name)
							{
								listViewFields.Items.Remove(item);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds the fields of a newly checked group at a position that depends on the other checked
		/// groups. It finds an anchor item by Tag and inserts after it, or inserts from the top
		/// when none of the tested groups is checked. If the anchor item is absent, nothing is
		/// inserted for that branch. Groups without a rule are appended through AddNewField. The
		/// final SelectSelected rechecks items whose Tag is in filterSelected.Fields, because every
		/// inserted item starts unchecked.
		/// </summary>
		private void InsertIntoListView(string group, ElementFilter filter, ElementFilterSelected filterSelected)
		{
			// With no group checked, the whole field list is shown, which matches the same case in
			// FillFieldsListView.
			if(filterSelected.Groups.Count == 0)
			{
				foreach (var newField in filter.Fields)
				{
					AddNewField(newField, false);
				}
				SelectSelected(filterSelected);
				return;
			}
			if (group == "Common")
			{
				// InsertInListViewAfterIndex excludes Document and Level, so they are placed here
				// explicitly as the first two items.
				List<Field> documentList = filter.Fields.Where(x => x.Name == "Document").ToList();
				List<Field> levelList = filter.Fields.Where(x => x.Name == "Level").ToList();
				if (filterSelected.Groups.Any(x => x == "Architectural"))
				{
					 foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "Room Number")
						{
							// Common fields go after the "Room Number" item. Document is then
							// inserted at 0 and Level at 1, which shifts every other item down by
							// up to two.
							InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
							break;
						}
					}
					if (documentList != null && documentList.Count != 0)
					{
						Field document = documentList[0];
						// Display text falls back from Caption, to the localized mlCode string, to
						// Name, the same rule as AddNewField. The item starts unchecked and
						// SelectSelected may check it afterwards.
						ListViewItem Lv = new ListViewItem();
						string text = document.Name;
						if (!string.IsNullOrEmpty(document.Caption))
						{
							text = document.Caption;
						}
						else if (!string.IsNullOrEmpty(document.mlCode))
						{
							text = Ac.Mui.Localization.GetString(document.mlCode, document.Name);
						}

						Lv.Text = text;
						Lv.Tag = document.Name;
						Lv.Checked = false;

						// Inserted without a duplicate check, unlike items added through
						// AddNewField.
						listViewFields.Items.Insert(0, Lv);
					}

					if (levelList != null && levelList.Count != 0)
					{
						Field level = levelList[0];
						ListViewItem Lv = new ListViewItem();
						string text = level.Name;
						if (!string.IsNullOrEmpty(level.Caption))
						{
							text = level.Caption;
						}
						else if (!string.IsNullOrEmpty(level.mlCode))
						{
							text = Ac.Mui.Localization.GetString(level.mlCode, level.Name);
						}

						Lv.Text = text;
						Lv.Tag = level.Name;
						Lv.Checked = false;

						// Index 1 puts Level directly after Document. If there is no Document
						// field, Level goes second, after whatever item is first.
						listViewFields.Items.Insert(1, Lv);
					}
				}
				else if (filterSelected.Groups.Any(x => x == "Mechanical"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "Space Number")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
							break;
						}
					}
					if (documentList != null && documentList.Count != 0)
					{
						Field document = documentList[0];
						ListViewItem Lv = new ListViewItem();
						string text = document.Name;
						if (!string.IsNullOrEmpty(document.Caption))
						{
							text = document.Caption;
						}
						else if (!string.IsNullOrEmpty(document.mlCode))
						{
							text = Ac.Mui.Localization.GetString(document.mlCode, document.Name);
						}

						Lv.Text = text;
						Lv.Tag = document.Name;
						Lv.Checked = false;

						listViewFields.Items.Insert(0, Lv);
					}

					if (levelList != null && levelList.Count != 0)
					{
						Field level = levelList[0];
						ListViewItem Lv = new ListViewItem();
						string text = level.Name;
						if (!string.IsNullOrEmpty(level.Caption))
						{
							text = level.Caption;
						}
						else if (!string.IsNullOrEmpty(level.mlCode))
						{
							text = Ac.Mui.Localization.GetString(level.mlCode, level.Name);
						}

						Lv.Text = text;
						Lv.Tag = level.Name;
						Lv.Checked = false;

						listViewFields.Items.Insert(1, Lv);
					}
				}
				else if (filterSelected.Groups.Any(x => x == "Host"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "Host ID")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
							break;
						}
					}
					if (documentList != null && documentList.Count != 0)
					{
						Field document = documentList[0];
						ListViewItem Lv = new ListViewItem();
						string text = document.Name;
						if (!string.IsNullOrEmpty(document.Caption))
						{
							text = document.Caption;
						}
						else if (!string.IsNullOrEmpty(document.mlCode))
						{
							text = Ac.Mui.Localization.GetString(document.mlCode, document.Name);
						}

						Lv.Text = text;
						Lv.Tag = document.Name;
						Lv.Checked = false;

						listViewFields.Items.Insert(0, Lv);
					}

					if (levelList != null && levelList.Count != 0)
					{
						Field level = levelList[0];
						ListViewItem Lv = new ListViewItem();
						string text = level.Name;
						if (!string.IsNullOrEmpty(level.Caption))
						{
							text = level.Caption;
						}
						else if (!string.IsNullOrEmpty(level.mlCode))
						{
							text = Ac.Mui.Localization.GetString(level.mlCode, level.Name);
						}

						Lv.Text = text;
						Lv.Tag = level.Name;
						Lv.Checked = false;

						listViewFields.Items.Insert(1, Lv);
					}
				}
				else
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Common"))
						{
							// An index of -1 makes InsertInListViewAfterIndex start at position 0,
							// so Common fields go to the top. The loop only checks that at least
							// one Common field exists before inserting them all once.
							InsertInListViewAfterIndex(listViewFields, -1, "Common", filter);
							break;
						}
					}
					if (documentList != null && documentList.Count != 0)
					{
						Field document = documentList[0];
						ListViewItem Lv = new ListViewItem();
						string text = document.Name;
						if (!string.IsNullOrEmpty(document.Caption))
						{
							text = document.Caption;
						}
						else if (!string.IsNullOrEmpty(document.mlCode))
						{
							text = Ac.Mui.Localization.GetString(document.mlCode, document.Name);
						}

						Lv.Text = text;
						Lv.Tag = document.Name;
						Lv.Checked = false;

						listViewFields.Items.Insert(0, Lv);
					}

					if (levelList != null && levelList.Count != 0)
					{
						Field level = levelList[0];
						ListViewItem Lv = new ListViewItem();
						string text = level.Name;
						if (!string.IsNullOrEmpty(level.Caption))
						{
							text = level.Caption;
						}
						else if (!string.IsNullOrEmpty(level.mlCode))
						{
							text = Ac.Mui.Localization.GetString(level.mlCode, level.Name);
						}

						Lv.Text = text;
						Lv.Tag = level.Name;
						Lv.Checked = false;
						listViewFields.Items.Insert(1, Lv);
					}
				}
				
			}
			else if (group == "Mechanical")
			{
				// Mechanical fields follow Level when Common is checked, otherwise follow
				// Department when Architectural is checked, otherwise go to the top.
				if (filterSelected.Groups.Any(x => x == "Common"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "Level")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
							break;
						}
					}
				}
				else if (filterSelected.Groups.Any(x => x == "Architectural"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "Department")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
							break;
						}
					}
				}
				else
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Mechanical"))
						{
							InsertInListViewAfterIndex(listViewFields, -1, "Mechanical", filter);
							break;
						}
					}
				}
			}
			else if (group == "Architectural")
			{
				// Architectural fields follow Space Number when Mechanical is checked, else Level
				// when Common is checked, else go to the top. Mechanical is tested first, so with
				// both groups checked the Space Number anchor wins.
				if (filterSelected.Groups.Any(x => x == "Mechanical"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "Space Number")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
							break;
						}
					}
				}
				else if (filterSelected.Groups.Any(x => x == "Common"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						// A failure reading one item's Tag is swallowed and the scan continues
						// with the next item.
						try
						{
							if (item.Tag.ToString() == "Level")
							{
								InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);

								break;
							}
						}
						catch
						{
						}
					}
				}
				else
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Architectural"))
						{
							InsertInListViewAfterIndex(listViewFields, -1, "Architectural", filter);
							break;
						}
					}
				}
			}

			else if (group == "Host")
			{
				// Host fields follow Level, System Type or Department, depending on which of
				// Common, Mechanical and Architectural is found checked first, in that order.
				if (filterSelected.Groups.Any(x => x == "Common"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "Level")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
							break;
						}
					}
				}
				else if (filterSelected.Groups.Any(x => x == "Mechanical"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "System Type")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
							break;
						}
					}
				}
				else if (filterSelected.Groups.Any(x => x == "Architectural"))
				{
					foreach (ListViewItem item in listViewFields.Items)
					{
						if (item.Tag.ToString() == "Department")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
							break;
						}
					}
				}
				else
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Host"))
						{
							InsertInListViewAfterIndex(listViewFields, -1, "Host", filter);
							break;
						}
					}
				}
			}
			else
			{
				foreach (var newField in filter.Fields)
				{
					if (newField.GroupCollection.Any(x => x == group))
					{
						// Any other group, such as Costs, is appended at the end, leaving out the
						// field named "res_Quantity".
						if (newField.Name != "res_Quantity")
						{
							AddNewField(newField, false);
						}
					}
				}
			}


			SelectSelected(filterSelected);

		}

		/// <summary>
		/// Only ever sets Checked to true. Items not listed in filterSelected.Fields keep whatever
		/// state they already had.
		/// </summary>
		private void SelectSelected(ElementFilterSelected filterSelected)
		{
			foreach (ListViewItem it in listViewFields.Items)
			{
				if (filterSelected.Fields.Any(x => x == it.Tag.ToString()))
				{
					it.Checked = true;
				}
			}
		}
		/// <summary>
		/// Inserts the group's fields, except Level and Document, as a consecutive run right after
		/// index, keeping filter.Fields order. Example: index 4 with three matching fields puts
		/// them at 5, 6 and 7. The listViewFields parameter shadows the control's field of the same
		/// name.
		/// </summary>
		private void InsertInListViewAfterIndex(ListView listViewFields, int index, string groupName, ElementFilter filter)
		{
			foreach (var field in filter.Fields)
			{
				if (field.GroupCollection.Any(x => x == groupName) && field.Name != "Level" && field.Name != "Document")
				{
					ListViewItem Lv = new ListViewItem();
					string text = field.Name;
					if (!string.IsNullOrEmpty(field.Caption))
					{
						text = field.Caption;
					}
					else if (!string.IsNullOrEmpty(field.mlCode))
					{
						text = Ac.Mui.Localization.GetString(field.mlCode, field.Name);
					}

					Lv.Text = text;
					Lv.Tag = field.Name;
					Lv.Checked = false;

					// The pre-increment moves the position forward before each insert, so each
					// field lands after the one just inserted.
					listViewFields.Items.Insert(++index, Lv);
				}
			}
		}


		/// <summary>
		/// Called after RefreshFieldData has copied the check state into filterSelected, so Groups
		/// already reflects the group just toggled. Unchecking a group removes its fields, and
		/// checking one inserts them.
		/// </summary>
		public void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected, ListViewItem selectedGroupItem)
		{

			string group = selectedGroupItem.Tag.ToString();
			bool itemCheck = selectedGroupItem.Checked;
			if (filterSelected.Groups.Count == 0)
			{
				listViewFields.Items.Clear();
				foreach (var newField in filter.Fields)
				{
					AddNewField(newField, false);
				}
				SelectSelected(filterSelected);
				return;
			}
				
			// Each known group name is paired with its caption key. A group name not listed here
			// removes nothing.
			if(itemCheck == false)
			{
				if (group == "Common")
				{
					RemoveFormListView(filter, group, "globalCaptionCommon");
				}
				if (group == "Mechanical")
				{
					RemoveFormListView(filter, group, "globalCaptionMechanical");

				}
				if (group == "Architectural")
				{
					RemoveFormListView(filter, group, "globalCaptionArchitectural");

				}
				if (group == "Host")
				{
					RemoveFormListView(filter, group, "globalCaptionHost");

				}
				if (group == "Costs")
				{
					RemoveFormListView(filter, group, "globalCaptionCosts");

				}
				if (group == "Selected Parameters")
				{
					RemoveFormListView(filter, group, "globalCaptionSelectedParemeters");

				}
				if (group == "Child")
				{
					RemoveFormListView(filter, group, "globalCaptionChild");

				}
				if (group == "Assembly")
				{
					RemoveFormListView(filter, group, "globalCaptionAssembly");

				}
			}
			else
			{
				// When the toggled group is the only one checked, the list is rebuilt from empty,
				// so no fields from previously checked groups remain before the insert.
				if(filterSelected.Groups.Count == 1)
				{
					listViewFields.Items.Clear();
				}
				if(filterSelected.Groups.Count == 0 )
				{
					listViewFields.Items.Clear();
				}

				InsertIntoListView(group, filter, filterSelected);
			}
		}

		/// <summary>
		/// Builds the initial field list in a fixed group order. With Common checked, the order is
		/// Document, Level, Mechanical, Architectural, Common (with Host fields placed right after
		/// the "Id" field), Costs, Selected Parameters and Assembly. Without Common, it is
		/// Mechanical, Architectural, Host, Costs, Selected Parameters and Assembly. AddFieldEPP2
		/// skips fields already present, so a field in two groups appears once, at its first
		/// group's position.
		/// </summary>
		public void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			if(filterSelected.Groups.Any(x => x == "Common"))
			{
				// Document and Level are added before any group so they head the list. Their later
				// pass through the Common loop is skipped as a duplicate.
				Field document = filter.GetField("Document");
				Field level = filter.GetField("Level");
				AddFieldEPP2(document);
				AddFieldEPP2(level);

				if (filterSelected.Groups.Any(x => x == "Mechanical"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Mechanical"))
						{
							AddFieldEPP2(newField);
						}
					}
				}

				if (filterSelected.Groups.Any(x => x == "Architectural"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Architectural"))
						{
							AddFieldEPP2(newField);
						}
					}
				}

				if (filterSelected.Groups.Any(x => x == "Common"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Common"))
						{
							if (newField.Name != "Level" || newField.Name != "Document")
							{
								AddFieldEPP2(newField);
								// Host fields are spliced in as soon as the Id field has been
								// added, so they follow Id rather than trailing the remaining
								// Common fields.
								if (newField.Name == "Id")
								{
									if (filterSelected.Groups.Any(x => x == "Host"))
									{
										if (filterSelected.Groups.Any(x => x == "Host"))
										{
											foreach (var newField1 in filter.Fields)
											{
												if (newField1.GroupCollection.Any(x => x == "Host"))
												{
													AddFieldEPP2(newField1);
												}
											}
										}
									}
								}
							}

						}
					}
				}

				if (filterSelected.Groups.Any(x => x == "Costs"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Costs"))
						{
							AddFieldEPP2(newField);
						}
					}
				}

				if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
				{
					foreach (var newField in filter.Fields)
					{
						// Quantity and res_Quantity are kept out of the Selected Parameters fields
						// in both branches.
						if (newField.GroupCollection.Any(x => x == "Selected Parameters") && newField.Name != "Quantity" && newField.Name != "res_Quantity")
						{
							AddFieldEPP2(newField);
						}
					}
				}
				if (filterSelected.Groups.Any(x => x == "Assembly"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Assembly"))
						{
							AddFieldEPP2(newField);
						}
					}
				}

			}
			else
			{
				if (filterSelected.Groups.Any(x => x == "Mechanical"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Mechanical"))
						{
							AddFieldEPP2(newField);
						}
					}
				}

				if (filterSelected.Groups.Any(x => x == "Architectural"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Architectural"))
						{
							AddFieldEPP2(newField);
						}
					}
				}
				if (filterSelected.Groups.Any(x => x == "Host"))
				{
					if (filterSelected.Groups.Any(x => x == "Host"))
					{
						foreach (var newField in filter.Fields)
						{
							if (newField.GroupCollection.Any(x => x == "Host"))
							{
								AddFieldEPP2(newField);
							}
						}
					}
				}

				if (filterSelected.Groups.Any(x => x == "Costs"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Costs"))
						{
							AddFieldEPP2(newField);
						}
					}
				}

				if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Selected Parameters") && (newField.Name != "Quantity") && newField.Name != "res_Quantity")
						{
							AddFieldEPP2(newField);
						}
					}
				}

				if (filterSelected.Groups.Any(x => x == "Assembly"))
				{
					foreach (var newField in filter.Fields)
					{
						if (newField.GroupCollection.Any(x => x == "Assembly"))
						{
							AddFieldEPP2(newField);
						}
					}
				}
			}
		}

		/// <summary>
		/// List form of AddFieldEPP2 that uses only the first element; an empty non-null list makes
		/// document[0] throw.
		/// </summary>
		private void AddFieldEPP(List<Field> document)
		{
			if (document != null)
			{
				Field field = document[0];
				if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
				{
					AddNewField(field, true);
				}
				if (!ContainsField(field.Name))
					AddNewField(field, false);
			}
		}
		/// <summary>
		/// Adds the field checked if its name is in the current selection, otherwise unchecked. The
		/// second ContainsField test prevents a second copy after the first branch has added it. A
		/// field already in the list keeps its position and check state.
		/// </summary>
		private void AddFieldEPP2(Field field)
		{
			if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
			{
				AddNewField(field, true);
			}
			if (!ContainsField(field.Name))
				AddNewField(field, false);
		}

		/// <summary>
		/// Guarantees that Common is selected. If Groups already contains it, only AddLevelField
		/// runs; otherwise, or when Groups is null, Groups is replaced by a list holding only
		/// Common, which drops every other group. Example: {"Mechanical","Costs"} becomes
		/// {"Common"}, while {"Costs","Common"} is kept as is.
		/// </summary>
		private void EnforceCommonGroup(ElementFilterSelected selectedFilter)
		{
			if (selectedFilter.Groups != null)
			{
				bool commonGroupFound = false;
				// Duplicate Common entries just repeat AddLevelField, which adds nothing once the
				// list is non-empty.
				foreach (string group in selectedFilter.Groups)
				{
					if (!string.IsNullOrWhiteSpace(group) && group == "Common")
					{
						AddLevelField(selectedFilter);

						commonGroupFound = true;
					}
				}
				if (commonGroupFound) return;

				selectedFilter.Groups = new List<string>() { "Common" };
				AddLevelField(selectedFilter);
			}
			else
			{
				selectedFilter.Groups = new List<string>() { "Common" };
				AddLevelField(selectedFilter);
			}
		}

		/// <summary>
		/// Gives an empty or null field list the single entry "Level". A non-empty list is left
		/// unchanged, so Level is never added here to a selection that already has fields.
		/// </summary>
		private static void AddLevelField(ElementFilterSelected selectedFilter)
		{
			if (selectedFilter.Fields != null)
			{
				if (selectedFilter.Fields.Count == 0) selectedFilter.Fields.Add("Level");
			}
			else selectedFilter.Fields = new List<string>() { "Level" };
		}

		/// <summary>
		/// Must run before the control is used. It stores the filter and the selection, snapshots
		/// the selection's lists for btOK_Click, and fills both lists. If FromXml cannot build
		/// them, the group rules and AddGroups are used; if it can, the Selected Parameters fields
		/// are refreshed. SetMoveButtons runs last, so the buttons start disabled while nothing is
		/// selected.
		/// </summary>
		public void Init(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			EnforceCommonGroup(filterSelected);

			// Cleared before filling so that the check handlers ignore the check changes made
			// while loading.
			_isLoaded = false;

            _filterSelected = filterSelected;
			_filter = filter;

			originalSelectedFields = filterSelected.Fields;
			originalSelectedGroups = filterSelected.Groups;


			// Both lists are cleared so that a repeated Init starts from empty.
			listViewFields.Items.Clear();
			listViewGroups.Items.Clear();
			if (!FromXml())
			{
				listViewFields.Items.Clear();
				FillFieldsListView(_filter, _filterSelected);
				AddGroups(filter, filterSelected);
			}
			else
			{
				RefreshSelectedParametersFields(filter, filterSelected);
			}
			SetMoveButtons();
		}

		/// <summary>
		/// Lists the selected groups first, checked and in selection order, then every other group
		/// of _filter unchecked. ContainsGroup keeps the second pass from repeating a selected
		/// group. Any exception for a group, for example from GetGroup or Localization, skips only
		/// that group. The second pass reads _filter, not the filter argument.
		/// </summary>
		private void AddGroups(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			foreach (string group in filterSelected.Groups)
			{
				try
				{
					DataSerializations.Group cGroup = filter.GetGroup(group);
					ListViewItem item = new ListViewItem();
					item.Text = Ac.Mui.Localization.GetString(cGroup.mlCode, cGroup.Name);
					item.Tag = cGroup.Name;
					item.Checked = true;
					listViewGroups.Items.Add(item);
				}
				catch
				{
				}
			}

			//add all 
			if (_filter.Groups != null)
			{
				foreach (Group cGroup in _filter.Groups)
				{
					try
					{
						if (!ContainsGroup(cGroup.Name))
						{
							ListViewItem item = new ListViewItem();
							item.Text = Ac.Mui.Localization.GetString(cGroup.mlCode, cGroup.Name);
							item.Tag = cGroup.Name;
							listViewGroups.Items.Add(item);
						}
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Runs when the lists came from saved data. If the group item whose text is the localized
		/// Selected Parameters caption is checked, that group's field items are removed and
		/// reinserted through InsertIntoListView. For each item, the scan over _filter.Fields stops
		/// at the first field that is either a Selected Parameters field with the item's Tag
		/// (remove) or a field whose Name equals the item's Text (keep).
		/// </summary>
		private void RefreshSelectedParametersFields(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			foreach (ListViewItem item in listViewGroups.Items)
			{
				if (item.Text == Ac.Mui.Localization.GetString("globalCaptionSelectedParemeters") && item.Checked)
				{
					foreach (ListViewItem it in listViewFields.Items)
					{
						bool newItem = false;
						foreach (DataSerializations.Field cField in _filter.Fields)
						{
							if (cField.GroupCollection.Any(x => x == "Selected Parameters") && it.Tag.ToString() == cField.Name)
							{
								newItem = true;
								break;
							}
							if (it.Text == cField.Name)
							{
								newItem = false;
								break;
							}
						}
						if (newItem)
						{
							listViewFields.Items.Remove(it);
						}
                    }
					// Reinsertion passes the group item's Tag, which InsertIntoListView handles in
					// its generic append branch unless it equals one of the group names it tests.
					InsertIntoListView(item.Tag.ToString(), filter, filterSelected);
				}
			}
		}

		/// <summary>
		/// Rebuilds both lists from serialized data. DeserializeAllFields supplies the full ordered
		/// field and group lists; DeserializeSelected is called but its return value is not used,
		/// and the selection is read from _filterSelected. Returns false when the all-fields data
		/// is null, which makes Init fall back to the group rules. Fields keep the saved order, and
		/// a group is checked when its name is in the selection.
		/// </summary>
		private bool FromXmlOld()
		{
			ElementFilterSelected tempAllFields = _filter.DeserializeAllFields();
			_filter.DeserializeSelected();
			ElementFilterSelected tempSelectedFields = _filterSelected;

			if (tempAllFields == null || tempSelectedFields == null)
			{
				return false;
			}

			//fill field listview
			foreach (string field in tempAllFields.Fields)
			{
				// Any failure while resolving or adding a name skips that name through the empty
				// catch.
				Field cField = _filter.GetField(field);
				try
				{
					if (_filterSelected.Fields.Any(x => x == cField.Name) && !ContainsField(cField.Name))
					{
						AddNewField(cField, true);
					}
					if (!ContainsField(cField.Name))
						AddNewField(cField, false);
				}
				catch
				{
				}
			}

			//fill group listview
			if (tempAllFields.Groups != null)
			{
				foreach (string group in tempAllFields.Groups)
				{
					try
					{
						Group cGroup = _filter.GetGroup(group);
						if (!ContainsGroup(cGroup.Name))
						{
							ListViewItem item = new ListViewItem();
							item.Text = Ac.Mui.Localization.GetString(cGroup.mlCode, cGroup.Name);
							item.Tag = cGroup.Name;
							if (tempSelectedFields.Groups.Any(x => x == cGroup.Name))
								item.Checked = true;
							listViewGroups.Items.Add(item);
						}
					}
					catch
					{
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Saved indexes are used only when there is exactly one per selected field. In that case
		/// the list is built by the group rules and each selected field is moved to its saved
		/// index; otherwise the older serialized form is tried. Returns true when the lists were
		/// filled.
		/// </summary>
		private bool FromXml()
		{
			if (_filterSelected.Indexes != null && _filterSelected.Indexes.Count == _filterSelected.Fields.Count)
			{
				listViewFields.Items.Clear();
				FillFieldsListView(_filter, _filterSelected);
				AddGroups(_filter, _filterSelected);
				AddSelectedFieldsWithIndexes(_filterSelected);
				return true;
			}
			return FromXmlOld();
		}

		/// <summary>
		/// Moves each selected field to its saved position, where Indexes[i] belongs to Fields[i].
		/// Moves happen in _filter.Fields order, so a later move can shift a field placed earlier.
		/// The parameter shadows the field of the same name, and a failure for one field is
		/// swallowed.
		/// </summary>
		private void AddSelectedFieldsWithIndexes(ElementFilterSelected _filterSelected)
		{
			foreach (Field field in _filter.Fields)
			{
				try
				{
					if (_filterSelected.Fields.Any(x => x == field.Name))
					{
						if (ContainsField(field.Name))
							SelectField(field.Name, _filterSelected.Indexes[_filterSelected.Fields.IndexOf(field.Name)]);
					}
				}
				catch
				{
				}
			}
		}


		/// <summary>
		/// Moves the item whose Tag is name to newIndex, clamping an index past the end to the last
		/// slot. Example: with 6 items, newIndex 9 becomes 5. If several items share the tag, the
		/// last one moves; a name that is not found changes nothing.
		/// </summary>
		private void SelectField(string name, int newIndex)
		{
			int count = listViewFields.Items.Count;
			if (newIndex >= count)
			{
				newIndex = count - 1;
			}

			int oldIndex = -1;
			foreach (ListViewItem item in listViewFields.Items)
			{
				string tag = item.Tag as string;
				if (tag == name)
				{
					oldIndex = item.Index;
				}
			}

			if (oldIndex != -1 && oldIndex != newIndex)
			{
				var item = listViewFields.Items[oldIndex];
				listViewFields.Items.RemoveAt(oldIndex);
				listViewFields.Items.Insert(newIndex, item);
			}
		}

		/// <summary>
		/// Display text prefers Caption, then the localized mlCode string with Name as fallback,
		/// then Name. Tag holds Name, which the rest of the control uses as the field's identity.
		/// </summary>
		private void AddNewField(DataSerializations.Field field, bool itemChecked)
		{
			ListViewItem item = new ListViewItem();
			string text = field.Name;
			if (!string.IsNullOrEmpty(field.Caption))
			{
				text = field.Caption;
			}
			else if (!string.IsNullOrEmpty(field.mlCode))
			{
				text = Ac.Mui.Localization.GetString(field.mlCode, field.Name);
			}


			item.Text = text;
			item.Tag = field.Name;
			item.Checked = itemChecked;
			// The duplicate test compares the new Name with the displayed Text of existing items,
			// so it blocks the add only when some item shows that name as its text.
			if(ListViewItemsConains(item.Tag as string) == false)
			{
				listViewFields.Items.Add(item);
			}
		}

		/// <summary>
		/// Compares against item Text, not Tag; ContainsField is the Tag-based test.
		/// </summary>
		public bool ListViewItemsConains(string value)
		{
			foreach (ListViewItem item in listViewFields.Items)
			{
				if (item.Text == value) return true;
			}
			return false;
		}

		private void AddNewFieldString(string field, bool itemChecked)
		{
			ListViewItem item = new ListViewItem();
			item.Text = field;
			item.Tag = field;
			item.Checked = itemChecked;
			if (ListViewItemsConains(item.Tag as string))
			{
				listViewFields.Items.Add(item);
			}
		}

		/// <summary>
		/// Tag-based lookup in which a Tag that is not a string never matches a non-null name.
		/// </summary>
		private bool ContainsField(string name)
		{
			foreach (ListViewItem item in listViewFields.Items)
			{
				string tag = item.Tag as string;
				if (tag == name) return true;
			}
			return false;
		}

		/// <summary>
		/// The same Tag-based lookup, run over the group list.
		/// </summary>
		private bool ContainsGroup(string name)
		{
			foreach (ListViewItem item in listViewGroups.Items)
			{
				string tag = item.Tag as string;
				if (tag == name) return true;
			}
			return false;
		}
        #region Event Handlers
        //better use collection changed event but this is simpler
		private void listViewGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// After loading, the Common group cannot be unchecked: it is checked again and the
			// handler returns without a refresh. For any other group the selection and the field
			// list are rebuilt, and if that leaves no field checked, Level is checked so the
			// selection does not end up empty. Exceptions are swallowed, which leaves the lists in
			// whatever state they had reached.
			try
			{
				if (_isLoaded)
				{
					string groupName = e.Item.Tag as string;
					if(!string.IsNullOrWhiteSpace(groupName) && groupName == "Common")
					{
						if(e.Item.Checked == false)
						{
							// Rechecking raises ItemChecked again, and that call returns at once
							// because the item is now checked.
							e.Item.Checked = true;
						}
						return;
					}
					RefreshFieldData(e.Item);
					if (listViewFields.CheckedItems.Count == 0)
					{
						ListViewItem levelItem = null;
						// If several items carry the Level tag, the last one is used.
						foreach (ListViewItem item in listViewFields.Items)
						{
							string itemTag = item.Tag as string;
							if (!string.IsNullOrWhiteSpace(itemTag) && itemTag == "Level")
							{
								levelItem = item;
							}
						}
						if (levelItem != null)
						{
							listViewFields.Items[listViewFields.Items.IndexOf(levelItem)].Checked = true;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Copies the current check state into new Fields and Groups lists on the selection before
		/// the field list changes, so SelectSelected can restore the checks on fields that remain
		/// or are reinserted.
		/// </summary>
		private void RefreshFieldData(ListViewItem selectedGroupItem)
		{
			List<string> tempFields = new List<string>();
			foreach (ListViewItem item in listViewFields.Items)
			{
				if (item.Checked)
					tempFields.Add(item.Tag as string);
			}
			List<string> tempGroups = new List<string>();

			foreach (ListViewItem item in listViewGroups.Items)
			{
				if (item.Checked)
					tempGroups.Add(item.Tag as string);
			}

			_filterSelected.Fields = tempFields;
			_filterSelected.Groups = tempGroups;

			FillFieldsListView(_filter, _filterSelected, selectedGroupItem);

		}

		private void RemoveNotChecked()
		{
			foreach (ListViewItem it in listViewFields.Items)
			{
				if (it.Checked == false)
				{
					listViewFields.Items.Remove(it);
				}
				else
				{
					List<string> listGroups = new List<string>();
					foreach (ListViewItem gr in listViewGroups.Items)
					{
						if (gr.Checked)
						{
							listGroups.Add(gr.Tag as string);
						}
					}
					if (listGroups.Count > 0)
					{
						foreach (string gr in listGroups)
						{
							foreach (var newField in _filter.Fields)
							{
								if (newField.Name == it.Tag.ToString())
								{
									bool doRemove = false;
									if (newField.GroupCollection.Count > 0)
									{
										for (int i = 0; i < newField.GroupCollection.Count; i++)
										{
											if (newField.GroupCollection[i] == gr)
											{
												doRemove = true;
											}
										}
									}
									if (!doRemove)
									{
										listViewFields.Items.Remove(it);
									}
									else
									{
										listViewFields.Items.Remove(it);
									}
								}
							}
						}
					}
				}

			}
		}

		/// <summary>
		/// Moves each selected item that is not already at the top up by one and keeps it selected.
		/// SetMoveButtons then updates the button limits.
		/// </summary>
		private void btMoveUp_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem it in listViewFields.SelectedItems)
			{
				if (it.Index > 0)
				{
					int index = it.Index;
					listViewFields.Items.RemoveAt(index);
					listViewFields.Items.Insert(index - 1, it).Selected = true;
				}
			}
			SetMoveButtons();
		}

		private void btMoveDown_Click(object sender, System.EventArgs e)
		{
			// Walks the selection from the bottom so that a block of items moves as a unit.
			// Example: with items 2 and 3 selected, item 3 moves to 4 first, then item 2 moves to
			// 3. SetMoveButtons disables this button whenever any selected item is already last.
			for (int i = listViewFields.SelectedItems.Count - 1; i >= 0; i--)
			{
				ListViewItem item = listViewFields.SelectedItems[i];
				if (item.Index < listViewFields.Items.Count - 1)
				{
					int index = item.Index;
					listViewFields.Items.RemoveAt(index);
					listViewFields.Items.Insert(index + 1, item).Selected = true;
				}
			}
			SetMoveButtons();
		}

		private void SetMoveButtons()
		{
			buttonMoveUp.Enabled = true;
			buttonMoveDown.Enabled = true;

			if (listViewFields.SelectedItems.Count == 0)
			{
				buttonMoveUp.Enabled = false;
				buttonMoveDown.Enabled = false;
			}
			else
			{
				foreach (ListViewItem item in listViewFields.SelectedItems)
				{
					if (item.Index == 0)
						buttonMoveUp.Enabled = false;

					if (item.Index == listViewFields.Items.Count - 1)
						buttonMoveDown.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Persists the two lists through the filter. The selection is always written, and the full
		/// field list is written too unless valid saved indexes exist, the same test FromXml uses.
		/// The selection's Fields and Groups are then reset to the lists captured in Init. This
		/// needs a parent form, whose DialogResult is set to OK before it closes.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			_filter.SerializeSelected(listViewFields, listViewGroups);
			if(_filterSelected.Indexes == null || _filterSelected.Indexes.Count != _filterSelected.Fields.Count)
			{
				_filter.SerializeAllFields(listViewFields, listViewGroups);
			}

			_filterSelected.Fields = originalSelectedFields;
			_filterSelected.Groups = originalSelectedGroups;

			Form parent_form = this.FindForm();
			parent_form.DialogResult = DialogResult.OK;
			parent_form.Close();
		}
		private void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			SetMoveButtons();
		}

		/// <summary>
		/// ItemCheck fires before the check state changes, so e.CurrentValue is the old state and
		/// e.NewValue can still be overridden. The selection is always cleared. Once loaded, an
		/// item being checked becomes the only selected item, and unchecking the last checked field
		/// is either refused (for Level) or checks Level instead. Example: with a single non-Level
		/// field checked, unchecking it checks Level, so Level is left as the one checked field.
		/// </summary>
		private void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			try
			{
				foreach (ListViewItem item in listViewFields.SelectedItems)
				{
					item.Selected = false;
				}
				if (e.CurrentValue == CheckState.Unchecked && _isLoaded)
				{
					listViewFields.Items[e.Index].Selected = true;
				}
				else if (_isLoaded)
				{
					string tag = listViewFields.Items[e.Index].Tag as string;
					if (!string.IsNullOrWhiteSpace(tag))
					{
						if (tag == "Level")
						{
							// CheckedItems still includes Level at this point, so a count of 1
							// means Level is the last checked field.
							if (e.NewValue == CheckState.Unchecked && listViewFields.CheckedItems.Count == 1)
							{
								e.NewValue = CheckState.Checked;
							}
						}
						else
						{
							if (listViewFields.CheckedItems.Count == 1 && e.NewValue == CheckState.Unchecked)
							{
								ListViewItem levelItem = null;
								foreach (ListViewItem item in listViewFields.Items)
								{
									string itemTag = item.Tag as string;
									if (!string.IsNullOrWhiteSpace(itemTag) && itemTag == "Level")
									{
										levelItem = item;
									}
								}
								if (levelItem != null)
								{
									listViewFields.Items[listViewFields.Items.IndexOf(levelItem)].Checked = true;
								}
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		private void ElementFilterControl_Load(object sender, System.EventArgs e)
		{
			_sys = true;
		}

		private void listViewGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void listViewGroups_Click(object sender, System.EventArgs e)
		{
			_sys = false;
		}

		/// <summary>
		/// Closes the parent form without serializing anything.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			this.FindForm().Close();
		}

		private void bottomnPanel_Paint(object sender, PaintEventArgs e)
		{

		}

		/// <summary>
		/// Widens the split container to the button grid's width once the grid is wider than 168
		/// pixels. Narrower widths leave the container unchanged.
		/// </summary>
		private void tableLayoutPanel2_Resize(object sender, EventArgs e)
		{
			if (tableLayoutPanel2.Width > 168)
			{
				splitContainer1.Width = tableLayoutPanel2.Width;
			}
		}

		private void listViewGroups_Click_1(object sender, EventArgs e)
		{
			listViewGroups_SelectedIndexChanged(sender, e);
		}
		#endregion // Event Handlers
	}
	
}
