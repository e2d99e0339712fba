using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MSProject
{
    /// <summary>
    /// A task of the MSPDI file (its elements in the schema's order) that also knows its child tasks
    /// and its phase while the task tree is built; those two are not written.
    /// </summary>
    [XmlType("ProjectTask", AnonymousType = true, Namespace = Project.MspdiNamespace)]
    public class ProjectTaskNode
    {
        private readonly List<ProjectTaskNode> childNodes = new List<ProjectTaskNode>();

        [XmlElement(DataType = "integer")]
        public string UID;

        [XmlElement(DataType = "integer")]
        public string ID;

        public string Name;

        public int IsNull;

        [XmlIgnore]
        public bool IsNullSpecified;

        [XmlElement(DataType = "integer")]
        public string OutlineLevel;

        public float FixedCost;

        [XmlIgnore]
        public bool FixedCostSpecified;

        public ProjectTaskFixedCostAccrual FixedCostAccrual;

        [XmlIgnore]
        public bool FixedCostAccrualSpecified;

        [XmlElement(DataType = "duration")]
        public string RemainingDuration;

        public decimal Cost;

        [XmlIgnore]
        public bool CostSpecified;

        public decimal RemainingCost;

        [XmlIgnore]
        public bool RemainingCostSpecified;

        [XmlElement("PredecessorLink")]
        public ProjectTaskPredecessorLink[] PredecessorLink;

        [XmlIgnore]
        public List<ProjectTaskNode> ChildNodes
        {
            get { return childNodes; }
        }

        [XmlIgnore]
        public int Phase;

        public void AddChild(ProjectTaskNode child)
        {
            childNodes.Add(child);
        }
    }
}
