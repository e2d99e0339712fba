namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.Modify2MenuCommands
    {
    /// <summary>
    /// Глобални константи използвани за целите на команда - Group Array
    /// </summary>
    public static class FramingLocationGlobalConstants
        {
        /// <summary>
        /// These strings are used as names, so changing them breaks matching against items that
        /// already use the old text.
        /// </summary>
        public const string FramingLocationMark = "Location Mark";
        public const string FramingStartLocationMark = "Start Location Mark";
        public const string FramingEndLocationMark = "End Location Mark";
        }
    }
