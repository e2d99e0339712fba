/*
 * Hosts the quantities-analysis browser in a dialog and reports how it was closed through
 * ExitCode. The window's last position and size are kept in static fields, so the next instance
 * reopens in the same place. The three-argument constructor binds the Revit command data and the
 * active document and initializes the browser from a parameter XML file. One ShowDialog overload
 * installs the element controller and data under a progress marquee; the other captures the
 * browser's UI state and restores it once, after the first tree selection. Adjust View and
 * CloseDataRefresh set ExitCode, while the Cancel button sets DialogResult.OK instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.AnalyzeQuantities
{
     public partial class FormAnalyseQuantities1 : System.Windows.Forms.Form, IBidBrowserForm, F1Help, IExitCodes
     {
          /// <summary>
          /// Static, so shared by every instance of the form; a locationX of 0 is read as no
          /// instance having closed yet, and SetPosition then uses the default spot.
          /// </summary>
          static int locationX = 0;
          static int locationY;
          static int height;
          static int width;

          AnalyseQuantities1 _caller;
          ExternalCommandData _commandData;
          Document _dbDocument;

          public ExitCodes ExitCode = ExitCodes.Undefined;
          public bool ClearSelect = false;
          public MultiConfigurationController2 FormMultiConfigurationController = null;
          /// <summary>
          /// Refresh is an alias of RefreshData, so both compare equal with the value 1.
          /// </summary>
          public enum ExitCodes
          {
               Undefined = 0,
               RefreshData = 1,
               AdjustView = 2,
               Refresh = RefreshData,
               PickOneElement = 3,
          }

          public FormAnalyseQuantities1()
          {
               InitializeComponent();

               // Skipped while the designer hosts the form, so localization and the browser event
               // hookup run only at run time.
               if(!DesignMode)
               {
                    Ac.Mui.Localization.SetControlsText(this);
                    this.HelpRequested += new HelpEventHandler(OpenHelp);
                    this.buttonCancel.Text = Ac.Mui.Localization.GetString("buttonOK");
                    this.elementBrowser.SelectedCategoriesChanged += SelectedCategoriesChanged;
               }
          }

          public void SelectedCategoriesChanged(object sender, EventArgs e)
          {
               try
               {
                    // The browser passes the category name as the sender; if the cast fails, the
                    // catch leaves the title as it was.
                    string categoryname = (string)sender;
                    if(!string.IsNullOrWhiteSpace(categoryname))
                    {
                         this.Text = Ac.Mui.Localization.GetString(this.Name) + " - " + categoryname;
                    }
                    else
                    {
                         this.Text = Ac.Mui.Localization.GetString(this.Name);
                    }
               }
               catch
               { }
          }

          public FormAnalyseQuantities1(ExternalCommandData commandData, AnalyseQuantities1 caller, string selectedParametersXmlFile)
               : this()
          {
               this._caller = caller;
               this._commandData = commandData;
               // Requires commandData with an active UI document; the parameterless constructor
               // leaves _commandData and _dbDocument null.
               this._dbDocument = _commandData.Application.ActiveUIDocument.Document;
               elementBrowser.Init(selectedParametersXmlFile);
          }

          public DialogResult ShowDialog(bool setUiData)
          {
               if(setUiData)
               {
                    // Takes a snapshot of the browser UI before the dialog opens;
                    // bidBrowser_TreeAfterSelect puts it back after the first tree selection.
                    elementBrowser.bidBrowser.CollectUiData();
                    ClearSelect = false;
                    elementBrowser.bidBrowser.TreeAfterSelect += new EventHandler(bidBrowser_TreeAfterSelect);
               }

               return this.ShowDialog();
          }

          private void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
          {
               // Unsubscribes itself so the state is restored only once; removing a newly built
               // delegate works because delegates compare by target and method.
               elementBrowser.bidBrowser.TreeAfterSelect -= new EventHandler(bidBrowser_TreeAfterSelect);
               elementBrowser.bidBrowser.SetUiData();
               // From here on, SetRowFilter passes true to Utilities.SetRowFilter.
               ClearSelect = true;
          }

          public DialogResult ShowDialog(List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile, ElementInfoControler controller)
          {
               global::Ac.Gui.Forms.Progress.Show("Processing Data", true);
               global::Ac.Gui.Forms.Progress.ProgressMargue();

               if(controller == null)
               {
                    // With no controller given, a default one is built whose grouping file name is
                    // the category file name with a groupingap_ prefix, so walls.xml gives
                    // groupingap_walls.xml.
                    elementBrowser.controler = new ElementInfoControlerModify2("groupingap_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile, null);
               }
               else
               {
                    elementBrowser.controler = controller;
               }
               // When Init returns false, the method returns Cancel without showing the dialog.
               if(!elementBrowser.Init(this, _commandData, allDocuments, elements, selectedElements))
               {
                    return DialogResult.Cancel;
               }
               IModifyElementsController2 controller2 = elementBrowser.controler as IModifyElementsController2;
               if(controller2 != null)
               {
                    // A local copy is passed by ref, so a reassignment inside InitController does
                    // not replace the elementBrowser field.
                    Common.Controls.ElementBrowserModify2 elementB = elementBrowser;
                    controller2.InitController(ref elementB);
               }
               if(FormMultiConfigurationController != null)
               {
                    Common.Controls.ElementBrowserModify2 elementB = elementBrowser;
                    if(elementB != null)
                    {
                         FormMultiConfigurationController.InitController(ref elementB);
                    }
               }
               // The marquee is hidden just before the modal loop starts.
               if(global::Ac.Gui.Forms.Progress.IsShown)
               {
                    global::Ac.Gui.Forms.Progress.Hide();
               }
               return this.ShowDialog();

          }

          private void buttonCancel_Click(object sender, EventArgs e)
          {
               // Closes with DialogResult.OK and leaves ExitCode unchanged, which is Undefined
               // unless something set it earlier.
               DialogResult = DialogResult.OK;
               this.Close();
          }

          private void buttonAdjustView_Click(object sender, EventArgs e)
          {
               ExitCode = ExitCodes.AdjustView;
               this.Close();
          }

          public void SetRowFilter(TreeNode node)
          {
               Utilities.Utilities.SetRowFilter(elementBrowser, node, ClearSelect);
          }

          public void OpenHelp(object sender, HelpEventArgs hlpevent)
          {
               ConfigAppDomain.ShowHelp();
          }

          private void FormAnalyseQuantities1_Load(object sender, EventArgs e)
          {
               SetPosition();

               if(FormMultiConfigurationController != null)
               {
                    // With a multi-configuration controller attached, the browser's first generic
                    // button is hidden and its sort filter is applied when one exists.
                    elementBrowser.bidBrowser.GenericButton1.Visible = false;
                    if(FormMultiConfigurationController.SortFilterController != null)
                    {
                         FormMultiConfigurationController.SetSortFilter();
                    }
               }
          }

          private void SetPosition()
          {
               // Restores both place and size from the last closed instance; a first opening gets
               // only the 100,100 location and keeps the designer size.
               if(locationX != 0)
               {
                    Location = new System.Drawing.Point(locationX, locationY);
                    Size = new System.Drawing.Size(width, height);
               }
               else
               {
                    Location = new System.Drawing.Point(100, 100);
               }
          }

          private void FormAnalyseQuantities1_FormClosing(object sender, FormClosingEventArgs e)
          {
               // Saved on every close, whatever the exit path, for SetPosition in the next
               // instance.
               locationX = this.Location.X;
               locationY = this.Location.Y;
               height = this.Height;
               width = this.Width;
          }

          public void CloseDataRefresh()
          {
               // Pushes the grid's elements to the Revit selection before closing with
               // RefreshData.
               this.elementBrowser.SelectGridViewElementsInRevit();
               this.ExitCode = ExitCodes.RefreshData;
               this.Close();
          }

     }
}
