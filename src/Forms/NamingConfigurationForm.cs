/*
 * Lets the user choose how new types are named, either the default size-based name or name +
 * separator + suffix, and saves the choice per category. Initialize must run before the form is
 * shown: it stores the category id that NamingFile uses to pick the windows or doors file, loads
 * the stored naming, and fills the controls. UpdatePreview keeps the text boxes' enabled state and
 * the preview label in line with the checkbox. buttonOK_Click validates the input, sets ntnReturn,
 * and writes it to the same file. With any other category id nothing is read or written.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using Form = System.Windows.Forms.Form;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms
{
    /// <summary>
    /// Sets how the types made by a replace with "Keep old dimensions" are named: by size (the
    /// default, e.g. "1200x1500") or as name + separator + suffix, the suffix counting on (1, 2, ...;
    /// a, b, ...; A, B, ...). The choice is kept in the windows' or doors' naming file.
    /// </summary>
    public partial class NamingConfigurationForm : Form
    {
        /// <summary>
        /// Appended to both sizes in the default preview; for example, unit "mm" shows
        /// "1200mmx1500mm".
        /// </summary>
        private string _unit = string.Empty;
        private FamilySymbol _familySymbol;
        private int _categoryId;

        /// <summary>The naming chosen with OK; null after Cancel.</summary>
        public NewTypeNaming ntnReturn;

        public NamingConfigurationForm()
        {
            InitializeComponent();
            if (!this.DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }
        }

        public void Initialize(string unit, FamilySymbol familySymbol, int categoryId)
        {
            _unit = unit ?? string.Empty;
            _familySymbol = familySymbol;
            _categoryId = categoryId;

            NewTypeNaming stored = null;
            if (NamingFile != null)
            {
                stored = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), NamingFile);
            }
            // A missing file and the stored default marker both select default naming. The text
            // boxes still get starting values, so unticking the box shows a usable custom name
            // such as "Window-a" for a family named "Window".
            if (stored == null || stored.Name == TypeNamingXML.DefaultString)
            {
                checkBoxDefaultNaming.Checked = true;
                textBoxName.Text = familySymbol != null ? familySymbol.Family.Name : string.Empty;
                textBoxSeparator.Text = "-";
                textBoxSuffix.Text = "a";
            }
            else
            {
                checkBoxDefaultNaming.Checked = false;
                textBoxName.Text = stored.Name;
                textBoxSeparator.Text = stored.Separator;
                textBoxSuffix.Text = stored.Suffix;
            }
            // Runs after the checkbox is set, so the text boxes are enabled only for custom
            // naming.
            UpdatePreview();
        }

        private string NamingFile
        {
            get
            {
                if (_categoryId == (int)BuiltInCategory.OST_Windows) return TypeNamingXML.WindowsTypeNamingFile;
                if (_categoryId == (int)BuiltInCategory.OST_Doors) return TypeNamingXML.DoorsTypeNamingFile;
                return null;
            }
        }

        private void UpdatePreview()
        {
            bool custom = !checkBoxDefaultNaming.Checked;
            textBoxName.Enabled = custom;
            textBoxSeparator.Enabled = custom;
            textBoxSuffix.Enabled = custom;
            labelPreview.Text = custom ? textBoxName.Text + textBoxSeparator.Text + textBoxSuffix.Text
                : "1200" + _unit + "x" + "1500" + _unit;
        }

        private void control_Changed(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        /// <summary>A suffix is a whole number or letters of one case.</summary>
        private static bool IsValidSuffix(string suffix)
        {
            int number;
            // int.TryParse also accepts a sign, so "-1" parses and is rejected by the check below,
            // while "12" is valid.
            if (int.TryParse(suffix, out number))
            {
                return number >= 0;
            }
            if (suffix.Length == 0)
            {
                return false;
            }
            foreach (char c in suffix)
            {
                // The test c > 'z' rejects letters beyond ASCII, such as accented ones. Mixed case
                // such as "aB" fails the final case check.
                if (!char.IsLetter(c) || c > 'z') return false;
            }
            return IsLower(suffix) || IsUpper(suffix);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (checkBoxDefaultNaming.Checked)
            {
                // The default choice writes the marker into all three fields; Initialize checks
                // only Name.
                ntnReturn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
            }
            else
            {
                // The name is trimmed only for this check and is saved as typed. The separator may
                // be empty.
                if (textBoxName.Text.Trim().Length == 0 || !IsValidSuffix(textBoxSuffix.Text))
                {
                    MessageBoxUtilities.ShowMessage("messageTypeNamingNotValid", MessageBoxIcon.Information);
                    // Returning here leaves the form open and ntnReturn unchanged, so the user can
                    // correct the input.
                    return;
                }
                ntnReturn = new NewTypeNaming(textBoxName.Text, textBoxSeparator.Text, textBoxSuffix.Text);
            }
            // The choice is saved only for windows and doors; for other categories it is only
            // returned.
            if (NamingFile != null)
            {
                ApplicationData.SerializeXml(ntnReturn, NamingFile);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            ntnReturn = null;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public static bool IsLower(string value)
        {
            return StringUtilities.IsLower(value);
        }

        public static bool IsUpper(string value)
        {
            return StringUtilities.IsUpper(value);
        }

        public static int LetterToNumber(string letters)
        {
            return StringUtilities.LetterToNumber(letters);
        }

        public static int LetterToNumberLower(string letters)
        {
            return StringUtilities.LetterToNumberLower(letters);
        }

        /// <summary>The inverse of LetterToNumber: 1 = "A", 26 = "Z", 27 = "AA", 28 = "AB".</summary>
        public static string NumberToLetter(int number)
        {
            string letters = string.Empty;
            while (number > 0)
            {
                // Bijective base 26 has no zero digit, hence the subtraction of 1. Tracing 28:
                // rest 1 gives "B" and number becomes 1; rest 0 gives "A" and number becomes 0, so
                // the result is "AB". A number of 0 or less gives an empty string.
                int rest = (number - 1) % 26;
                letters = (char)('A' + rest) + letters;
                number = (number - 1) / 26;
            }
            return letters;
        }

        /// <summary>As NumberToLetter, in lower case: 28 = "ab".</summary>
        public static string NumberToLetterLower(int number)
        {
            // Uses the invariant culture, so the result does not depend on the user's locale.
            return NumberToLetter(number).ToLowerInvariant();
        }
    }
}
