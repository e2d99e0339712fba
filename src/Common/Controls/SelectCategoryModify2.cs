/*
 * Lets the user pick categories and then gathers their elements. The constructor fills the list
 * with the names of the categories that ModifyElementsCategories.ChooseCategory returns, sorted by
 * name. OK looks each selected name back up in that dictionary. For every selected category and
 * every document from DocumentManager.GetAllDocuments, it wraps each non-type element in an
 * ElementInfoCS loaded with the Common field group. The caller reads CategoryElements after the
 * dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.BID;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Picks categories of the model; OK collects every instance of them in the document and its
    /// linked documents (those of linked documents read-only).
    /// </summary>
    public partial class SelectCategoryModify2 : Form
    {
        private readonly ExternalCommandData _commandData;
        private readonly Dictionary<string, Category> _categories;

        public SelectCategoryModify2(ExternalCommandData commandData)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
            _commandData = commandData;
            // The keys are the exact strings put into the list, so SelectedCategories can map a
            // selected item straight back to its Category.
            _categories = ModifyElementsCategories.ChooseCategory(commandData);
            foreach (string name in _categories.Keys.OrderBy(n => n))
            {
                listBoxCategories.Items.Add(name);
            }
            // Set here so a caller reading CategoryElements after Cancel gets an empty list, not
            // null.
            CategoryElements = new List<ElementInfoCS>();
        }

        public List<ElementInfoCS> CategoryElements { get; private set; }

        public List<Category> SelectedCategories
        {
            get { return listBoxCategories.SelectedItems.Cast<string>().Select(n => _categories[n]).ToList(); }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            Document active = _commandData.Application.ActiveUIDocument.Document;
            List<Document> documents = DocumentManager.GetAllDocuments(active);
            // Replaced rather than appended to, so the result holds only this click's elements,
            // grouped by category and then by document.
            CategoryElements = new List<ElementInfoCS>();
            foreach (Category category in SelectedCategories)
            {
                foreach (Document document in documents)
                {
                    foreach (Element element in new FilteredElementCollector(document).OfCategoryId(category.Id).WhereElementIsNotElementType())
                    {
                        ElementInfoCS info = new ElementInfoCS(element, false);
                        // The third argument is true for elements whose document path differs from
                        // the active document's path.
                        info.InitalizeFieldsByGroups(element, documents, document.PathName != active.PathName, ElementInfoCS.ElementFieldGroups.Common);
                        CategoryElements.Add(info);
                    }
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
