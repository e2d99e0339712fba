// Stand-in for Revit's API: shared parameter files (Application.SharedParametersFilename,
// OpenSharedParameterFile), their groups and external definitions. The file is Revit's tab-separated text
// (written as UTF-16, as Revit does); creating a group or a definition rewrites it at once:
//   *META VERSION MINVERSION / META 2 1
//   *GROUP ID NAME / GROUP 1 name
//   *PARAM GUID NAME DATATYPE DATACATEGORY GROUP VISIBLE / PARAM guid name LENGTH  1 1
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public string SharedParametersFilename { get; set; }

        /// <summary>The shared parameter file, or null when none is set or it cannot be read.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename)) return null;
            try
            {
                return DefinitionFile.Read(SharedParametersFilename);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ParameterType type, Guid guid, DefinitionGroup owner, bool visible) : base(name, type)
        {
            GUID = guid;
            OwnerGroup = owner;
            Visible = visible;
        }

        public Guid GUID { get; private set; }
        public DefinitionGroup OwnerGroup { get; private set; }
        public bool Visible { get; private set; }
    }

    public class DefinitionFile : APIObject
    {
        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
        }

        public string Filename { get; private set; }
        public DefinitionGroups Groups { get; private set; }

        private static readonly Dictionary<ParameterType, string> DataTypes = new Dictionary<ParameterType, string>
        {
            { ParameterType.HVACAirflow, "HVAC_AIR_FLOW" },
            { ParameterType.HVACHeatingLoad, "HVAC_HEATING_LOAD" },
            { ParameterType.HVACPressure, "HVAC_PRESSURE" },
            { ParameterType.HVACTemperature, "HVAC_TEMPERATURE" },
            { ParameterType.HVACVelocity, "HVAC_VELOCITY" },
        };

        private static string DataType(ParameterType type)
        {
            string s;
            return DataTypes.TryGetValue(type, out s) ? s : type.ToString().ToUpperInvariant();
        }

        private static ParameterType ParseDataType(string s)
        {
            foreach (ParameterType t in Enum.GetValues(typeof(ParameterType)))
            {
                if (DataType(t) == s) return t;
            }
            return ParameterType.Invalid;
        }

        internal static DefinitionFile Read(string filename)
        {
            DefinitionFile file = new DefinitionFile(filename);
            Dictionary<string, DefinitionGroup> byId = new Dictionary<string, DefinitionGroup>();
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length >= 3)
                {
                    DefinitionGroup g = new DefinitionGroup(file, f[2]);
                    file.Groups.items.Add(g);
                    byId[f[1]] = g;
                }
                else if (f[0] == "PARAM" && f.Length >= 6)
                {
                    DefinitionGroup g;
                    if (!byId.TryGetValue(f[5], out g)) throw new FormatException("A parameter names an unknown group: " + f[5]);
                    bool visible = f.Length < 7 || f[6] != "0";
                    g.Definitions.items.Add(new ExternalDefinition(f[2], ParseDataType(f[3]), new Guid(f[1]), g, visible));
                }
            }
            return file;
        }

        internal void Write()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("# This is a Revit shared parameter file.\r\n# Do not edit manually.\r\n");
            sb.Append("*META\tVERSION\tMINVERSION\r\nMETA\t2\t1\r\n");
            sb.Append("*GROUP\tID\tNAME\r\n");
            for (int i = 0; i < Groups.items.Count; i++) sb.Append("GROUP\t" + (i + 1) + "\t" + Groups.items[i].Name + "\r\n");
            sb.Append("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\r\n");
            for (int i = 0; i < Groups.items.Count; i++)
            {
                foreach (ExternalDefinition d in Groups.items[i].Definitions.items)
                {
                    sb.Append(string.Join("\t", "PARAM", d.GUID.ToString("D"), d.Name, DataType(d.ParameterType), "",
                        (i + 1).ToString(CultureInfo.InvariantCulture), d.Visible ? "1" : "0") + "\r\n");
                }
            }
            File.WriteAllText(Filename, sb.ToString(), Encoding.Unicode);
        }
    }

    public class DefinitionGroups : APIObject, IEnumerable
    {
        private readonly DefinitionFile file;
        internal readonly List<DefinitionGroup> items = new List<DefinitionGroup>();

        internal DefinitionGroups(DefinitionFile file)
        {
            this.file = file;
        }

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }

        public DefinitionGroup get_Item(string name)
        {
            return items.FirstOrDefault(g => g.Name == name);
        }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public DefinitionGroup this[string name] { get { return get_Item(name); } }

        /// <summary>Adds a group to the file; a group of that name already there is an error.</summary>
        public DefinitionGroup Create(string name)
        {
            if (string.IsNullOrEmpty(name) || get_Item(name) != null) throw new Autodesk.Revit.Exceptions.ArgumentException("The group name is empty or already used: " + name);
            DefinitionGroup g = new DefinitionGroup(file, name);
            items.Add(g);
            file.Write();
            return g;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class DefinitionGroup : APIObject
    {
        internal DefinitionGroup(DefinitionFile file, string name)
        {
            Name = name;
            Definitions = new Definitions(file, this);
        }

        public string Name { get; private set; }
        public Definitions Definitions { get; private set; }
    }

    public class Definitions : APIObject, IEnumerable
    {
        private readonly DefinitionFile file;
        private readonly DefinitionGroup group;
        internal readonly List<ExternalDefinition> items = new List<ExternalDefinition>();

        internal Definitions(DefinitionFile file, DefinitionGroup group)
        {
            this.file = file;
            this.group = group;
        }

        public int Size { get { return items.Count; } }
        public bool IsEmpty { get { return items.Count == 0; } }

        public Definition get_Item(string name)
        {
            return items.FirstOrDefault(d => d.Name == name);
        }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public Definition this[string name] { get { return get_Item(name); } }

        public Definition Create(string name, ParameterType type)
        {
            return Create(name, type, true);
        }

        /// <summary>Adds a definition with a new GUID to the group and the file.</summary>
        public Definition Create(string name, ParameterType type, bool visible)
        {
            if (string.IsNullOrEmpty(name) || get_Item(name) != null) throw new Autodesk.Revit.Exceptions.ArgumentException("The parameter name is empty or already used: " + name);
            ExternalDefinition d = new ExternalDefinition(name, type, Guid.NewGuid(), group, visible);
            items.Add(d);
            file.Write();
            return d;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
