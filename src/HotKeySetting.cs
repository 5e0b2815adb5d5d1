/*
 * Holds a hotkey as three modifier flags plus one key and turns it into and out of a plus-joined
 * text form. ToString writes the same form that FromString reads, so Ctrl, Shift and A round-trip
 * as "Ctrl+Shift+A".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ChatAsst
{
    public class HotKeySetting
    {
        public bool Ctrl { get; set; }
        public bool Alt { get; set; }
        public bool Shift { get; set; }
        public Keys Key { get; set; }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            if (Ctrl) parts.Add("Ctrl");
            if (Alt) parts.Add("Alt");
            if (Shift) parts.Add("Shift");
            parts.Add(Key.ToString());
            return string.Join("+", parts);
        }

        /// <summary>
        /// Each part is trimmed, so "Ctrl + A" parses too. Any part that is not a modifier name
        /// goes to Enum.Parse, which throws ArgumentException for an unknown name. A later key part
        /// overwrites an earlier one. With no key part, Key stays at its default, Keys.None.
        /// </summary>
        public static HotKeySetting FromString(string value)
        {
            HotKeySetting hotkey = new HotKeySetting();
            foreach (string part in value.Split('+'))
            {
                switch (part.Trim())
                {
                    case "Ctrl": hotkey.Ctrl = true; break;
                    case "Alt": hotkey.Alt = true; break;
                    case "Shift": hotkey.Shift = true; break;
                    default: hotkey.Key = (Keys)Enum.Parse(typeof(Keys), part.Trim()); break;
                }
            }
            return hotkey;
        }
    }
}
