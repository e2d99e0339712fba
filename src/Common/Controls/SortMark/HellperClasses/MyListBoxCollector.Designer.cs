using Microsoft.VisualBasic.CompilerServices;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses
{
    [DesignerGenerated]
    internal partial class MyListBoxCollector : UserControl
    {
        private System.ComponentModel.IContainer components;
        internal Button ButtonMoveDown;
        internal Button ButtonMoveUp;
        internal Button ButtonRemove;
        internal Button ButtonAdd;
        internal TableLayoutPanel TableLayoutPanel2;
        internal ListBox ListBoxSelectedItems;
        internal ColumnHeader ColumnHeader1;
        internal ListBox ListBoxAvailableItems;
        internal TableLayoutPanel TableLayoutPanel1;
        internal Label LabelAvailableItems;
        internal Label LabelSelectedItems;
        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.ButtonMoveDown = new System.Windows.Forms.Button();
            this.ButtonMoveUp = new System.Windows.Forms.Button();
            this.ButtonRemove = new System.Windows.Forms.Button();
            this.ButtonAdd = new System.Windows.Forms.Button();
            this.TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.ListBoxSelectedItems = new System.Windows.Forms.ListBox();
            this.ColumnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ListBoxAvailableItems = new System.Windows.Forms.ListBox();
            this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.LabelAvailableItems = new System.Windows.Forms.Label();
            this.LabelSelectedItems = new System.Windows.Forms.Label();
            this.TableLayoutPanel2.SuspendLayout();
            this.TableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonMoveDown
            // 
            this.ButtonMoveDown.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonMoveDown.AutoSize = true;
            this.ButtonMoveDown.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ButtonMoveDown.Location = new System.Drawing.Point(84, 3);
            this.ButtonMoveDown.MaximumSize = new System.Drawing.Size(0, 21);
            this.ButtonMoveDown.MinimumSize = new System.Drawing.Size(70, 21);
            this.ButtonMoveDown.Name = "ButtonMoveDown";
            this.ButtonMoveDown.Size = new System.Drawing.Size(75, 21);
            this.ButtonMoveDown.TabIndex = 17;
            this.ButtonMoveDown.Text = "Move Down";
            this.ButtonMoveDown.UseVisualStyleBackColor = true;
            this.ButtonMoveDown.Click += new System.EventHandler(this.ButtonMoveDown_Click);
            // 
            // ButtonMoveUp
            // 
            this.ButtonMoveUp.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonMoveUp.AutoSize = true;
            this.ButtonMoveUp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ButtonMoveUp.Location = new System.Drawing.Point(3, 3);
            this.ButtonMoveUp.MaximumSize = new System.Drawing.Size(0, 21);
            this.ButtonMoveUp.MinimumSize = new System.Drawing.Size(70, 21);
            this.ButtonMoveUp.Name = "ButtonMoveUp";
            this.ButtonMoveUp.Size = new System.Drawing.Size(75, 21);
            this.ButtonMoveUp.TabIndex = 16;
            this.ButtonMoveUp.Text = "Move Up";
            this.ButtonMoveUp.UseVisualStyleBackColor = true;
            this.ButtonMoveUp.Click += new System.EventHandler(this.ButtonMoveUp_Click);
            // 
            // ButtonRemove
            // 
            this.ButtonRemove.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonRemove.AutoSize = true;
            this.ButtonRemove.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ButtonRemove.Location = new System.Drawing.Point(157, 95);
            this.ButtonRemove.MaximumSize = new System.Drawing.Size(0, 21);
            this.ButtonRemove.MinimumSize = new System.Drawing.Size(70, 21);
            this.ButtonRemove.Name = "ButtonRemove";
            this.ButtonRemove.Size = new System.Drawing.Size(72, 21);
            this.ButtonRemove.TabIndex = 15;
            this.ButtonRemove.Text = "<-- Remove";
            this.ButtonRemove.UseVisualStyleBackColor = true;
            this.ButtonRemove.Click += new System.EventHandler(this.ButtonRemove_Click);
            // 
            // ButtonAdd
            // 
            this.ButtonAdd.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonAdd.AutoSize = true;
            this.ButtonAdd.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ButtonAdd.Location = new System.Drawing.Point(157, 68);
            this.ButtonAdd.MaximumSize = new System.Drawing.Size(0, 21);
            this.ButtonAdd.MinimumSize = new System.Drawing.Size(70, 21);
            this.ButtonAdd.Name = "ButtonAdd";
            this.ButtonAdd.Size = new System.Drawing.Size(72, 21);
            this.ButtonAdd.TabIndex = 14;
            this.ButtonAdd.Text = "Add -->";
            this.ButtonAdd.UseVisualStyleBackColor = true;
            this.ButtonAdd.Click += new System.EventHandler(this.ButtonAdd_Click);
            // 
            // TableLayoutPanel2
            // 
            this.TableLayoutPanel2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.TableLayoutPanel2.AutoSize = true;
            this.TableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TableLayoutPanel2.ColumnCount = 2;
            this.TableLayoutPanel1.SetColumnSpan(this.TableLayoutPanel2, 3);
            this.TableLayoutPanel2.ColumnStyles.Add((new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f)));
            this.TableLayoutPanel2.ColumnStyles.Add((new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f)));
            this.TableLayoutPanel2.Controls.Add(this.ButtonMoveUp, 0, 0);
            this.TableLayoutPanel2.Controls.Add(this.ButtonMoveDown, 1, 0);
            this.TableLayoutPanel2.Location = new System.Drawing.Point(225, 171);
            this.TableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.TableLayoutPanel2.Name = "TableLayoutPanel2";
            this.TableLayoutPanel2.RowCount = 1;
            this.TableLayoutPanel2.RowStyles.Add((new System.Windows.Forms.RowStyle()));
            this.TableLayoutPanel2.Size = new System.Drawing.Size(162, 27);
            this.TableLayoutPanel2.TabIndex = 0;
            // 
            // ListBoxSelectedItems
            // 
            this.ListBoxSelectedItems.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ListBoxSelectedItems.IntegralHeight = false;
            this.ListBoxSelectedItems.Location = new System.Drawing.Point(235, 16);
            this.ListBoxSelectedItems.Name = "ListBoxSelectedItems";
            this.TableLayoutPanel1.SetRowSpan(this.ListBoxSelectedItems, 4);
            this.ListBoxSelectedItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.ListBoxSelectedItems.Size = new System.Drawing.Size(149, 152);
            this.ListBoxSelectedItems.TabIndex = 15;
            this.ListBoxSelectedItems.Click += new System.EventHandler(this.ListBoxSelectedItems_Click);
            this.ListBoxSelectedItems.DoubleClick += new System.EventHandler(this.ListBoxSelectedItems_DoubleClick);
            // 
            // ColumnHeader1
            // 
            this.ColumnHeader1.Text = "";
            this.ColumnHeader1.Width = 200;
            // 
            // ListBoxAvailableItems
            // 
            this.ListBoxAvailableItems.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ListBoxAvailableItems.IntegralHeight = false;
            this.ListBoxAvailableItems.Location = new System.Drawing.Point(3, 16);
            this.ListBoxAvailableItems.Name = "ListBoxAvailableItems";
            this.TableLayoutPanel1.SetRowSpan(this.ListBoxAvailableItems, 4);
            this.ListBoxAvailableItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.ListBoxAvailableItems.Size = new System.Drawing.Size(148, 152);
            this.ListBoxAvailableItems.Sorted = true;
            this.ListBoxAvailableItems.TabIndex = 16;
            this.ListBoxAvailableItems.Click += new System.EventHandler(this.ListBoxAvailableItems_Click);
            this.ListBoxAvailableItems.DoubleClick += new System.EventHandler(this.ListBoxAvailableItems_DoubleClick);
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.TableLayoutPanel1.ColumnCount = 3;
            this.TableLayoutPanel1.ColumnStyles.Add((new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f)));
            this.TableLayoutPanel1.ColumnStyles.Add((new System.Windows.Forms.ColumnStyle()));
            this.TableLayoutPanel1.ColumnStyles.Add((new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f)));
            this.TableLayoutPanel1.Controls.Add(this.ListBoxAvailableItems, 0, 1);
            this.TableLayoutPanel1.Controls.Add(this.ButtonRemove, 1, 3);
            this.TableLayoutPanel1.Controls.Add(this.ListBoxSelectedItems, 2, 1);
            this.TableLayoutPanel1.Controls.Add(this.ButtonAdd, 1, 2);
            this.TableLayoutPanel1.Controls.Add(this.TableLayoutPanel2, 0, 5);
            this.TableLayoutPanel1.Controls.Add(this.LabelAvailableItems, 0, 0);
            this.TableLayoutPanel1.Controls.Add(this.LabelSelectedItems, 2, 0);
            this.TableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 6;
            this.TableLayoutPanel1.RowStyles.Add((new System.Windows.Forms.RowStyle()));
            this.TableLayoutPanel1.RowStyles.Add((new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50.0f)));
            this.TableLayoutPanel1.RowStyles.Add((new System.Windows.Forms.RowStyle()));
            this.TableLayoutPanel1.RowStyles.Add((new System.Windows.Forms.RowStyle()));
            this.TableLayoutPanel1.RowStyles.Add((new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50.0f)));
            this.TableLayoutPanel1.RowStyles.Add((new System.Windows.Forms.RowStyle()));
            this.TableLayoutPanel1.Size = new System.Drawing.Size(387, 198);
            this.TableLayoutPanel1.TabIndex = 17;
            // 
            // LabelAvailableItems
            // 
            this.LabelAvailableItems.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.LabelAvailableItems.AutoSize = true;
            this.LabelAvailableItems.Location = new System.Drawing.Point(3, 0);
            this.LabelAvailableItems.Name = "LabelAvailableItems";
            this.LabelAvailableItems.Size = new System.Drawing.Size(80, 13);
            this.LabelAvailableItems.TabIndex = 17;
            this.LabelAvailableItems.Text = "Available items:";
            // 
            // LabelSelectedItems
            // 
            this.LabelSelectedItems.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.LabelSelectedItems.AutoSize = true;
            this.LabelSelectedItems.Location = new System.Drawing.Point(235, 0);
            this.LabelSelectedItems.Name = "LabelSelectedItems";
            this.LabelSelectedItems.Size = new System.Drawing.Size(79, 13);
            this.LabelSelectedItems.TabIndex = 18;
            this.LabelSelectedItems.Text = "Selected items:";
            // 
            // MyListBoxCollector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.TableLayoutPanel1);
            this.Name = "MyListBoxCollector";
            this.Size = new System.Drawing.Size(393, 204);
            this.Load += new System.EventHandler(this.MyListBoxCollector_Load);
            this.TableLayoutPanel2.ResumeLayout(false);
            this.TableLayoutPanel2.PerformLayout();
            this.TableLayoutPanel1.ResumeLayout(false);
            this.TableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
