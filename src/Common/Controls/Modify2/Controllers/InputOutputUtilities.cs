using System.IO;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2.Controllers
{
    public class InputOutputUtilities
    {
        /// <summary>
        /// Copies over an existing target; a missing source copies nothing and returns false.
        /// </summary>
        public static bool CopyFile(string source, string target)
        {
            if (!File.Exists(source))
            {
                return false;
            }
            File.Copy(source, target, true);
            return true;
        }

        public static bool DeleteFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }
            File.Delete(fileName);
            return true;
        }
    }
}
