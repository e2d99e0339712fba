/*
 * Specializes the shared browser element manager for the quantity-analysis view. The constructor
 * passes its form, column name, command data and panel straight to the base class.
 */
using System;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.AnalyzeQuantities
    {
    class BidBrowserElementManagerAQ1: BidBrowserElementManager
        {
        public BidBrowserElementManagerAQ1(Common.Controls.BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
            : base(formBidBrowser, elementObjectColumnName, commandData, panel)
            {
            }

        private void miShowElementById_Click(object sender, EventArgs e)
            {
            }

        public void GenerateMenuDl()
            {
            // Building the menu here only sets the inherited _isLoaded flag and adds no menu
            // items.
            this._isLoaded = true;
            }


        }
    }
