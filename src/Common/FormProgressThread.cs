using Ac.Gui.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    /// <summary>
    /// The progress window of long jobs: started with a caption, moved on step by step, finished at the end.
    /// </summary>
    public class FormProgressThread
    {
        public static void Start(string caption)
        {
            Progress.Show(caption, true);
        }

        public static void ProgressStatus(string status)
        {
            Progress.SetStatus(status);
        }

        public static void ProgressComment(string comment)
        {
            Progress.SetComment(comment);
        }

        public static void ProgressInit(int count)
        {
            Progress.ProgressInit(count);
        }

        public static void ProgressNext()
        {
            Progress.ProgressNext();
        }

        public static void ProgressMargue()
        {
            Progress.ProgressMargue();
        }

        public static void Finish()
        {
            Progress.Hide();
        }
    }
}
