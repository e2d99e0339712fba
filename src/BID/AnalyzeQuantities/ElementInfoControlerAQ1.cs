/*
 * Builds the column filter and the stored grouping for the first quantities-analysis browser from
 * two XML files kept through ApplicationData: a saved parameter list and a saved selection of
 * grouping fields. GetFilter loads the parameter list, seeding Category, Family and Type when the
 * list is missing or empty. It turns each parameter except res_Quantity into a Field, then reads
 * the saved grouping and falls back to the same three fields. The static SerializeSelected runs
 * GetFilter on a fresh instance so the filter's serialization name is set before it writes the
 * caller's grouping over the stored one.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using ElementFilter = PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations.ElementFilter;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.BID.AnalyzeQuantities
{
     public class ElementInfoControlerAQ1 : ElementInfoControler
     {
          /// <summary>
          /// Shared by every instance and by DeleteFile; once this file is deleted, the next
          /// GetFilter call seeds the three default parameters again.
          /// </summary>
          public static string ParametersFileName = "ElementInfoControlerAQ1_SelectedParameters.xml";
          /// <summary>
          /// Set by each GetFilter call; the three-argument overload returns this same list, so it
          /// still holds res_Quantity even though the filter fields skip it.
          /// </summary>
          List<ParameterInfo> _listParameters;

          public void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected, out List<ParameterInfo> listParameters)
          {
               GetFilter(out filter, out filterSelected);
               listParameters = _listParameters;
          }

          public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
          {
               filter = new ElementFilter();
               filter.Fields = new List<Field>();
               filter.SerializationName = "_ElementInfoControlerAQ1.xml";

               filterSelected = null;
               // GetSelectedParameters may already assign filterSelected when it seeds defaults;
               // that non-null value makes the check below skip reading the saved grouping.
               _listParameters = GetSelectedParameters(ref filter, ref filterSelected);


               foreach(var ind_parameter in _listParameters)
               {
                    var keep_parameter = true;
                    // For a saved list of Category, Family, Type and res_Quantity, the filter ends
                    // up with three fields, and res_Quantity stays only in _listParameters.
                    if(ind_parameter.Name == "res_Quantity")
                    {
                         keep_parameter = false;
                    }
                    if(keep_parameter)
                    {
                         Field ind_field = new Field();
                         ind_field.Name = ind_parameter.Name;
                         ind_field.mlCode = ind_parameter.mlCode;
                         filter.Fields.Add(ind_field);
                    }
               }

               if(filterSelected == null)
               {
                    // Reads the grouping saved under the serialization name set above; null means
                    // none has been stored yet.
                    filterSelected = filter.DeserializeSelected();
                    if(filterSelected == null)
                    {
                         SetDefaultFilterSelected(ref filter, ref filterSelected);
                    }
               }
          }

          public static void SerializeSelected(List<string> groupingFields)
          {
               ElementInfoControlerAQ1 elementInfoControler = new ElementInfoControlerAQ1();
               ElementFilter filter = null;
               ElementFilterSelected filterSelected = null;
               // May write the default grouping to disk first; the assignment below then replaces
               // it with groupingFields, whatever that list holds.
               elementInfoControler.GetFilter(out filter, out filterSelected);
               if(filterSelected == null)
               {
                    filterSelected = new ElementFilterSelected();
               }
               filterSelected.Fields = groupingFields;
               filter.SerializeSelected(filterSelected);
          }

          public void DeleteFile()
          {
               ApplicationData.DeleteFile(ParametersFileName);

          }

          private List<ParameterInfo> GetSelectedParameters(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
          {
               List<ParameterInfo> selectedParameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), ParametersFileName);
               // A null result and an empty list both count as no saved choice.
               if(selectedParameters != null && selectedParameters.Count > 0)
               {
                    return selectedParameters;
               }
               else
               {
                    selectedParameters = new List<ParameterInfo>();
                    selectedParameters.Add(new ParameterInfo("Category", StorageType.String, "globalCaptionCategory"));
                    selectedParameters.Add(new ParameterInfo("Family", StorageType.String, "globalCaptionFamily"));
                    selectedParameters.Add(new ParameterInfo("Type", StorageType.String, "globalCaptionType"));
                    // Once the seeded list is saved, the next call takes the early-return path
                    // instead of seeding again.
                    SaveSelectedParameters(selectedParameters);
                    SetDefaultFilterSelected(ref filter, ref filterSelected);
               }
               return selectedParameters;
          }

          private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
          {
               ApplicationData.SerializeXml((object)selectedParameters, ParametersFileName);
          }

          private void SetDefaultFilterSelected(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
          {
               filterSelected = new ElementFilterSelected();
               filterSelected.Fields = new List<string>();
               filterSelected.Fields.Add("Category");
               filterSelected.Fields.Add("Family");
               filterSelected.Fields.Add("Type");
               // Persists the default at once, so a later DeserializeSelected returns these three
               // fields.
               filter.SerializeSelected(filterSelected);
          }
     }
}
