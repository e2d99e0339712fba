using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    /// <summary>
    /// The keynote picker: the keynote table of the folder (tab-separated key, text and parent key
    /// per line) as a tree, narrowed to the given keys (';'-list; an entry counts when it or one of
    /// its parents has such a key) and search strings (';'-list, found in the key or the text).
    /// Entries that pass are shown with their parents; the first one is selected. OK needs a
    /// selected keynote.
    /// </summary>
    public partial class frmMain : Form
    {
        private readonly List<KeyNote> _keyNotes;
        // Kept at OK: under Mono the tree's selection is gone once ShowDialog has returned.
        private KeyNote _chosenKeyNote;

        public frmMain(string keys, string searchKeys, string path)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }

            _keyNotes = ReadKeyNotes(KeyNoteMain.GetKeyNotesPath(path));
            textBoxKeys.Text = keys ?? "";
            textBoxSearch.Text = searchKeys ?? "";
            FillTree();
            textBoxKeys.TextChanged += textBoxFilter_TextChanged;
            textBoxSearch.TextChanged += textBoxFilter_TextChanged;
        }

        public KeyNote GetSelectedKeyNote()
        {
            return _chosenKeyNote ?? (treeViewKeyNotes.SelectedNode == null ? null : treeViewKeyNotes.SelectedNode.Tag as KeyNote);
        }

        /// <summary>
        /// The table's entries; a parent key that no line defines leaves the entry at the top. A
        /// missing file gives no entries.
        /// </summary>
        public static List<KeyNote> ReadKeyNotes(string fileName)
        {
            List<KeyNote> keyNotes = new List<KeyNote>();
            if (!File.Exists(fileName))
            {
                return keyNotes;
            }
            Dictionary<KeyNote, string> parentKeys = new Dictionary<KeyNote, string>();
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] columns = line.Split('\t');
                string key = columns[0].Trim();
                if (key.Length == 0)
                {
                    continue;
                }
                KeyNote keyNote = new KeyNote(key, columns.Length > 1 ? columns[1].Trim() : "", null);
                keyNotes.Add(keyNote);
                if (columns.Length > 2 && columns[2].Trim().Length > 0)
                {
                    parentKeys[keyNote] = columns[2].Trim();
                }
            }
            Dictionary<string, KeyNote> byKey = new Dictionary<string, KeyNote>();
            foreach (KeyNote keyNote in keyNotes)
            {
                if (!byKey.ContainsKey(keyNote.Key))
                {
                    byKey.Add(keyNote.Key, keyNote);
                }
            }
            foreach (KeyValuePair<KeyNote, string> pair in parentKeys)
            {
                KeyNote parent;
                if (byKey.TryGetValue(pair.Value, out parent) && parent != pair.Key)
                {
                    pair.Key.Parent = parent;
                }
            }
            return keyNotes;
        }

        private static List<string> SplitList(string text)
        {
            return text.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        private static IEnumerable<KeyNote> SelfAndParents(KeyNote keyNote)
        {
            // The visited set stops at a parent loop in the table.
            HashSet<KeyNote> visited = new HashSet<KeyNote>();
            for (KeyNote k = keyNote; k != null && visited.Add(k); k = k.Parent)
            {
                yield return k;
            }
        }

        private bool Passes(KeyNote keyNote, List<string> keys, List<string> searchStrings)
        {
            if (keys.Count > 0 && !SelfAndParents(keyNote).Any(k => keys.Contains(k.Key)))
            {
                return false;
            }
            return searchStrings.Count == 0 || searchStrings.Any(s =>
                keyNote.Key.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0 || keyNote.Note.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void FillTree()
        {
            List<string> keys = SplitList(textBoxKeys.Text);
            List<string> searchStrings = SplitList(textBoxSearch.Text);
            List<KeyNote> passing = _keyNotes.Where(k => Passes(k, keys, searchStrings)).ToList();
            HashSet<KeyNote> shown = new HashSet<KeyNote>(passing.SelectMany(SelfAndParents));

            treeViewKeyNotes.BeginUpdate();
            treeViewKeyNotes.Nodes.Clear();
            Dictionary<KeyNote, TreeNode> nodes = new Dictionary<KeyNote, TreeNode>();
            foreach (KeyNote keyNote in _keyNotes.Where(shown.Contains))
            {
                AddNode(keyNote, shown, nodes);
            }
            treeViewKeyNotes.ExpandAll();
            treeViewKeyNotes.EndUpdate();
            treeViewKeyNotes.SelectedNode = passing.Count > 0 ? nodes[passing[0]] : null;
        }

        private TreeNode AddNode(KeyNote keyNote, HashSet<KeyNote> shown, Dictionary<KeyNote, TreeNode> nodes)
        {
            TreeNode node;
            if (nodes.TryGetValue(keyNote, out node))
            {
                return node;
            }
            node = new TreeNode(keyNote.Key + "  " + keyNote.Note) { Tag = keyNote };
            nodes.Add(keyNote, node);
            KeyNote parent = keyNote.Parent;
            if (parent != null && shown.Contains(parent) && !SelfAndParents(parent).Contains(keyNote))
            {
                AddNode(parent, shown, nodes).Nodes.Add(node);
            }
            else
            {
                treeViewKeyNotes.Nodes.Add(node);
            }
            return node;
        }

        private void textBoxFilter_TextChanged(object sender, EventArgs e)
        {
            FillTree();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            _chosenKeyNote = GetSelectedKeyNote();
            if (_chosenKeyNote == null)
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messageSelectKeynote"), this.Text);
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
