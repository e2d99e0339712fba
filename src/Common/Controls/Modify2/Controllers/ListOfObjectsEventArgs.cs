using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Event data carrying the objects an event is about, in order.
    /// </summary>
    public class ListOfObjectsEventArgs : EventArgs
    {
        public List<object> Objects { get; private set; }

        public ListOfObjectsEventArgs(params object[] objects)
        {
            Objects = new List<object>(objects);
        }
    }
}
