using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataReader
{
    /// <summary>
    /// The parameter creator as a wizard over several data files: a list of steps (one per file,
    /// from the table's "FullPath" and "WizzardStep" columns) beside the table of the current step.
    /// Creating the parameters of a step moves on to the next step; after the last step the form
    /// closes with OK. Back and Next move between the steps without writing.
    /// </summary>
    public partial class GeneralParameterCreatorFormWithWizzard : GeneralParameterCreatorForm
    {
        private DataTable _steps;

        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, string formName, DataTable steps)
            : base(commandData, formName)
        {
            Init(steps);
        }

        public GeneralParameterCreatorFormWithWizzard(ExternalCommandData commandData, string formName, List<Element> elements, DataTable steps)
            : base(commandData, formName, elements)
        {
            Init(steps);
        }

        private void Init(DataTable steps)
        {
            InitializeComponent();
            Localization.SetControlsText(this);
            _steps = steps;
            if (_steps != null)
            {
                foreach (DataRowView row in _steps.DefaultView)
                {
                    listBoxSteps.Items.Add(new Step(row["FullPath"].ToString(), row["WizzardStep"].ToString()));
                }
            }
            Load += GeneralParameterCreatorFormWithWizzard_Load;
            FormClosing += GeneralParameterCreatorFormWithWizzard_FormClosing;
        }

        /// <summary>The index of the current step, -1 before the first.</summary>
        public int CurrentStep
        {
            get { return listBoxSteps.SelectedIndex; }
        }

        private void GeneralParameterCreatorFormWithWizzard_Load(object sender, EventArgs e)
        {
            // The step of the initial file is the current one.
            for (int i = 0; i < listBoxSteps.Items.Count; i++)
            {
                if (((Step)listBoxSteps.Items[i]).FullPath == dataReader.InitialFilePath)
                {
                    listBoxSteps.SelectedIndex = i;
                    return;
                }
            }
            if (listBoxSteps.Items.Count > 0)
            {
                listBoxSteps.SelectedIndex = 0;
            }
        }

        private void listBoxSteps_SelectedIndexChanged(object sender, EventArgs e)
        {
            Step step = listBoxSteps.SelectedItem as Step;
            if (step != null && step.FullPath != dataReader.InitialFilePath)
            {
                dataReader.InitialFilePath = step.FullPath;
                dataReader.OpenFileFromString(step.FullPath);
            }
            buttonBack.Enabled = listBoxSteps.SelectedIndex > 0;
            buttonNext.Enabled = listBoxSteps.SelectedIndex < listBoxSteps.Items.Count - 1;
        }

        /// <summary>A step that wrote its row moves on to the next step instead of closing the form.</summary>
        private void GeneralParameterCreatorFormWithWizzard_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && listBoxSteps.SelectedIndex < listBoxSteps.Items.Count - 1)
            {
                e.Cancel = true;
                listBoxSteps.SelectedIndex++;
            }
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            if (listBoxSteps.SelectedIndex > 0)
            {
                listBoxSteps.SelectedIndex--;
            }
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (listBoxSteps.SelectedIndex < listBoxSteps.Items.Count - 1)
            {
                listBoxSteps.SelectedIndex++;
            }
        }

        private class Step
        {
            public string FullPath;
            public string Name;

            public Step(string fullPath, string name)
            {
                FullPath = fullPath;
                Name = name;
            }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
