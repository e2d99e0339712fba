/*
 * Abstract base for lookup tables that give each integer key a short mark and a full name, with a
 * shallow Clone.
 */
using System;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read the two listed subclasses where a member is
    /// typed as SMEnum.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(SMEnumStructuralUsage))]
    [System.Xml.Serialization.XmlInclude(typeof(SMEnumStructuralMaterialType))]
    public abstract class SMEnum
    {
        #region Properties
        /// <summary>
        /// Сокращенные тэги
        /// </summary>
        public abstract SerializableDictionary<int, string> Marks { get; set; }

        /// <summary>
        /// Полные названия
        /// </summary>
        public abstract SerializableDictionary<int, string> Names { get; }

        #endregion

        #region Methods

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the subclass's reference-typed fields still
        /// point at the same objects as the original's.
        /// </summary>
        public SMEnum Clone()
        {
            return (SMEnum)MemberwiseClone();
        }

        #endregion
    }
}
