/*
 * Holds three Revit section views for one object, under the names front, side and top, as plain
 * settable properties; nothing here creates, checks or links the views.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class BluePrint
    {
        #region Private Variables
        private ViewSection viewFront;
        private ViewSection viewSide;
        private ViewSection viewTop;
        #endregion //Private Variables

        #region Public Variables

        public ViewSection ViewFront
        {
            get { return viewFront; }
            set { viewFront = value; }
        }
        
        public ViewSection ViewSide
        {
            get { return viewSide; }
            set { viewSide = value; }
        }

        public ViewSection ViewTop
        {
            get { return viewTop; }
            set { viewTop = value; }
        }

        #endregion //Public Variables

        /// <summary>
        /// Assigns through the properties, which store each argument as given, null included.
        /// </summary>
        public BluePrint(ViewSection viewFront, ViewSection viewSide, ViewSection viewTop)
        {
            this.ViewFront = viewFront;
            this.ViewSide = viewSide;
            this.ViewTop = viewTop;
        }

        /// <summary>
        /// Leaves all three views null until callers set them through the properties.
        /// </summary>
        public BluePrint()
        {
        }
    }
}
