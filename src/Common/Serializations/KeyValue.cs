using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations
{
    /// <summary>
    /// A serializable key and value pair.
    /// </summary>
    public class KeyValue
    {
        public KeyValue()
        {
        }

        public KeyValue(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Adds the pair, or sets the value of the item with that key.
        /// </summary>
        public static void AddItem(ref List<KeyValue> list, string key, string value)
        {
            if (list == null)
            {
                list = new List<KeyValue>();
            }
            KeyValue item = list.FirstOrDefault(kv => kv.Key == key);
            if (item == null)
            {
                list.Add(new KeyValue(key, value));
            }
            else
            {
                item.Value = value;
            }
        }

        public static List<KeyValue> Clone(List<KeyValue> list)
        {
            return list == null ? null : list.Select(kv => new KeyValue(kv.Key, kv.Value)).ToList();
        }

        /// <summary>
        /// False when the key is missing or its value is not a true boolean.
        /// </summary>
        public static bool GetItemValueAsBoolean(List<KeyValue> list, string key)
        {
            KeyValue item = list == null ? null : list.FirstOrDefault(kv => kv.Key == key);
            bool value;
            return item != null && bool.TryParse(item.Value, out value) && value;
        }

        public override string ToString()
        {
            return Key + "=" + Value;
        }
    }

    /// <summary>
    /// KeyValue's list helpers as extension methods (a class with instances cannot hold them).
    /// </summary>
    public static class KeyValueListExtensions
    {
        public static bool GetItemValueAsBoolean(this List<KeyValue> list, string key)
        {
            return KeyValue.GetItemValueAsBoolean(list, key);
        }
    }
}
