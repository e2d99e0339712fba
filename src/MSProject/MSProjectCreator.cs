/*
 * Turns the rows of a DataTable into a project of tasks and writes it out as XML. Create groups
 * the rows into a task tree using the columns named in levels, collecting the tasks of each phase
 * along the way. It then numbers the tree depth-first, links every task to all tasks of the
 * preceding phase, and adds one default calendar. WriteToXML serializes the project built by the
 * last Create call, so Create must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Globalization;
using System.Threading;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.MSProject;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MSProject
{
    public class MSProjectCreator
    {
        private DataTable dt;
        /// <summary>
        /// Each entry names the column for one outline level, top level first; an entry containing
        /// '+' joins several columns.
        /// </summary>
        private string[] levels;
        /// <summary>
        /// Running task counter shared by the recursive BuildFlatTree calls; Create resets it to 1
        /// before numbering.
        /// </summary>
        private int id;
        private Project p;

        public MSProjectCreator(DataTable dt, string[] levels)
        {
            this.dt = dt;
            this.levels = levels;
        }

        /// <summary>
        /// Returns the row value of a single column, or, for a '+' list, the values of each listed
        /// column joined by single spaces. For example, index 'A+B' with values 'X' and 'Y' gives
        /// 'X Y'.
        /// </summary>
        private string GetNode(DataRow dr, string index)
        {
            if(index.IndexOf('+') < 0)
            {
                return dr[index].ToString();
            }

            string[] indexes = index.Split('+');
            string res = "";
            foreach(string i in indexes)
            {
                if(res.Length > 0)
                {
                    res += " ";
                }

                res += dr[i].ToString();
            }

            return res;
        }

        private List<ProjectTaskNode> BuildTreeAndPhases(Dictionary<int, List<ProjectTaskNode>> phaseList, List<int> phases)
        {
            Dictionary<string, ProjectTaskNode> dict = new Dictionary<string, ProjectTaskNode>();
            List<ProjectTaskNode> tree = new List<ProjectTaskNode>();

            foreach(DataRow dr in dt.Rows)
            {
                string key = null;

                double hours;
                // Duration is read as hours and converted to whole minutes, truncated: 1.5 gives
                // 90, while 0.01 gives 0 and the row is dropped. Text that does not parse also
                // counts as 0.
                int duration = double.TryParse(dr["Duration"].ToString(), out hours) ? (int)(hours * 60) : 0;
                if(duration > 0) // Only include tasks with duration > 0
                {
                    // Check node names
                    bool repeat = false;

                    ProjectTaskNode singleNode = null;

                    for(int i = 0; i<levels.Length; i++)
                    {
                        string s = GetNode(dr, levels[i]);
                        if(!String.IsNullOrEmpty(s))
                        {
                            // Build node list
                            ProjectTaskNode t = null;

                            // The key is the concatenation of every level name so far. Before it
                            // is extended, the current key looks up the parent node from the
                            // previous level.
                            if(key != null)
                            {
                                t = dict[key];
                                key += s;
                            }
                            else
                            {
                                key = s;
                            }

                            // An existing intermediate node for this path is reused without
                            // creating anything, so rows that share upper levels hang under one
                            // parent.
                            if(!dict.ContainsKey(key))
                            {
                                singleNode = new ProjectTaskNode();
                                singleNode.Name = s;
                                singleNode.OutlineLevel = (i + 1).ToString();
                                singleNode.IsNull = 0;
                                singleNode.IsNullSpecified = true;
                                singleNode.FixedCostAccrual = ProjectTaskFixedCostAccrual.Item3;
                                singleNode.FixedCostAccrualSpecified = true;

                                // If last level, add duration and costs
                                if(i == levels.Length - 1)
                                {
                                    // Only leaf nodes carry duration and cost. For example, 90
                                    // minutes gives hh 1 and mm 30, written as PT1H30M0S.
                                    int hh = duration / 60;
                                    int mm = duration % 60;

                                    singleNode.RemainingDuration = "PT" + hh + "H" + mm + "M0S";
                                    singleNode.RemainingCostSpecified = true;
                                    // The Cost column is parsed three times and each result is
                                    // multiplied by 100; text that is not a number throws here.
                                    singleNode.RemainingCost = decimal.Parse(dr["Cost"].ToString()) * 100;
                                    singleNode.CostSpecified = true;
                                    singleNode.Cost = decimal.Parse(dr["Cost"].ToString()) * 100;
                                    singleNode.FixedCostSpecified = true;
                                    singleNode.FixedCost = float.Parse(dr["Cost"].ToString()) * 100f;
                                }
                                else
                                {
                                    // Intermediate nodes created, add element to dictionary
                                    dict.Add(key, singleNode);
                                }

                                // ...and to list tree
                                if(t != null)
                                {
                                    // Leaves are never stored in dict, so every row gets its own
                                    // leaf even when all its level names repeat an earlier row. A
                                    // new node goes under the parent found above, or at the root
                                    // for the first level.
                                    t.AddChild(singleNode);
                                }
                                else
                                {
                                    tree.Add(singleNode);
                                }
                            }
                        }
                        else
                        {
                            // An empty level name cuts this row's path short at that level, and
                            // the phase step below is skipped for the row.
                            repeat = true;
                            break;
                        }
                    }

                    // Add phases
                    if(!repeat)
                    {
                        int p = 0;

                        // Only a positive integer in BID_Phase assigns a phase, and it goes to the
                        // leaf created last for this row.
                        if(Int32.TryParse(dr["BID_Phase"].ToString(), out p) && p > 0)
                        {
                            singleNode.Phase = p;

                            // Keep a count of all phases
                            if(!phases.Contains(p))
                            {
                                phases.Add(p);
                            }

                            // ... and a list of tasks within each phase
                            if(!phaseList.ContainsKey(p))
                            {
                                phaseList.Add(p, new List<ProjectTaskNode>());
                            }

                            phaseList[p].Add(singleNode);
                        }
                    }
                }
            }

            return tree;
        }

        /// <summary>
        /// Walks the tree depth-first in preorder, giving each node the current id as both ID and
        /// UID before visiting its children. For a root A with children B and C this gives A=1,
        /// B=2, C=3.
        /// </summary>
        private void BuildFlatTree(List<ProjectTaskNode> flatList, List<ProjectTaskNode> nodes)
        {
            foreach(ProjectTaskNode node in nodes)
            {
                node.ID = id.ToString();
                node.UID = node.ID;
                flatList.Add(node);

                id++;
                BuildFlatTree(flatList, node.ChildNodes);
            }
        }

        /// <summary>
        /// Looks up each task's phase in the sorted phases list and links the task to every task of
        /// the phase just before it. Tasks in the first phase, and tasks whose phase is not in the
        /// list, get no links. With phases 1, 3 and 5, a phase-5 task is linked to all phase-3
        /// tasks.
        /// </summary>
        private void ApplyPhases(List<ProjectTaskNode> allNodes, Dictionary<int, List<ProjectTaskNode>> phaseList, List<int> phases)
        {
            foreach(ProjectTaskNode node in allNodes)
            {
                int phase = node.Phase;

                if(phases.IndexOf(phase) - 1 >= 0)
                {
                    int prevPhase = phases[phases.IndexOf(phase) - 1];

                    List<ProjectTaskPredecessorLink> preLinks = new List<ProjectTaskPredecessorLink>();

                    foreach(ProjectTaskNode n in phaseList[prevPhase])
                    {
                        ProjectTaskPredecessorLink link = new ProjectTaskPredecessorLink();
                        // Links refer to UIDs, so this must run after BuildFlatTree has assigned
                        // them.
                        link.PredecessorUID = n.UID;
                        preLinks.Add(link);
                    }

                    node.PredecessorLink = preLinks.ToArray();
                }
            }
        }

        public Project Create()
        {
            // Fixes the thread culture so the decimal points in Duration and Cost parse as en-US
            // numbers whatever the machine's regional settings.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            p = new Project();

            // Build tree from the task list (also returns task list per phase)
            Dictionary<int, List<ProjectTaskNode>> phaseList = new Dictionary<int, List<ProjectTaskNode>>();
            List<int> phases = new List<int>();
            List<ProjectTaskNode> nodeTree = BuildTreeAndPhases(phaseList, phases);

            // Sort phases
            phases.Sort();

            // Flatten tree
            List<ProjectTaskNode> nodesFlatList = new List<ProjectTaskNode>();
            // The phases were sorted just above, so ApplyPhases can treat the previous list entry
            // as the preceding phase; task numbering starts at 1.
            id = 1;
            BuildFlatTree(nodesFlatList, nodeTree);

            // Apply Phases
            ApplyPhases(nodesFlatList, phaseList, phases);

            // Assemble structure and add default calendar
            p.Tasks = nodesFlatList.ToArray();

            // A single base calendar with UID 1, named Standard, is attached to the project.
            ProjectCalendar[] calendars = new ProjectCalendar[1];

            ProjectCalendar c = new ProjectCalendar();
            c.UID = (1).ToString();
            c.Name = "Standard";
            c.IsBaseCalendarSpecified = true;
            c.IsBaseCalendar = 1;
            calendars[0] = c;

            p.Calendars = calendars;

            return p;
        }

        /// <summary>
        /// Serializes the project from the last Create call; p is null until Create has run. The
        /// file is created, or overwritten if it exists.
        /// </summary>
        public void WriteToXML(string fileName)
        {
            XmlSerializer xs = new XmlSerializer(typeof(Project));
            Stream f = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            xs.Serialize(f, p);
            f.Close();
        }
    }
}
