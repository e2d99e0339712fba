/*
 * Compares Revit elements by UniqueId, so that collections such as HashSet treat two objects for
 * the same model element as equal. One lazily created shared instance serves each element type.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common
{
    public class ElementComparer<elementType> : IEqualityComparer<elementType> where elementType : Element
    {
        static ElementComparer<elementType> _instance;
        public static ElementComparer<elementType> Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ElementComparer<elementType>();
                }
                return _instance;
            }
        }

        #region IEqualityComparer<Element> Members

        /// <summary>
        /// Two nulls are equal and a null never equals a non-null; otherwise the UniqueId strings
        /// decide.
        /// </summary>
        public bool Equals(elementType x, elementType y)
        {
            if (x != null && y != null)
                return x.UniqueId.Equals(y.UniqueId);

            if (x == null)
                return y == null;

            return false;
        }

        /// <summary>
        /// Matches Equals, since equal UniqueIds give equal hashes; a null element throws instead
        /// of hashing.
        /// </summary>
        public int GetHashCode(elementType obj)
        {
            if (obj != null)
                return obj.UniqueId.GetHashCode();
            throw new Exception("GetHashCode obj is Null!");
        }

        #endregion
    }//ElementComparer
}
