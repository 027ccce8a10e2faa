// Stand-in for RAIN AI (RAIN.Memory), written for this game's calls.
using System;
using System.Collections.Generic;

namespace RAIN.Memory
{
    /// <summary>
    /// The AI's working memory: named items of any type. Reading a missing item, or one that holds
    /// a value of another type, gives the type's default.
    /// </summary>
    [System.Serializable]
    public class RAINMemory
    {
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public object GetItem(string itemName)
        {
            object value;
            if (itemName != null && items.TryGetValue(itemName, out value))
            {
                return value;
            }
            return null;
        }

        public T GetItem<T>(string itemName)
        {
            object value = GetItem(itemName);
            if (value is T)
            {
                return (T)value;
            }
            if (value != null && IsNumber(value) && IsNumberType(typeof(T)))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            return default(T);
        }

        public void SetItem<T>(string itemName, T value)
        {
            if (itemName == null)
            {
                return;
            }
            items[itemName] = value;
        }

        public void Clear()
        {
            items.Clear();
        }

        internal static bool IsNumber(object value)
        {
            return value is int || value is float || value is double || value is long;
        }

        private static bool IsNumberType(Type type)
        {
            return type == typeof(int) || type == typeof(float) || type == typeof(double) || type == typeof(long);
        }
    }
}
