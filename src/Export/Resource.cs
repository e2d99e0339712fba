namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Export
{
    /// <summary>
    /// One resource of a job, per one unit of the job's work: its type (1 labour hours, 20
    /// materials, 70 machinery), its norm (quantity per unit) and its price per quantity.
    /// </summary>
    public class Resource
    {
        public int Type;
        public double Norm;
        public double Price;
    }
}
