/*
 * Dialog that edits the items of a RuleParameterSetSet, with one designer-made
 * RuleParameterSetControl per item, each hidden until it is bound. Build it with the
 * caption-and-set constructor, which creates the list of bound controls. On load, each item is
 * bound to the control with the same index and shown. OK copies each bound control back into its
 * item and closes with DialogResult.OK, Cancel closes without copying, and CloseDataRefresh closes
 * with ExitCode set to RefreshData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms
{
    public partial class FormRuleParameterSetSet : Form, IExitCodes, F1Help
    {                
        public FormExitCodes ExitCode;
        public RuleParameterSetSet RuleParameterSetSet;
        /// <summary>
        /// Holds the controls that were bound on load. RefreshSets writes back only through these,
        /// so hidden controls never touch an item.
        /// </summary>
        List<RuleParameterSetControl> _ruleParameterSetControls;


        #region Constructors

        public FormRuleParameterSetSet()
        {
            InitializeComponent();

            // Localization and the help hookup run only at run time, not in the forms designer.
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
                HelpRequested += OpenHelp;
            }
        }

        public FormRuleParameterSetSet(string formCaption, RuleParameterSetSet ruleParameterSetSet) : this()
        {
            Text = formCaption;
            _ruleParameterSetControls = new List<RuleParameterSetControl>();
            RuleParameterSetSet = ruleParameterSetSet;
        }

        #endregion

        private void SetRuleParameterSetSetData()
        {            
            // Controls are found by the name prefix plus the index. The designer defines indices 0
            // to 2, so a fourth item finds no control and stays unbound.
            for (int i = 0; i < RuleParameterSetSet.Items.Count; i++)
            {
                Control control = tableLayoutPanelParameterSets.GetControlByName("ruleParameterSetControl" + i);
                if (control != null)
                {
                    if (control is RuleParameterSetControl ruleParameterSetControl)
                    {
                        control.Visible = true;
                        // Init receives the item before SetData runs, and the control joins the
                        // bound list only after both calls.
                        ruleParameterSetControl.Init(RuleParameterSetSet.Items[i]);
                        ruleParameterSetControl.SetData();
                        _ruleParameterSetControls.Add(ruleParameterSetControl);                        
                    }
                }
            }
        }        

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Edits are written into the items before the dialog closes, so after OK the caller
            // reads the updated data.
            RefreshSets();
            DialogResult = DialogResult.OK;
            Close();
        }

        public void RefreshSets()
        {
            // Each item is paired with its editor by name; items that got no editor are skipped.
            for (int i = 0; i < RuleParameterSetSet.Items.Count; i++)
            {
                RuleParameterSet ruleParameterSet = RuleParameterSetSet.Items[i];
                if (tableLayoutPanelParameterSets.GetControlByName("ruleParameterSetControl" + i) is RuleParameterSetControl ruleParameterSetControl
                    && _ruleParameterSetControls.Contains(ruleParameterSetControl))
                    ruleParameterSet.Refresh(ruleParameterSetControl);                
            }
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public void OpenHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {            
            ConfigAppDomain.ShowHelp();
        }

        private void FormRuleParameterSetSet_Load(object sender, EventArgs e)
        {
            if (!DesignMode)
            {
                SetRuleParameterSetSetData();
                MyGUI.SetFormLocationByMouse(this);
            }
        }

        public void CloseDataRefresh()
        {
            // DialogResult is left unchanged here, so callers tell this kind of close apart by
            // ExitCode.
            ExitCode = FormExitCodes.RefreshData;
            Close();
        }
    }
}
