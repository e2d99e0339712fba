using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using Ac.Gui;


using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
    /// <summary>
    /// A serializable list of mark parts. FixAndRemoveNonAvailable reconciles the list with a set
    /// of available parameters. It drops each part whose parameter is absent from that set, and
    /// rebinds every remaining part to the instance the set holds under the same ID.
    /// </summary>
    [Serializable()]
    public class SMMark : List<SMMarkPart>
    {

        public SMMark()
        {
        }
        public void FixAndRemoveNonAvailable(SMParameters availableParams)
        {
            // Removals are collected first, so the index loop never sees the list shrink under it.
            SMMark removeList = new SMMark();
            for (int j = 0; j <= this.Count - 1; j++)
            {
                SMMarkPart mp = this[j];
                if (!availableParams.Contains(mp.Parameter))
                {
                    removeList.Add(mp);
                }
                else
                {
                    // The part now points at the instance held by availableParams, looked up by
                    // ID, rather than at the object it was loaded with.
                    this[j].Parameter = availableParams.GetItem(mp.Parameter.ID());
                }
            }

            foreach (SMMarkPart mp in removeList)
            {
                // Remove deletes only the first entry that matches by Equals.
                this.Remove(mp);
            }
        }
    }

}
