using System.Drawing;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties
{
    /// <summary>
    /// The add-in's resources that its code names: blank placeholder images of the size their names
    /// give, and the product folder names for per-user settings.
    /// </summary>
    internal static class Resources
    {
        /// <summary>Product folder name of the per-user settings.</summary>
        internal static string ApplicationData_Product
        {
            get { return "PelreLia"; }
        }

        /// <summary>Sub-product folder name of the per-user settings.</summary>
        internal static string ApplicationData_SubProduct
        {
            get { return "ExtentionsSmartBrowser"; }
        }

        internal static Bitmap _Blank128
        {
            get { return new Bitmap(128, 128); }
        }

        internal static Bitmap LockIcon24x24
        {
            get { return new Bitmap(24, 24); }
        }

        internal static Bitmap UnLockIcon24x30
        {
            get { return new Bitmap(24, 30); }
        }

        internal static Bitmap PCsEC2
        {
            get { return new Bitmap(32, 32); }
        }
    }
}
