/*
 * Adapts the generic list-box collector to SMParameters lists. Setting AllParameters or
 * SelectedParameters turns them into list-box items for the base control. When the user changes
 * the selection or its order there, the selected SMParameters list is rebuilt in place from
 * SelectedItems. Then ParametersChanged or ParametersOrderChanged is raised, whichever matches.
 * Label and button texts are localized when the control loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Controls
{
    internal class SMParameterCollector : MyListBoxCollector
    {
        public event ParametersChangedEventHandler ParametersChanged;
        public delegate void ParametersChangedEventHandler();
        public event ParametersOrderChangedEventHandler ParametersOrderChanged;
        public delegate void ParametersOrderChangedEventHandler();

        private SMParameters _allParams;
        /// <summary>
        /// Rebuilt in place rather than replaced, so the object handed in through
        /// SelectedParameters also sees the user's edits.
        /// </summary>
        private SMParameters _selectedParams;

        public SMParameterCollector()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "SMParameterCollector";
            this.ItemsChanged += new MyListBoxCollector.ItemsChangedEventHandler(this.ListBoxCollectorItemsChanged);
            this.ItemsOrderChanged += new MyListBoxCollector.ItemsOrderChangedEventHandler(this.ListBoxCollectorItemsOrderChanged);
            this.Load += new System.EventHandler(this.SMParameterCollector_Load);
            this.ResumeLayout(false);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters AllParameters
        {
            get { return _allParams; }
            set
            {
                _allParams = value;
                // The setter needs a non-null value, because ToMyListBoxItems is called on it at
                // once.
                AllItems = _allParams.ToMyListBoxItems();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SMParameters SelectedParameters
        {
            get { return _selectedParams; }
            set
            {
                _selectedParams = value;
                SelectedItems = _selectedParams.ToMyListBoxItems();
            }
        }

        private void SMParameterCollector_Load(object sender, EventArgs e)
        {
            SetMultiLanguage();        
        }

        private void ListBoxCollectorItemsChanged()
        {
            // SelectedParameters must be set before the user edits the list, or _selectedParams is
            // null here; Clear then AddRange keeps the same object.
            _selectedParams.Clear();
            _selectedParams.AddRange(new SMParameters(SelectedItems));
            // Raised only when a handler is attached, after the list already holds the new
            // selection.
            if (ParametersChanged != null)
            {
                ParametersChanged();
            }
        }

        private void ListBoxCollectorItemsOrderChanged()
        {
            _selectedParams.Clear();
            // Same rebuild as for a selection change, so handlers of the order event read the list
            // in its new order.
            _selectedParams.AddRange(new SMParameters(SelectedItems));
            if (ParametersOrderChanged != null)
            {
                ParametersOrderChanged();
            }
        }

        /// <summary>
        /// Установка мультиязычности.
        /// </summary>
        private void SetMultiLanguage()
        {
            // The texts are looked up by key in the localization resources each time the control
            // loads.
            LabelAvailableItems.Text    = Ac.Mui.Localization.GetString("SMParameterCollector_LabelAvailableItems");
            LabelSelectedItems.Text     = Ac.Mui.Localization.GetString("SMParameterCollector_LabelSelectedItems");
            ButtonAdd.Text              = Ac.Mui.Localization.GetString("SMParameterCollector_ButtonAdd");
            ButtonRemove.Text           = Ac.Mui.Localization.GetString("SMParameterCollector_ButtonRemove");
            ButtonMoveUp.Text           = Ac.Mui.Localization.GetString("SMParameterCollector_ButtonMoveUp");
            ButtonMoveDown.Text         = Ac.Mui.Localization.GetString("SMParameterCollector_ButtonMoveDown");
        }


    }
}
