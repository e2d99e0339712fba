/*
 * Reports whether the add-in should treat itself as being in an error state. HaveGlobalErrors says
 * yes if a test write and delete through ApplicationData fails, or if SetLastSerializationError
 * was called less than a full day earlier.
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class GlobalErrorHandler
    {
        public static void SetLastSerializationError()
        {
            LastSerializationError = DateTime.Now;
        }

        /// <summary>
        /// Starts at a fixed early date so that, until an error is recorded, the one-day check in
        /// HaveGlobalErrors gives false.
        /// </summary>
        static DateTime LastSerializationError = new DateTime(2000,1,1);

        public static bool HaveGlobalErrors()
        {
            try
            {
                TestSerialization runTime = new TestSerialization(DateTime.Now); 

                ApplicationData.SerializeXml(runTime, "_TestSerialization");
                ApplicationData.DeleteFile("_TestSerialization");

                TimeSpan LastMinutesError = DateTime.Now - LastSerializationError;

                // TimeSpan.Days counts whole days, so an error 23 hours ago gives 0 and true,
                // while one 25 hours ago gives 1 and false.
                if (LastMinutesError.Days <= 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CheckErrors()  ", ex);
            }

            return true;
        }

        public class TestSerialization
        {
            public DateTime RunTime;
            public TestSerialization()
            { }
            public TestSerialization(DateTime RunTime)
            {
                this.RunTime = RunTime;
            }

        }
    }
}
