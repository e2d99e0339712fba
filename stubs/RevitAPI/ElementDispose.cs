// Stand-in for Revit's API: API objects release their native part on Dispose; the stand-in has none.
using System;

namespace Autodesk.Revit.DB
{
    public partial class Element : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
