/*
 * A serializable list of key/value sort items with dictionary-style lookups done by linear scan.
 * GetValue returns the Value of the first item whose Key matches, or null when none does.
 */
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.ElementData
{
  [System.Serializable]
  public class SMLastSortDataItems : List<SMLastSortDataItem>
  {
    public SMLastSortDataItems()
    {
    }

    public string GetValue(string key)
    {
      var items = from i in this where i.Key == key select i.Value;
      return items.FirstOrDefault();
    }

    public bool ContainsKey(string key)
    {
      var items = from i in this where i.Key == key select i.Value;
      return items.Count() > 0;
    }
  }
}
