using System;
using System.Globalization;
using System.Threading;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortGrids
{
    internal class MyFunc
    {
        #region Fields (2)

        public const double DOUBLE_MAX_VALUE = 1E+18;
        public const double DOUBLE_MIN_VALUE = -1E+18;

        #endregion Fields

        #region Methods (9)

        // Public Methods (9) 

        /// <summary>
        /// Сравнение строки на предмет совпадения с левой частью другой строки
        /// </summary>
        /// <param name="text"></param>
        /// <param name="leftPart"></param>
        /// <returns></returns>
        public static bool CompareByLeft(string text, string leftPart)
        {
            // A null on either side gives false. An empty part gives true. Comparison is ordinal
            // and case-sensitive.
            if (text == null | leftPart == null) return false;
            if (text.Length < leftPart.Length) return false;
            return text.Substring(0, leftPart.Length) == leftPart;
        }

        /// <summary>
        /// Сравнение строки на предмет совпадения с правой частью другой строки
        /// </summary>
        /// <param name="text"></param>
        /// <param name="rightPart"></param>
        /// <returns></returns>
        public static bool CompareByRight(string text, string rightPart)
        {
            if (text == null | rightPart == null) return false;
            if (text.Length < rightPart.Length) return false;
            return text.Substring(text.Length - rightPart.Length) == rightPart;
        }

        /// <summary>
        /// Установка точек вместо запятых в качестве разделителя целой и десятичной части числа
        /// </summary>
        public static void FixDecimalSymbols()
        {
            // The culture is rebuilt from its name, and its number format is then replaced by a
            // fresh NumberFormatInfo. Settings other than these separators therefore revert to
            // culture-independent defaults. Only the current thread is affected. For example,
            // 1234.5 formatted with "N2" gives "1,234.50".
            CultureInfo c = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
            NumberFormatInfo nFormat = new NumberFormatInfo();
            nFormat.CurrencyDecimalSeparator = ".";
            nFormat.CurrencyGroupSeparator = ",";
            nFormat.NumberDecimalSeparator = ".";
            nFormat.NumberGroupSeparator = ",";
            nFormat.PercentDecimalSeparator = ".";
            nFormat.PercentGroupSeparator = ",";
            c.NumberFormat = nFormat;
            System.Threading.Thread.CurrentThread.CurrentCulture = c;
        }

        /// <summary>
        /// Функция поиска минимальной величины в массиве чисел
        /// </summary>
        /// <param name="DoubleCollection"></param>
        /// <returns></returns>
        public static double GetMin(double[] DoubleCollection)
        {
            // An empty array returns double.MaxValue. A null array throws.
            double min = double.MaxValue;
            foreach (double i in DoubleCollection)
            {
                if (i < min) min = i;
            }
            return min;
        }

        /// <summary>
        /// Функция преобразования буквы в число (нижний регистр латиница) - a, ..., z, aa. ...
        /// </summary>
        /// <param name="letters"></param>
        /// <returns></returns>
        public static int LetterToNumberLower(string letters)
        {
            // Bijective base 26 with no zero digit: "ab" gives 1*26 + 2 = 28. Any character
            // outside a to z makes the whole result 0, and so does an empty string.
            int l = letters.Length - 1;
            int a = 'a';
            int sum = 0;
            int sum1 = 0;
            for (int i = l; i >= 0; i--)
            {
                if ((letters[i] > 'z' || letters[i] < 'a')) return 0;
                if (i == l)
                {
                    sum += (letters[i] - a) + 1;
                }
                else
                {
                    sum1 += 1;
                    sum += Convert.ToInt32(Math.Pow(26, sum1)) * ((letters[i] - a) + 1);
                }

            }

            return sum;
        }

        /// <summary>
        /// Функция преобразования числа в вормат буквы (нижний регистр латиница) - а, ..., z, aa. ...
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string NumberToLetterLower(int number)
        {
            // The inverse of LetterToNumberLower: 28 gives (27/26) = 1, which is "a", followed by
            // 27 % 26 = 1, which is "b", so the result is "ab". 0 gives an empty string.
            if (number == 0) return "";
            else return NumberToLetterLower((number - 1) / 26) + (char)('a' + (number - 1) % 26);
        }

        /// <summary>
        /// Функция преобразования буквы в число (латиница) - A, ..., Z, AA. ...
        /// </summary>
        /// <param name="letters"></param>
        /// <returns></returns>
        public static int LetterToNumber(string letters)
        {
            // Same scheme as the lower-case version: "AB" gives 28, "Z" gives 26 and "AA" gives
            // 27. Lower-case or other characters give 0.
            int l = letters.Length - 1;
            int a = 'A';
            int sum = 0;
            int sum1 = 0;

            for (int i = l; i >= 0; i--)
            {
                if (letters[i] > 'Z' || letters[i] < 'A') return 0;
                if (i == l)
                {
                    sum += (letters[i] - a) + 1;
                }
                else
                {
                    sum1 += 1;
                    sum += Convert.ToInt32(Math.Pow(26, sum1)) * ((letters[i] - a) + 1);
                }

            }

            return sum;
        }

        /// <summary>
        /// Функция преобразования числа в вормат буквы (латиница) - A, ..., Z, AA. ...
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string NumberToLetter(int number)
        {
            if (number == 0) return "";
            else return NumberToLetter((number - 1) / 26) + (char)('A' + (number - 1) % 26);
        }

        /// <summary>
        /// Функция установки допустимых символов в имени файла
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string PrepareFileName(string fileName)
        {
            // Only < and > are removed, and other characters pass through unchanged. A null name
            // throws.
            string result = fileName;

            result = result.Replace("<", "");
            result = result.Replace(">", "");

            return result;
        }

        #endregion Methods
    }
}
