using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.ExplodeWall
{
    /// <summary>
    /// Lists the arrangements of an array's items.
    /// </summary>
    public class CombinationGenerator<T>
    {
        /// <summary>
        /// Adds to result a copy of the array for every permutation of its items at indexes 0 to
        /// lastIndex (the items after lastIndex stay in place). Equal items (such as nulls) give
        /// repeated arrangements. The array is left as it was.
        /// </summary>
        public static void Generate(List<T[]> result, T[] array, int lastIndex)
        {
            if (lastIndex <= 0)
            {
                result.Add((T[])array.Clone());
                return;
            }
            for (int index = 0; index <= lastIndex; index++)
            {
                Swap(array, index, lastIndex);
                Generate(result, array, lastIndex - 1);
                Swap(array, index, lastIndex);
            }
        }

        private static void Swap(T[] array, int index0, int index1)
        {
            T item = array[index0];
            array[index0] = array[index1];
            array[index1] = item;
        }
    }
}
