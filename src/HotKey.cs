/*
 * Registers and unregisters one global hotkey for a window through the Win32 API, and stores it in
 * the application settings as a string, which is parsed back when loaded.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ChatAsst.Properties;

namespace ChatAsst
{
    public class HotKey
    {
        public const int WM_HOTKEY = 0x0312;
        public const int ID_HOTKEY = 37129;

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public static bool RegisterHotkey(IntPtr handle, HotKeySetting hotkey)
        {
            int modifiers = 0;
            
            // These are the Win32 modifier flags for Control, Alt and Shift, combined by OR, so
            // Ctrl+Shift gives 0x0006.
            if (hotkey.Ctrl) modifiers |= 0x0002;
            if (hotkey.Alt) modifiers |= 0x0001;
            if (hotkey.Shift) modifiers |= 0x0004;

            // Every registration uses the same ID_HOTKEY, so a window holds one such hotkey, and
            // UnregisterHotkey must get the same handle to release it.
            return RegisterHotKey(handle, ID_HOTKEY, modifiers, (int)hotkey.Key);
        }

        public static void UnregisterHotkey(IntPtr handle)
        {
            UnregisterHotKey(handle, ID_HOTKEY);
        }

        public static void SaveHotKey(HotKeySetting hotkey, string settingName)
        {
            Settings.Default[settingName] = hotkey.ToString();
            Settings.Default.Save();
        }

        public static HotKeySetting LoadHotKey(string settingName)
        {
            var value = Settings.Default[settingName].ToString();
            // An empty stored value loads as null.
            return string.IsNullOrEmpty(value) ? null : HotKeySetting.FromString(value);
        }
    }
}
