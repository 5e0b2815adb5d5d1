/*
 * Changes the system-wide scroll bar size. It reads the current non-client metrics, replaces only
 * the scroll bar width and height, and writes the whole structure back, so the caption, menu,
 * status and message fonts keep their current values. Both structs mirror the Win32 LOGFONTW and
 * NONCLIENTMETRICSW layouts, marshalled as Unicode.
 */
using System;
using System.Runtime.InteropServices;

namespace ChatAsst
{
    public class ScrollBarHelper
    {
        private const uint SPI_GETNONCLIENTMETRICS = 0x0029;
        private const uint SPI_SETNONCLIENTMETRICS = 0x002A;
        // 更新 ini 文件及通知其他窗口
        private const uint SPIF_UPDATEINIFILE = 0x01;
        private const uint SPIF_SENDCHANGE = 0x02;

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SystemParametersInfo(
            uint uiAction,
            uint uiParam,
            IntPtr pvParam,
            uint fWinIni);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LogFont
        {
            public int Height;
            public int Width;
            public int Escapement;
            public int Orientation;
            public int Weight;
            public byte Italic;
            public byte Underline;
            public byte StrikeOut;
            public byte CharacterSet;
            public byte OutPrecision;
            public byte ClipPrecision;
            public byte Quality;
            public byte PitchAndFamily;
            /// <summary>
            /// The face name is an inline 32-character buffer, which keeps the struct a fixed size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string FaceName;
        }

        // NONCLIENTMETRICS：先读出当前值（含字体），只改滚动条宽度后写回
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NonClientMetrics
        {
            public uint Size;
            public int BorderWidth;
            public int ScrollWidth;
            public int ScrollHeight;
            public int CaptionWidth;
            public int CaptionHeight;
            public LogFont CaptionFont;
            public int SmCaptionWidth;
            public int SmCaptionHeight;
            public LogFont SmCaptionFont;
            public int MenuWidth;
            public int MenuHeight;
            public LogFont MenuFont;
            public LogFont StatusFont;
            public LogFont MessageFont;
            /// <summary>
            /// This is the last field, so the Size value also counts it.
            /// </summary>
            public int PaddedBorderWidth;
        }

        public static bool SetSystemScrollBarWidth(int width)
        {
            NonClientMetrics info = new NonClientMetrics();
            // The system reads Size to tell which layout it was given, so it must be set before
            // the struct is copied to unmanaged memory.
            info.Size = (uint)Marshal.SizeOf(typeof(NonClientMetrics));

            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            Marshal.StructureToPtr(info, ptr, false);

            // If this read fails, result stays false and nothing is written back.
            bool result = SystemParametersInfo(SPI_GETNONCLIENTMETRICS, info.Size, ptr, 0);
            if (result)
            {
                info = (NonClientMetrics)Marshal.PtrToStructure(ptr, typeof(NonClientMetrics));
                // ScrollWidth is the vertical bar's width and ScrollHeight the horizontal bar's
                // height; for example, width 20 makes both 20 pixels.
                info.ScrollWidth = width;
                info.ScrollHeight = width;
                Marshal.StructureToPtr(info, ptr, false);
                // These flags save the change to the user profile and notify other windows of the
                // setting change.
                result = SystemParametersInfo(SPI_SETNONCLIENTMETRICS, info.Size, ptr, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE);
            }

            // The buffer is freed on both paths, and result reports the last system call made.
            Marshal.FreeHGlobal(ptr);
            return result;
        }
    }
}
