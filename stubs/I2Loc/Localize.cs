// Stand-in for I2 Localization (I2.Loc), written for this game's calls.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Puts its term's translation into the text component on its GameObject (any component with
    /// a writable string "text": UI Text, TextMeshPro, ...), on enable, on SetTerm and whenever
    /// the language changes. A term without a translation leaves the text as it is.
    /// </summary>
    public class Localize : MonoBehaviour
    {
        private static readonly List<Localize> active = new List<Localize>();

        public string mTerm = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        void OnEnable()
        {
            if (!active.Contains(this))
            {
                active.Add(this);
            }
            OnLocalize();
        }

        void OnDisable()
        {
            active.Remove(this);
        }

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary))
            {
                mTerm = primary;
            }
            OnLocalize(true);
        }

        public void OnLocalize(bool Force = false)
        {
            if (!Force && (!enabled || !gameObject.activeInHierarchy))
            {
                return;
            }
            string translation;
            if (!LocalizationManager.TryGetTranslation(mTerm, out translation, null))
            {
                return;
            }
            foreach (Component c in GetComponents<Component>())
            {
                if (c == null || c == this)
                {
                    continue;
                }
                PropertyInfo text = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (text != null && text.PropertyType == typeof(string) && text.CanWrite)
                {
                    text.SetValue(c, translation);
                    return;
                }
            }
        }

        internal static void LocalizeActive()
        {
            foreach (Localize l in active.ToArray())
            {
                if (l != null)
                {
                    l.OnLocalize();
                }
            }
        }
    }
}
