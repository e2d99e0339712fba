/*
 * Hosts an element browser for Revit in a dialog. It collects elements of the chosen categories,
 * or of a map of elements the caller supplies, and picks a parameter XML file and a set of field
 * groups for them. Each entry point follows the same path: gather categories and selected
 * elements, reject categories outside CategoryIds, set the XML file name from the category
 * ("sp_<name>.xml") or through FormController, compute ElementFieldGroups with
 * GetAgregattedGroups, then set up elementBrowser and any controllers. The modal entry points end
 * in base.ShowDialog, while the modeless and element-map entry points only prepare the form.
 * Closing reports through DialogResult and ExitCode, and the last window bounds live in static
 * fields shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using F1Help = PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.F1Help;
using System.Reflection;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using System.Xml.Serialization;
using static PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.ElementInfoCS;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    /// <summary>
    /// Класс для работы с визуализацией параметров конструкций сборки
    /// </summary>
    public class MODIFY2_TEST : System.Windows.Forms.Form, IExitCodes, F1Help
    {
        #region Fields

        /// <summary>
        /// Separates the base caption from the category name. Its first occurrence marks where
        /// SelectedCategoriesChanged cuts the caption, so a base caption that already contained " -
        /// " would be cut at that point.
        /// </summary>
        private string formCaptionSeparator = " - ";
        private ToolStripMenuItem menuItemUpdateRoomSpace;
        private ToolStripMenuItem menuItemInsertSpaceBySelectedRooms;
        private string _initialDirectory = string.Empty;
        string _initialFile = string.Empty;
        private bool collectAssemblyCategories;
        /// <summary>
        /// These fields hold the last closed bounds and are static, so each new instance reopens
        /// where the previous one closed. A locationX of 0 means nothing has been saved yet, so a
        /// form closed exactly at X = 0 reopens at the default position.
        /// </summary>
        private static int locationX = 0;
        private static int locationY;
        private static int height;
        private static int width;
        /// <summary>
        /// Set by SetCommandData and by every ShowDialog variant. CloseDataRefresh reads it to
        /// select elements in the active UI document, so it must be set before that call.
        /// </summary>
        private Autodesk.Revit.UI.ExternalCommandData commandData;

        /// <summary>
        /// Category name appended to the caption. On the FormController path it is filled through a
        /// ref argument, and a null value is turned into "" before use.
        /// </summary>
        private string selectedCategoriesName;

        public bool _createAdditionalMenuForDataReader;
        private bool _createUpdateRoomSpaceMenuItem;
        /// <summary>
        /// Allowed category ids, compared with ElementId.IntegerValue in CheckCategories, where
        /// null allows every category. The same set is also passed to the browser and to
        /// FormController.
        /// </summary>
        public HashSet<int> CategoryIds;
        public bool insertion = true;

        /// <summary>
        /// When true, Adjust View minimizes the form instead of closing it, so a modal ShowDialog
        /// call keeps waiting.
        /// </summary>
        public bool MinimizeFormOnAdjustView = false;
        /// <summary>
        /// When true, every activation of the form calls SelectElementsInProject on the browser,
        /// including a return from another window.
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated = false;

        public string LibraryLocation = null;
        /// <summary>
        /// When null, each step builds its own ElementInfoControlerModify2 from the file name. When
        /// set, this single instance is re-Init'ed with the current file name at every step and
        /// becomes the browser's controller.
        /// </summary>
        public ElementInfoControlerModify2 FormController = null;
        /// <summary>
        /// When its AllElements is non-null, the modal selection ShowDialog uses its stored lists
        /// instead of the ones it just collected. CloseDataRefresh refills it before closing.
        /// </summary>
        public MultiConfigurationController2 FormMultiConfigurationController = null;
        /// <summary>
        /// Holds only a non-empty list. GetAgregattedGroups copies it onto the controller it uses.
        /// </summary>
        private List<ParameterInfo> FormDefaultParameters = null;
        /// <summary>
        /// Set only by Adjust View and by CloseDataRefresh. Both close through Close without
        /// setting DialogResult, so a modal caller gets Cancel and must read this field to tell
        /// them apart.
        /// </summary>
        public FormExitCodes ExitCode;

        /// <summary>
        /// When true, the browser's saved state is restored in the Shown handler, after the form is
        /// on screen.
        /// </summary>
        public bool RestoreState = false;

        private System.ComponentModel.IContainer components;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Конструктор для работы с визуализацией параметров конструкций сборки
        /// </summary>
        public MODIFY2_TEST()
        {
      

            // Must run first: it creates elementBrowser, which the subscriptions below
            // dereference.
            this.InitializeComponent();

       
            // Very important line, this makes translation through
            // everything
            if (!DesignMode)
            {
                // Sets the localized texts of this form's controls, which exist only after
                // InitializeComponent.
                Ac.Mui.Localization.SetControlsText(this);
                // The browser raises this event with the category name as sender;
                // SelectedCategoriesChanged relies on that.
                elementBrowser.SelectedCategoriesChanged += SelectedCategoriesChanged;


                elementBrowser.bidBrowser.cmGrid.Opening += cmGrid_Opening;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            // The base handler runs first so Activated subscribers still fire before the optional
            // refresh of the project selection.
            base.OnActivated(e);
            if (RefreshActiveViewAfterFormIsActivated)
            {
                elementBrowser._bem.SelectElementsInProject(true);
            }
        }


        /// <summary>
        /// Конструктор для работы с визуализацией параметров конструкций сборки
        /// </summary>
        /// <param name="defaultParameters">Параметры по умолчанию</param>
        public MODIFY2_TEST(List<ParameterInfo> defaultParameters): this()
        {
            // A null or empty list leaves FormDefaultParameters null. GetAgregattedGroups then
            // does not assign defaults to the controller.
            if (defaultParameters != null && defaultParameters.Count > 0)
            {
                this.FormDefaultParameters = defaultParameters;
            }
        }

        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
           
        }

        /// <summary>
        /// Конструктор для работы с визуализацией параметров конструкций сборки
        /// </summary>

        /// <param name="createAdditionMenu"></param>
        public MODIFY2_TEST(bool createAdditionMenu) : this()
        {
            _createAdditionalMenuForDataReader = createAdditionMenu;
        }


        /// <summary>
        /// Конструктор для работы с визуализацией параметров конструкций сборки
        /// </summary>
        /// <param name="createAdditionMenu"></param>
        public MODIFY2_TEST(bool createAdditionMenu, bool createUpdateRoomSpaceMenuItem, string initialDirectory, string initialFile) : this(createAdditionMenu)
        {
            // Chains through the single-flag constructor, so the parameterless setup and the menu
            // flag are applied before these values are stored.
            _createUpdateRoomSpaceMenuItem = createUpdateRoomSpaceMenuItem;
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
        }


        #endregion Constructors

        //Категории выбраны
        public void SelectedCategoriesChanged(object sender, EventArgs e)
        {
            // Rewrites the caption so it keeps at most one category suffix. For example, with base
            // "Browser", "Browser - Walls" with sender "Doors" becomes "Browser - Doors", and with
            // sender "" becomes "Browser". A caption without the separator gets " - " plus the
            // name appended, even when the name is empty. Any exception, such as a sender that is
            // not a string, is swallowed and the caption stays as it was.
            try
            {
                string CategoryName = (string)sender;
                int indexOf = this.Text.IndexOf(formCaptionSeparator);
                if (indexOf != -1)
                {
                    if (!string.IsNullOrWhiteSpace(CategoryName))
                    {
                        this.Text = (this.Text.Substring(0, indexOf)) + formCaptionSeparator + CategoryName;
                    }
                    else
                    {
                        this.Text = (this.Text.Substring(0, indexOf));
                    }
                }
                else
                {
                    this.Text = (this.Text) + formCaptionSeparator + CategoryName;
                }

            }
            catch
            {
            }
        }


        /// <summary>
        /// Метод передачи значений для работы
        /// </summary>
        /// <param name="commandData">Запускаемая комманда</param>
        public void SetCommandData(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            // Only stores the value; every ShowDialog variant overwrites it with its own argument.
            this.commandData = commandData;
        }

        /// <summary>
        /// Метод запуска отображения формы с типами категории
        /// </summary>
        /// <param name="commandData">Запускаемая комманда</param>
        public DialogResult ShowDialog(Autodesk.Revit.UI.ExternalCommandData commandData, bool showOnlyCategoryTypes, string CategorySelectedParameterXmlFile = "")
        {
  
            // This entry point hands the browser an empty element list and a category set holding
            // only OST_Walls, through InitTypes rather than Init.
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);


            HashSet<int> SelectedCategories = new HashSet<int> {
                (int)Autodesk.Revit.DB.BuiltInCategory.OST_Walls
            };

            // InitTypes runs without the progress, controller and caption steps of ShowDialog2;
            // the form then opens modally.
            elementBrowser.InitTypes(commandData, allDocuments, allElements, SelectedCategories);

            return ShowDialog();
        }
        /// <summary>
        /// Метод запуска отображения формы
        /// </summary>
        /// <param name="commandData">Запускаемая комманда</param>
        public DialogResult ShowDialog(Autodesk.Revit.UI.ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {

            // Elements gathered from every open document for the selected categories. The
            // multi-configuration cache may replace this list further down.
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<Autodesk.Revit.DB.ElementId> Categories = new HashSet<Autodesk.Revit.DB.ElementId>();
            // The user's current selection, each element wrapped as ElementInfoCS. Elements
            // without a category are skipped and add no category.
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach (Autodesk.Revit.DB.Element elem in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (elem != null && elem.Category != null)
                {
                    Categories.Add(elem.Category.Id);
                    selectedElements.Add(new ElementInfoCS(elem, true));
                }

            }

 
            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string CategorySelectedParameterXmlFile1 = string.Empty;
            if(!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                CategorySelectedParameterXmlFile1 = CategorySelectedParameterXmlFile;
            }


            // The whole call is cancelled if any selected category is outside CategoryIds. An
            // empty selection passes the check, and the later steps then run with no categories.
            if (!CheckCategories(Categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return DialogResult.Cancel;
            }


            if (FormController == null)
            {
                // Without a controller, the file name comes from the category. For example, with
                // Walls selected it becomes "sp_Walls.xml" and the controller key
                // "grouping_sp_Walls.xml". Zero or several categories use "sp_Default.xml". A file
                // name passed in is replaced in both branches.
                if (Categories.Count == 1)
                {
                    // Only the first element of the selection is read; the break ends the loop
                    // after it.
                    foreach (Autodesk.Revit.DB.Element elemn in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        CategorySelectedParameterXmlFile1 = "sp_" + elemn.Category.Name + ".xml";
                        this.selectedCategoriesName = elemn.Category.Name;
                        break;
                    }
                }
                else
                {
                    CategorySelectedParameterXmlFile1 = "sp_Default.xml";
                    this.selectedCategoriesName = "";
                }
            } else
            {
                string message = null;
                // A file name supplied by the caller wins. Otherwise the controller picks one and
                // may also set selectedCategoriesName and a message.
                if(string.IsNullOrEmpty(CategorySelectedParameterXmlFile1))
                {
                    CategorySelectedParameterXmlFile1 = FormController.GetCategorySelectedParameterXmlFile(Categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }
             
                // A null file name from the controller cancels the dialog, showing the
                // controller's message if it gave one.
                if (CategorySelectedParameterXmlFile1 == null)
                {
                    if(message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }
                   
                    return DialogResult.Cancel;
                }
                // The categories are handed to the controller's default configuration before the
                // group options are computed.
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(Categories);
                }
            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }
            // The flags limit which field groups each collected element initializes. With false,
            // only groups named in the selected filter are added to Common.
            var groupOptions = this.GetAgregattedGroups(CategorySelectedParameterXmlFile1, false);


            ElementInfoControlerModify2 Controler = null;
            if (FormController == null)
            {
                Controler = new ElementInfoControlerModify2("grouping_" + CategorySelectedParameterXmlFile1, CategorySelectedParameterXmlFile1);
            }else
            {
                Controler = FormController;
                Controler.Init("grouping_" + CategorySelectedParameterXmlFile1, CategorySelectedParameterXmlFile1);
            }


  
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            Controler.GetFilter(out filter, out filterSelected);
            // Collects every non-type element of each category from each document in allDocuments.
            // WhereElementIsNotElementType leaves element types out.
            foreach (Autodesk.Revit.DB.ElementId categoryid in Categories)
            {
                foreach (Autodesk.Revit.DB.Document oneDocument in allDocuments)
                {
                    Autodesk.Revit.DB.FilteredElementCollector allElementsFilter = new Autodesk.Revit.DB.FilteredElementCollector(oneDocument);
                    foreach (Autodesk.Revit.DB.Element oneElement in allElementsFilter.OfCategoryId(categoryid).WhereElementIsNotElementType())
                    {
                        ElementInfoCS elementCS = new ElementInfoCS(oneElement);
                        elementCS.InitalizeFieldsByGroups(oneElement, allDocuments, false, groupOptions);

                        // Elements from a document whose PathName differs from the active
                        // document's are marked read-only; the active document's elements stay
                        // editable.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != oneDocument.PathName)
                        {
                            elementCS.ReadOnly = true;
                        }

                        allElements.Add(elementCS);
                    }
                }
            }

            // With a filled multi-configuration cache, both lists are replaced by its stored ones.
            // The collection above is then dropped and the current selection is not used.
            if (FormMultiConfigurationController != null)
            {
                if (FormMultiConfigurationController.AllElements != null)
                {
                    allElements = FormMultiConfigurationController.AllElements;
                    selectedElements = FormMultiConfigurationController.SelectedElements;
                }
            }


            // ShowDialog2 performs the browser setup and waits until the form closes.
            return ShowDialog2(commandData, allDocuments, allElements, selectedElements, CategorySelectedParameterXmlFile1);
        }

        /// <summary>
        /// Returns true only when every category's IntegerValue is found in CategoryIds. For
        /// example, with CategoryIds {1, 2}, categories {1} pass and {1, 3} fail at 3. An empty
        /// category set and a null CategoryIds both return true.
        /// </summary>
        private bool CheckCategories(HashSet<Autodesk.Revit.DB.ElementId> categories)
        {
            if (CategoryIds == null)
            {
                return true;
            }

            foreach (var oneCategory in categories)
            {
                bool find = false;
                foreach (var stringGroup in CategoryIds)
                {
                    if (stringGroup == oneCategory.IntegerValue)
                    {
                        find = true;
                        break;
                    }
                }
                if (!find)
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Метод запуска отображения формы
        /// </summary>
        /// <param name="commandData">Запускаемая комманда</param>
        public DialogResult ShowDialog2(Autodesk.Revit.UI.ExternalCommandData commandData,
            List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, 
            HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {



            // The progress indicator stays up during browser setup. It is hidden on both the
            // failure path and the success path before base.ShowDialog, so it is not left open
            // behind the modal form.
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;

            // The browser receives the file name first, then its controller, then the data. Every
            // entry point keeps this order.
            elementBrowser.Init(categorySelectedParametersXmlFile);



            // Without FormController, the browser gets a new controller built from the same file
            // name. With it, the shared instance is re-Init'ed so its keys match this file.
            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                elementBrowser.controler = FormController;
                if (elementBrowser.controler is ElementInfoControlerModify2)
                {
                    ((ElementInfoControlerModify2)elementBrowser.controler).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }



            // The last argument is false here and true in ShowDialog2Modless. A false result hides
            // the progress indicator and cancels the dialog.
            bool result = elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, false);
            if (!result)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }

                return DialogResult.Cancel;
            }

            // Appends " - name" to the current caption, so each further call on the same instance
            // appends another suffix.
            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = (this.Text) + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            // Controllers are set up last, after the browser holds its data. elementBrowser is
            // passed by ref, so these calls may replace the instance the field refers to.
            if (elementBrowser.controler is IModifyElementsController2 modifyElementsController)
            {
                modifyElementsController.InitController(ref elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }


            // Waits until the form closes. OK and Cancel set DialogResult themselves, while Adjust
            // View and CloseDataRefresh close with Cancel and report through ExitCode.
            return base.ShowDialog();
        }

        /// <summary>
        /// Метод запуска отображения формы
        /// </summary>
        /// <param name="commandData">Запускаемая комманда</param>
        public void ShowDialog(Autodesk.Revit.UI.ExternalCommandData commandData, 
            Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> elementsDictionary, 
            Dictionary<int, int> elementSpaceDictionary, 
            Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager,
            string CategorySelectedParameterXmlFile = "")
        {

            // In this overload, every key with a category and every value element with a category
            // becomes both a selected element and a browser element, and its category joins the
            // check. No collection over whole documents is done here.
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<Autodesk.Revit.DB.ElementId> Categories = new HashSet<Autodesk.Revit.DB.ElementId>();

            //отмеченные элементы в BIDBrowser для массовой обработки т.е. умеет применять параметры на отмеченные элементы
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            // Each key and each value element is guarded separately, so one that throws is skipped
            // without stopping the rest. A key that throws also skips its value list.
            foreach (var oneElemnt in elementsDictionary)
            {
                try
                {
                    if (oneElemnt.Key != null && oneElemnt.Key.Category != null && oneElemnt.Key.Category.Id != null)
                    {
                        Categories.Add(oneElemnt.Key.Category.Id);
                        var elem = new ElementInfoCS(oneElemnt.Key, true);
                        selectedElements.Add(elem);
                        allElements.Add(elem);

                        if(oneElemnt.Value != null && oneElemnt.Value.Count > 0)
                        {
                            foreach (var oneMepElem in oneElemnt.Value)
                            {
                                try
                                {
                                    if (oneMepElem != null && oneMepElem.Category != null && oneMepElem.Category.Id != null)
                                    {
                                        Categories.Add(oneMepElem.Category.Id);
                                        var mepElmCS = new ElementInfoCS(oneMepElem, true);
                                        selectedElements.Add(mepElmCS);
                                        allElements.Add(mepElmCS);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                    }
                }
                catch
                {
                }
            }

            // Documents are still gathered, because the browser's Init call takes them.
            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string CategorySelectedParameterXmlFile1 = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                CategorySelectedParameterXmlFile1 = CategorySelectedParameterXmlFile;
            }


            if (!CheckCategories(Categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return;
            }


            // With one category, the file name comes from the first element collected from
            // elementsDictionary. With several categories, a file name passed by the caller is
            // kept.
            if (FormController == null)
            {
                if (Categories.Count == 1)
                {
                    foreach (ElementInfoCS elemnInfo in selectedElements)
                    {
                        Autodesk.Revit.DB.Element elemn = elemnInfo.Element;
                        CategorySelectedParameterXmlFile1 = "sp_" + elemn.Category.Name + ".xml";
                        this.selectedCategoriesName = elemn.Category.Name;
                        break;
                    }
                }
                else
                {
                    // With zero or several categories, "sp_Default.xml" is used only when the
                    // caller passed nothing. A passed name leaves selectedCategoriesName as it
                    // was.
                    if(string.IsNullOrEmpty(CategorySelectedParameterXmlFile1))
                    {
                        CategorySelectedParameterXmlFile1 = "sp_Default.xml";
                        this.selectedCategoriesName = "";
                    }
                }
            }
            else
            {
                string message = null;
                if (string.IsNullOrEmpty(CategorySelectedParameterXmlFile1))
                {
                    // As in the selection-driven entry points, the controller is given the active
                    // document's current selection.
                    CategorySelectedParameterXmlFile1 = FormController.GetCategorySelectedParameterXmlFile(Categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }

                if (CategorySelectedParameterXmlFile1 == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }

                    return;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(Categories);
                }
            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }

            var groupOptions = this.GetAgregattedGroups(CategorySelectedParameterXmlFile1, true);

            ElementInfoControlerModify2 Controler = null;
            if (FormController == null)
            {
                Controler = new ElementInfoControlerModify2("grouping_" + CategorySelectedParameterXmlFile1, CategorySelectedParameterXmlFile1);
            }
            else
            {
                Controler = FormController;
                Controler.Init("grouping_" + CategorySelectedParameterXmlFile1, CategorySelectedParameterXmlFile1);
            }

            ElementFilter filter;
            ElementFilterSelected filterSelected;
            Controler.GetFilter(out filter, out filterSelected);

            // From here on, the method repeats ShowDialog2's setup, but hands the element map, the
            // space map and the interference manager to the browser's Init.
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;

            elementBrowser.Init(CategorySelectedParameterXmlFile1);

            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + CategorySelectedParameterXmlFile1, CategorySelectedParameterXmlFile1);
            }
            else
            {
                elementBrowser.controler = FormController;
                if (elementBrowser.controler is ElementInfoControlerModify2)
                {
                    ((ElementInfoControlerModify2)elementBrowser.controler).Init("grouping_" + CategorySelectedParameterXmlFile1, CategorySelectedParameterXmlFile1);
                }
            }



            // A false result hides the progress indicator and returns without setting up the
            // caption or the controllers.
            bool result = elementBrowser.Init(commandData, elementsDictionary, allDocuments, allElements, selectedElements, CategoryIds, true,
                 ref selectedCategoriesName, elementSpaceDictionary, InterferenceRunManager);
            if (!result)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }

                return;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = (this.Text) + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            // Ends like ShowDialog2 but without its final ShowDialog; this overload never displays
            // the form itself.
            if (elementBrowser.controler is IModifyElementsController2 modifyElementsController)
            {
                modifyElementsController.InitController(ref elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }


        }

        /// <summary>
        /// Starts from Common. Each group name "Architectural", "Host", "Mechanical", "Costs" or
        /// "Assembly" adds its flag. With getAllGroups true, any single entry adds all five flags.
        /// For example, Groups ["Host", "Costs"] with getAllGroups false gives Common | Host |
        /// Cost.
        /// </summary>
        public ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {

            // With FormController set, this re-Inits the shared controller with this file name,
            // which changes state seen by later steps.
            ElementInfoControlerModify2 Controler = null;
            if (FormController == null)
            {
                Controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                Controler = FormController;
                Controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // Only a non-empty list reaches the controller, matching the constructor's rule.
            if(this.FormDefaultParameters!=null && this.FormDefaultParameters.Count > 0)
            {
                Controler.FormDefaultParameters = this.FormDefaultParameters;
            }



            ElementFilter filter;
            ElementFilterSelected filterSelected;
            Controler.GetFilter(out filter, out filterSelected);
            ElementFieldGroups options = ElementFieldGroups.Common;
            try
            {
                // A null selected filter returns just Common.
                if (filterSelected != null)
                {
                    foreach (var oneGroup in filterSelected.Groups)
                    {
                        if (oneGroup == "Architectural" || getAllGroups)
                        {
                            options = options | ElementFieldGroups.Architectural;
                        }
                        if (oneGroup == "Common")
                        {
                            options = options | ElementFieldGroups.Common;
                        }
                        if (oneGroup == "Host" || getAllGroups)
                        {
                            options = options | ElementFieldGroups.Host;
                        }
                        if (oneGroup == "Mechanical" || getAllGroups)
                        {
                            options = options | ElementFieldGroups.Mechanical;
                        }
                        if (oneGroup == "Costs" || getAllGroups)
                        {
                            options = options | ElementFieldGroups.Cost;
                        }
                        if (oneGroup == "Assembly" || getAllGroups)
                        {
                            options = options | ElementFieldGroups.Assembly;
                        }
                    }
                    // When the filter names no groups but lists fields, the result is fully
                    // replaced by groups derived from those fields, so Common stays only if that
                    // call returns it.
                    if (filterSelected.Groups.Count == 0 && filterSelected.Fields.Count != 0)
                        options = GroupUtils.GetAgregattedGroupsFromFields(filterSelected, filter);

                }
            }
            catch
            {
            }
            // An exception inside the try returns the flags gathered up to that point.
            return options;
        }

        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            // With destrouButton false, an existing button stays visible but disabled. With true
            // it is disposed, which also removes it from its parent, and exceptions from Dispose
            // are swallowed. A missing button does nothing in either case.
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && !destrouButton)
            {
                this.elementBrowser.bidBrowser.GenericButton1.Visible = true;
                this.elementBrowser.bidBrowser.GenericButton1.Enabled = false;
            }
            else
            {
                if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton)
                {
                    try
                    {
                        this.elementBrowser.bidBrowser.GenericButton1.Dispose();
                    }
                    catch
                    {

                    }
                }
            }
        }

        private void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {

            // This runs on Shown rather than Load, so the restored state is applied once the form
            // and browser are visible.
            if (RestoreState)
            {
               
                elementBrowser.RestoreFormState();
            }

        }

        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            // Position is set first, then WindowState is forced to Normal. Sort and filter are
            // applied only when the multi-configuration controller and its SortFilterController
            // both exist.
            SetPosition();

            WindowState = FormWindowState.Normal;

            if (FormMultiConfigurationController != null && FormMultiConfigurationController.SortFilterController != null)
            {
                FormMultiConfigurationController.SetSortFilter();
            }

        }

        private void SetPosition()
        {
            // The first open uses (100, 100) with the designer size; later opens reuse the static
            // bounds. For example, a form closed at (250, 80) sized 900x400 reopens there at that
            // size.
            if (locationX != 0)
            {
               
                Location = new Point(locationX, locationY);
                Size = new Size(width, height);
            }
            else
            {
                Location = new Point(100, 100);
            }
        }

        private void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Bounds describe the normal-state window only while the state is Normal. When
            // minimized or maximized, RestoreBounds gives that rectangle, so a form closed
            // maximized reopens at its normal size.
            Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            height = bounds.Height;
            width = bounds.Width;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Lets the browser run its cancel handling before the result is set and the form
            // closes.
            this.elementBrowser.ButtonCancelClicked();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            // Set before the form closes or minimizes, so the caller can read it once ShowDialog
            // returns.
            ExitCode = FormExitCodes.AdjustView;
            if(MinimizeFormOnAdjustView)
            {
                WindowState = FormWindowState.Minimized;
            }
            else
            {
                Close();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            var list = this.elementBrowser.selectedElements;
            foreach(var oneElement in list)
            {
                var elem = new ElementInfoCS(oneElement.Element, true);
            }
            // This is the only path in the form that makes ShowDialog return DialogResult.OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        public void CloseDataRefresh()
        {
            try
            {

                // With an empty grid, the first child of the first tree node is selected and the
                // grid's elements are then selected in the Revit document. If that node does not
                // exist, the exception is logged, ExitCode stays unchanged and the form stays
                // open.
                if (this.elementBrowser.bidBrowser.dataGridView.Rows.Count == 0)
                {
                    this.elementBrowser.bidBrowser.treeView.SelectedNode = this.elementBrowser.bidBrowser.treeView.Nodes[0].Nodes[0];
                    List<Autodesk.Revit.DB.Element> elements = this.elementBrowser.GetGridViewElements();
                    Utilities.Utilities.SelectElements(commandData.Application.ActiveUIDocument, elements);

                }

                // IsLoaded is reset and the cache is refilled from the browser, so the next modal
                // selection ShowDialog reuses these elements instead of collecting them again.
                if (this.FormMultiConfigurationController != null)
                {
                    FormMultiConfigurationController.IsLoaded = false;
                    FormMultiConfigurationController.AllElements = this.elementBrowser.GetAllElements();
                    FormMultiConfigurationController.InitSelectedElements();

                }

                // Closing without a DialogResult gives a modal caller Cancel; RefreshData is what
                // tells this close apart.
                ExitCode = FormExitCodes.RefreshData;
                Close();
            }
            catch(Exception ex)
            {
                PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.DebugUtilities.WriteLine(" CloseDataRefresh()  ",ex);
            }
        }

        /// <summary>
        /// Метод открывает хелп
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            // Bound to HelpRequested in InitializeComponent, so pressing F1 on the form reaches
            // this handler.
            ConfigAppDomain.ShowHelp();
        }

       

        /// <summary>
        /// Метод запуска отображения немодальной формы
        /// </summary>
        /// <param name="commandData">Запускаемая комманда</param>
        public bool ShowDialogModless(Autodesk.Revit.UI.ExternalCommandData commandData, string CategorySelectedParameterXmlFile = "")
        {

            // Takes the same collection steps as the modal selection overload but never swaps in
            // the multi-configuration cache. The bool reports whether the browser was prepared,
            // and the form is not displayed here.
            List<ElementInfoCS> allElements = new List<ElementInfoCS>();

            HashSet<Autodesk.Revit.DB.ElementId> Categories = new HashSet<Autodesk.Revit.DB.ElementId>();
            HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

            foreach (Autodesk.Revit.DB.Element elem in commandData.Application.ActiveUIDocument.Selection.Elements)
            {
                if (elem != null && elem.Category != null)
                {
                    Categories.Add(elem.Category.Id);
                    selectedElements.Add(new ElementInfoCS(elem, true));
                }

            }


            List<Autodesk.Revit.DB.Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document);

            string CategorySelectedParameterXmlFile1 = string.Empty;
            if (!string.IsNullOrEmpty(CategorySelectedParameterXmlFile))
            {
                CategorySelectedParameterXmlFile1 = CategorySelectedParameterXmlFile;
            }


            if (!CheckCategories(Categories))
            {
                Utilities.Utilities.ShowText(Ac.Mui.Localization.GetString("messageCategoriesNotSupported"));
                return false;
            }


            // Same file-name rule as the modal overload: without FormController, a passed name is
            // replaced by one derived from the categories.
            if (FormController == null)
            {
                if (Categories.Count == 1)
                {
                    foreach (Autodesk.Revit.DB.Element elemn in commandData.Application.ActiveUIDocument.Selection.Elements)
                    {
                        CategorySelectedParameterXmlFile1 = "sp_" + elemn.Category.Name + ".xml";
                        this.selectedCategoriesName = elemn.Category.Name;
                        break;
                    }
                }
                else
                {
                    CategorySelectedParameterXmlFile1 = "sp_Default.xml";
                    this.selectedCategoriesName = "";
                }
            }
            else
            {
                string message = null;
                if (string.IsNullOrEmpty(CategorySelectedParameterXmlFile1))
                {
                    CategorySelectedParameterXmlFile1 = FormController.GetCategorySelectedParameterXmlFile(Categories, commandData.Application.ActiveUIDocument.Selection.Elements, ref selectedCategoriesName, ref message, commandData, CategoryIds);
                }

                if (CategorySelectedParameterXmlFile1 == null)
                {
                    if (message != null)
                    {
                        Utilities.Utilities.ShowText(message);
                    }

                    return false;
                }
                if (FormController.DefaultConfiguration != null)
                {
                    FormController.DefaultConfiguration.SetCategoryData(Categories);
                }
            }

            if (selectedCategoriesName == null)
            {
                selectedCategoriesName = "";
            }
            var groupOptions = this.GetAgregattedGroups(CategorySelectedParameterXmlFile1, false);


            ElementInfoControlerModify2 Controler = null;
            if (FormController == null)
            {
                Controler = new ElementInfoControlerModify2("grouping_" + CategorySelectedParameterXmlFile1, CategorySelectedParameterXmlFile1);
            }
            else
            {
                Controler = FormController;
                Controler.Init("grouping_" + CategorySelectedParameterXmlFile1, CategorySelectedParameterXmlFile1);
            }



            ElementFilter filter;
            ElementFilterSelected filterSelected;
            Controler.GetFilter(out filter, out filterSelected);
            foreach (Autodesk.Revit.DB.ElementId categoryid in Categories)
            {
                foreach (Autodesk.Revit.DB.Document oneDocument in allDocuments)
                {
                    Autodesk.Revit.DB.FilteredElementCollector allElementsFilter = new Autodesk.Revit.DB.FilteredElementCollector(oneDocument);
                    foreach (Autodesk.Revit.DB.Element oneElement in allElementsFilter.OfCategoryId(categoryid).WhereElementIsNotElementType())
                    {
                        ElementInfoCS elementCS = new ElementInfoCS(oneElement);
                        elementCS.InitalizeFieldsByGroups(oneElement, allDocuments, false, groupOptions);

                        // Elements from other documents are marked read-only, as in the modal
                        // path.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != oneDocument.PathName)
                        {
                            elementCS.ReadOnly = true;
                        }

                        allElements.Add(elementCS);
                    }
                }
            }


            return ShowDialog2Modless(commandData, allDocuments, allElements, selectedElements, CategorySelectedParameterXmlFile1);
        }

        /// <summary>
        /// Метод запуска отображения формы
        /// </summary>
        /// <param name="commandData">Запускаемая комманда</param>
        public bool ShowDialog2Modless(Autodesk.Revit.UI.ExternalCommandData commandData,
            List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            // Same sequence as ShowDialog2, but the browser's last Init argument is true. It
            // returns true after setting up the controllers and does not display the form.
            Ac.Gui.Forms.Progress.Show("Processing Data", true);
            Ac.Gui.Forms.Progress.ProgressMargue();

            this.commandData = commandData;
           
            elementBrowser.Init(categorySelectedParametersXmlFile);



            if (FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                elementBrowser.controler = FormController;
                if (elementBrowser.controler is ElementInfoControlerModify2)
                {
                    ((ElementInfoControlerModify2)elementBrowser.controler).Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }



            bool result = elementBrowser.Init(commandData, allDocuments, elements, selectedElements, CategoryIds, true, ref selectedCategoriesName, true);
            if (!result)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }

                return false;
            }

            if (!string.IsNullOrWhiteSpace(selectedCategoriesName))
            {
                this.Text = (this.Text) + formCaptionSeparator + selectedCategoriesName;
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }

            if (elementBrowser.controler is IModifyElementsController2 modifyElementsController)
            {
                modifyElementsController.InitController(ref elementBrowser);
            }

            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser);
            }

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.elementBrowser = new ElementBrowserModify2();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // elementBrowser
            // 
            this.elementBrowser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.elementBrowser.Location = new System.Drawing.Point(9, 9);
            this.elementBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.elementBrowser.Name = "elementBrowser";
            this.elementBrowser.Size = new System.Drawing.Size(898, 349);
            this.elementBrowser.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(84, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonAdjustView
            // 
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAdjustView.Location = new System.Drawing.Point(84, 3);
            this.buttonAdjustView.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.Size = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonAdjustView, 2, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(745, 326);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 29);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // MODIFY2_TEST
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(914, 377);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.elementBrowser);
            this.Name = "MODIFY2_TEST";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "MODIFY2_TEST";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MODIFY2_TEST_FormClosing);
            this.Load += new System.EventHandler(this.MODIFY2_TEST_Load);
            this.Shown += new System.EventHandler(this.MODIFY2_TEST_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

                    }
        public System.Windows.Forms.Button buttonAdjustView;
        public System.Windows.Forms.Button buttonCancel;
        public System.Windows.Forms.Button buttonOK;
        /// <summary>
        /// The panel is right-to-left, so column 0 (Cancel) is drawn rightmost and Adjust View, in
        /// column 2, leftmost.
        /// </summary>
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Public and passed by ref to InitController in the entry points, so a controller can
        /// replace the instance this field holds.
        /// </summary>
        public ElementBrowserModify2 elementBrowser;

        #endregion Windows Form Designer generated code
    }
}
