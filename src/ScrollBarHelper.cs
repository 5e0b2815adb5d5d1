using System;
using System.Runtime.InteropServices;

namespace ChatAsst
{
    public class ScrollBarHelper
    {
        private const uint SPI_SETNONCLIENTMETRICS = 0x002A;
        // 更新 ini 文件及通知其他窗口
        private const uint SPIF_UPDATEINIFILE = 0x01;
        private const uint SPIF_SENDCHANGE = 0x02;

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", SetLastError = true)]
        private static extern bool SystemParametersInfo(
            uint uiAction,
            uint uiParam,
            IntPtr pvParam,
            uint fWinIni);

        [StructLayout(LayoutKind.Sequential)]
        private struct ScrollInfo
        {
            public uint Size;
            public int Flags;
            public int Width;
            public int ScrollWidth;
            public int Reserved;
            public int Extra;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public int[] Padding;
        }

        public static bool SetSystemScrollBarWidth(int width)
        {
            ScrollInfo info = new ScrollInfo();
            info.Size = (uint)Marshal.SizeOf(typeof(ScrollInfo));
            info.Width = width;
            info.ScrollWidth = width;

            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            Marshal.StructureToPtr(info, ptr, false);

            bool result = SystemParametersInfo(SPI_SETNONCLIENTMETRICS, info.Size, ptr, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE);

            Marshal.FreeHGlobal(ptr);
            return result;
        }
    }
}
