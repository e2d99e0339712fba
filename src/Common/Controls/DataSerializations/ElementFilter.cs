/*
 * Keeps the field and group definitions of one filter and saves or restores the user's choice
 * among them as XML. ElementFilter reads the items of two ListViews, whose Tag values must be
 * strings, into an ElementFilterSelected. It writes the checked items through ApplicationData
 * under SerializationName, or every item under "all_" plus that name, and the Deserialize methods
 * read those same two keys back. ElementFilterSelected is the stored shape, and its static helpers
 * read and rewrite such a file by full path through Serializer. Load only sets SerializationName,
 * so Fields and Groups must be assigned before GetField or GetGroup run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations
{
    public class ElementFilter
    {
        /// <summary>
        /// Storage key for ApplicationData; the full-list file uses the same key prefixed with
        /// "all_".
        /// </summary>
        public string SerializationName;
        public List<Field> Fields;
        public List<Group> Groups;

        /// <summary>
        /// XmlSerializer skips this member because of XmlIgnore, so it is not written out with the
        /// filter.
        /// </summary>
        [XmlIgnore]
        public ElementFilterSelected Selection;

        public void Save()
        {
        }

        public static ElementFilter Load(string filename)
        {
            ElementFilter obj = new ElementFilter();
            obj.SerializationName = filename;
            return obj;
        }

        /// <summary>
        /// Linear scan that returns the first field whose Name equals name exactly (ordinal,
        /// case-sensitive), or null when none does; Fields must not be null or the foreach throws.
        /// </summary>
        public Field GetField(string name)
        {
            foreach (Field field in Fields)
            {
                if (field.Name == name) return field;
            }

            return null;
        }

        /// <summary>
        /// Same first-match lookup over Groups; returns null when no Name matches.
        /// </summary>
        public Group GetGroup(string name)
        {
            foreach (Group group in Groups)
            {
                if (group.Name == name) return group;
            }

            return null;
        }

        /// <summary>
        /// Any exception while reading is logged and swallowed, so the caller gets null and must
        /// handle that case.
        /// </summary>
        public ElementFilterSelected DeserializeSelected()
        {
            try
            {
                ElementFilterSelected result = (ElementFilterSelected)ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SerializationName);
                return result;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" DeserializeSelected()  ", exc);
            }
            return null;
        }

        /// <summary>
        /// Unlike DeserializeSelected, this has no catch, so read errors reach the caller.
        /// </summary>
        public ElementFilterSelected DeserializeAllFields()
        {
            ElementFilterSelected result = (ElementFilterSelected)ApplicationData.DeserializeXml(typeof(ElementFilterSelected), "all_" + SerializationName);
            return result;
        }

        /// <summary>
        /// Fields and Indexes are filled in step, so Indexes[n] is the ListView position of
        /// Fields[n]. For example, with items 0, 1 and 2 and only 0 and 2 checked, Fields holds
        /// those two tags and Indexes is [0, 2]. Groups keep no positions.
        /// </summary>
        public void SerializeSelected(ListView listViewFields, ListView listViewGroups)
        {
            ElementFilterSelected filterSelected = new ElementFilterSelected();

            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();
            filterSelected.Indexes = new List<int>();

            foreach (ListViewItem item in listViewFields.Items)
            {
                if (item.Checked)
                {
                    filterSelected.Fields.Add((string)item.Tag);
                    filterSelected.Indexes.Add(item.Index);
                }
            }

            foreach (ListViewItem item in listViewGroups.Items)
            {
                if (item.Checked)
                {
                    filterSelected.Groups.Add((string)item.Tag);
                }
            }
            // Replaces whatever selection was stored under this filter's key.
            ApplicationData.SerializeXml(filterSelected, SerializationName);
        }

        /// <summary>
        /// Writes a selection built by the caller to the same key as the ListView overload,
        /// replacing what was stored.
        /// </summary>
        public void SerializeSelected(ElementFilterSelected filterSelected)
        {
            ApplicationData.SerializeXml(filterSelected, SerializationName);
        }

        /// <summary>
        /// Records every item whether it is checked or not; Indexes stays null in this file.
        /// </summary>
        public void SerializeAllFields(ListView listViewFields, ListView listViewGroups)
        {
            ElementFilterSelected filterSelected = new ElementFilterSelected();

            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();

            foreach (ListViewItem item in listViewFields.Items)
            {
                filterSelected.Fields.Add((string)item.Tag);
            }

            foreach (ListViewItem item in listViewGroups.Items)
            {
                filterSelected.Groups.Add((string)item.Tag);
            }
            ApplicationData.SerializeXml(filterSelected, "all_" + SerializationName);
        }
    }

    /// <summary>
    /// Stored form of a user's choice, read back by ElementFilter and by the static helpers below.
    /// </summary>
    public class ElementFilterSelected
    {
        public string ConfigurationName;
        public List<string> Fields;   // User's selected fields
        public List<string> Groups;   // User's selected groups
        public List<int> Indexes; // Indexes of the user's selected fields

        /// <summary>
        /// Read-modify-write of one file. If the file does not deserialize to
        /// ElementFilterSelected, the as-cast yields null and the assignment throws before anything
        /// is written; the exception is then logged.
        /// </summary>
        public static void SetConfigurationName(string fullFileName, string configurationName)
        {
            try
            {
                ElementFilterSelected filterSelected = Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName) as ElementFilterSelected;
                filterSelected.ConfigurationName = configurationName;
                Serializer.SerializeXml(filterSelected, fullFileName);
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  ", exc);
            }
        }

        /// <summary>
        /// Returns null both when reading throws (the exception is logged) and when the serializer
        /// yields null.
        /// </summary>
        public static ElementFilterSelected DeserializeXml(string fullFileName)
        {
            try
            {
                object obj = Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName);
                if (obj != null)
                {
                    ElementFilterSelected filterSelected = obj as ElementFilterSelected;
                    return filterSelected;
                }
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" DeserializeXml(string fullFileName)  ", exc);
            }
            return null;
        }
    }
}
