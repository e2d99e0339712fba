/*
 * Keynote entry holding a key, its note text and a parent entry, so entries can link into a tree;
 * the constructor stores all three.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.KeyNotes
{
    public class KeyNote
    {
        public String Key;
        public String Note;
        public KeyNote Parent;

        public KeyNote(String key, String note, KeyNote parent)
        {
            Key = key;
            Note = note;
            Parent = parent;
        }
    }
}
