using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    /// <summary>
    /// Project parameters made from shared parameters: the definitions are kept in a shared parameter
    /// file (in the user's settings folder unless a rooted path is given) under a group, and bound to
    /// the definitions' categories in the document. The outcome of the latest call is kept in the
    /// static lists and texts below.
    /// </summary>
    public class SharedParameters
    {
        public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";

        /// <summary>
        /// A parameter to create: its name, type, categories and parameter group; Visible false hides
        /// it from the user (data the add-in keeps on elements); TypeParameter binds it to the
        /// categories' types instead of their instances.
        /// </summary>
        public class Definition
        {
            public Definition(string name, ParameterType parameterType, CategorySet categories, BuiltInParameterGroup parameterGroup)
                : this(name, parameterType, categories, parameterGroup, true, false)
            {
            }

            public Definition(string name, ParameterType parameterType, CategorySet categories, bool visible)
                : this(name, parameterType, categories, BuiltInParameterGroup.INVALID, visible, false)
            {
            }

            public Definition(string name, ParameterType parameterType, CategorySet categories, BuiltInParameterGroup parameterGroup, bool visible, bool typeParameter)
            {
                Name = name;
                ParameterType = parameterType;
                Categories = categories ?? new CategorySet();
                ParameterGroup = parameterGroup;
                Visible = visible;
                TypeParameter = typeParameter;
            }

            public string Name { get; private set; }
            public ParameterType ParameterType { get; private set; }
            public CategorySet Categories { get; private set; }
            public BuiltInParameterGroup ParameterGroup { get; private set; }
            public bool Visible { get; private set; }
            public bool TypeParameter { get; private set; }
        }

        private static List<string> createdParametersList = new List<string>();
        private static List<string> existingParametersList = new List<string>();
        private static List<string> notCreatedParameters = new List<string>();

        /// <summary>The names created by the latest call, one a line.</summary>
        public static string CreatedParameters
        {
            get { return ToLines(createdParametersList); }
        }

        /// <summary>The names the latest call found already in the project, one a line.</summary>
        public static string ExistingParameters
        {
            get { return ToLines(existingParametersList); }
        }

        public static List<string> ExistingParametersList
        {
            get { return existingParametersList; }
        }

        /// <summary>The names that are not in the project after the latest call.</summary>
        public static List<string> NotCreatedParameters
        {
            get { return notCreatedParameters; }
        }

        /// <summary>
        /// Creates the definitions that are not yet bound in the document: each is taken from the shared
        /// parameter file (any group) or added to its group there, then bound to its categories. A
        /// parameter that is already bound counts as existing; with addCategories its binding gets the
        /// categories it lacks. showMessages reports the outcome in a message box. Opens a transaction
        /// when the caller has none.
        /// </summary>
        public static void CreateSharedParametersNew(Document document, string sharedFile, string group,
            Dictionary<string, Definition> definitions, bool showMessages, bool addCategories)
        {
            Proceed(document, sharedFile, group, definitions, showMessages, addCategories, true);
        }

        /// <summary>
        /// Sorts the definitions into ExistingParametersList and NotCreatedParameters without changing
        /// anything. With addCategories a parameter bound without all of its categories counts as not
        /// created.
        /// </summary>
        public static void CheckSharedParameters(Document document, string sharedFile, string group,
            Dictionary<string, Definition> definitions, bool showMessages, bool addCategories)
        {
            Proceed(document, sharedFile, group, definitions, showMessages, addCategories, false);
        }

        /// <summary>The bound definition of that name and its categories, or null.</summary>
        public static Autodesk.Revit.DB.Definition GetParametersDefinition(BindingMap bindingMap, string name, out CategorySet categories)
        {
            categories = null;
            DefinitionBindingMapIterator it = bindingMap.ForwardIterator();
            while (it.MoveNext())
            {
                if (it.Key != null && it.Key.Name == name)
                {
                    ElementBinding binding = it.Current as ElementBinding;
                    categories = binding == null ? new CategorySet() : binding.Categories;
                    return it.Key;
                }
            }
            return null;
        }

        private static string ToLines(List<string> names)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string name in names)
            {
                sb.Append(name).Append("\n");
            }
            return sb.ToString();
        }

        private static List<Category> MissingCategories(CategorySet bound, CategorySet wanted)
        {
            List<Category> missing = new List<Category>();
            foreach (Category c in wanted)
            {
                if (c != null && (bound == null || !bound.Cast<Category>().Any(b => b != null && b.Id.IntegerValue == c.Id.IntegerValue)))
                {
                    missing.Add(c);
                }
            }
            return missing;
        }

        private static void Proceed(Document document, string sharedFile, string group,
            Dictionary<string, Definition> definitions, bool showMessages, bool addCategories, bool create)
        {
            createdParametersList = new List<string>();
            existingParametersList = new List<string>();
            notCreatedParameters = new List<string>();
            if (document == null || definitions == null || definitions.Count == 0)
            {
                return;
            }

            Transaction transaction = null;
            Autodesk.Revit.ApplicationServices.Application application = document.Application;
            string oldSharedFile = application.SharedParametersFilename;
            try
            {
                DefinitionFile file = null;
                if (create)
                {
                    string path = ApplicationData.GetFilePath(sharedFile);
                    if (!File.Exists(path))
                    {
                        File.WriteAllText(path, "", Encoding.Unicode);
                    }
                    application.SharedParametersFilename = path;
                    file = application.OpenSharedParameterFile();
                    if (file == null)
                    {
                        throw new InvalidDataException("The shared parameter file cannot be read: " + path);
                    }
                    if (!document.IsModifiable)
                    {
                        transaction = new Transaction(document, "Shared parameters");
                        transaction.Start();
                    }
                }

                foreach (Definition definition in definitions.Values)
                {
                    CategorySet bound;
                    Autodesk.Revit.DB.Definition existing = GetParametersDefinition(document.ParameterBindings, definition.Name, out bound);
                    List<Category> missing = existing == null ? null : MissingCategories(bound, definition.Categories);
                    if (existing != null && (!addCategories || missing.Count == 0))
                    {
                        existingParametersList.Add(definition.Name);
                    }
                    else if (!create)
                    {
                        notCreatedParameters.Add(definition.Name);
                    }
                    else if (existing != null)
                    {
                        // Bound, but not to all the categories asked for: the binding is widened.
                        ElementBinding binding = (ElementBinding)document.ParameterBindings.get_Item(existing);
                        foreach (Category c in missing)
                        {
                            binding.Categories.Insert(c);
                        }
                        document.ParameterBindings.ReInsert(existing, binding);
                        existingParametersList.Add(definition.Name);
                    }
                    else
                    {
                        try
                        {
                            Autodesk.Revit.DB.Definition external = FindOrCreate(file, group, definition);
                            ElementBinding binding = definition.TypeParameter
                                ? (ElementBinding)application.Create.NewTypeBinding(definition.Categories)
                                : application.Create.NewInstanceBinding(definition.Categories);
                            if (document.ParameterBindings.Insert(external, binding, definition.ParameterGroup))
                            {
                                createdParametersList.Add(definition.Name);
                            }
                            else
                            {
                                notCreatedParameters.Add(definition.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(" SharedParameters " + definition.Name, ex);
                            notCreatedParameters.Add(definition.Name);
                        }
                    }
                }

                if (transaction != null)
                {
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SharedParameters.CreateSharedParametersNew ", ex);
                if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                {
                    transaction.RollBack();
                }
                if (showMessages)
                {
                    MessageBox.Show(ex.Message, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }
            finally
            {
                application.SharedParametersFilename = oldSharedFile;
            }

            if (showMessages)
            {
                string message = string.Format(Ac.Mui.Localization.GetString("messageSharedParametersCreatedNew"), createdParametersList.Count == 0 ? " - \n" : CreatedParameters)
                    + "\n" + string.Format(Ac.Mui.Localization.GetString("messageSharedParametersExist"), existingParametersList.Count == 0 ? " - \n" : ExistingParameters);
                if (notCreatedParameters.Count > 0)
                {
                    message += "\n" + string.Format(Ac.Mui.Localization.GetString("messageSharedParametersNotCreated"), ToLines(notCreatedParameters));
                }
                MessageBox.Show(message, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>The file's definition of that name in any group, else a new one in the group (made if missing).</summary>
        private static Autodesk.Revit.DB.Definition FindOrCreate(DefinitionFile file, string group, Definition definition)
        {
            foreach (DefinitionGroup g in file.Groups)
            {
                Autodesk.Revit.DB.Definition d = g.Definitions.get_Item(definition.Name);
                if (d != null)
                {
                    return d;
                }
            }
            string groupName = string.IsNullOrEmpty(group) ? "General Parameters" : group;
            DefinitionGroup definitionGroup = file.Groups.get_Item(groupName) ?? file.Groups.Create(groupName);
            return definitionGroup.Definitions.Create(definition.Name, definition.ParameterType, definition.Visible);
        }
    }
}
