// Stand-in for Revit's API: the project's location against the shared coordinates. A ProjectLocation element of
// the model file carries eastWest, northSouth, elevation (feet) and angle (radians, project north to true north);
// a model without one is at the shared origin.
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class ProjectPosition : APIObject
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest;
            NorthSouth = northSouth;
            Elevation = elevation;
            Angle = angle;
        }

        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double Angle { get; set; }
    }

    public class ProjectLocation : Element
    {
        internal double eastWest, northSouth, elevation, angle;

        protected internal ProjectLocation() { }

        /// <summary>The position of the project at the point (the same for every point).</summary>
        public ProjectPosition get_ProjectPosition(XYZ point)
        {
            return new ProjectPosition(eastWest, northSouth, elevation, angle);
        }

        internal override void ReadXml(XElement x)
        {
            base.ReadXml(x);
            eastWest = D(x, "eastWest");
            northSouth = D(x, "northSouth");
            elevation = D(x, "elevation");
            angle = D(x, "angle");
        }

        internal override XElement WriteXml()
        {
            XElement x = base.WriteXml();
            x.SetAttributeValue("eastWest", eastWest);
            x.SetAttributeValue("northSouth", northSouth);
            x.SetAttributeValue("elevation", elevation);
            x.SetAttributeValue("angle", angle);
            return x;
        }
    }

    public partial class Document
    {
        private ProjectLocation sharedOrigin;

        public ProjectLocation ActiveProjectLocation
        {
            get
            {
                ProjectLocation location = elements.Values.OfType<ProjectLocation>().FirstOrDefault();
                if (location != null) return location;
                if (sharedOrigin == null) sharedOrigin = new ProjectLocation { Document = this, Id = ElementId.InvalidElementId };
                return sharedOrigin;
            }
        }
    }
}
