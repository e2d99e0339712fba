using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MSProject
{
    /// <summary>
    /// The root of a Microsoft Project XML (MSPDI) file, as far as the export fills it: the
    /// calendars and the tasks.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Project.MspdiNamespace)]
    [XmlRoot(Namespace = Project.MspdiNamespace, IsNullable = false)]
    public class Project
    {
        public const string MspdiNamespace = "http://schemas.microsoft.com/project";

        [XmlArrayItem("Calendar", IsNullable = false)]
        public ProjectCalendar[] Calendars;

        [XmlArrayItem("Task", IsNullable = false)]
        public ProjectTaskNode[] Tasks;
    }

    /// <summary>
    /// A calendar of the project.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Project.MspdiNamespace)]
    public class ProjectCalendar
    {
        [XmlElement(DataType = "integer")]
        public string UID;

        public string Name;

        public int IsBaseCalendar;

        [XmlIgnore]
        public bool IsBaseCalendarSpecified;
    }

    /// <summary>
    /// How a task's fixed cost accrues: 1 at the start, 2 at the end, 3 prorated.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Project.MspdiNamespace)]
    public enum ProjectTaskFixedCostAccrual
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
    }

    /// <summary>
    /// A link from a task to the task that must come before it.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Project.MspdiNamespace)]
    public class ProjectTaskPredecessorLink
    {
        [XmlElement(DataType = "integer")]
        public string PredecessorUID;
    }
}
