/*
 * Supplies the DWM margins struct, a small handler object for the add button, and static one-line
 * wrappers. Each wrapper forwards to a single framework or project call, such as reading a drawing
 * value, setting a Settings property or running a NativeHelper query. The wrappers add no checks,
 * so each behaves like the call it forwards, including the exceptions it throws. They take the
 * form, settings object or control as an argument instead of using this, so static code can call
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Drawing;
using System.Diagnostics;
using ChatAsst.Properties;


namespace ChatAsst
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// The field order is left, right, top, bottom, matching the native margins layout that
        /// DwmExtendFrameIntoClientArea reads by reference. Reordering the fields would apply each
        /// value to a different side.
        /// </summary>
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        // 添加按钮的鼠标事件处理
        private sealed class AddButtonHandler
        {
            public Button btnAdd;
            public frmMain Owner;

            public void OnAddButtonMouseDown(object sender, MouseEventArgs e)
            {
                // On mouse down, the hand cursor is set on minimizePicture and the tooltip is
                // attached to the add button through balloonHints.
                Owner.minimizePicture.Cursor = Cursors.Hand;
                Owner.balloonHints.SetToolTip(btnAdd, "添加新的消息文本");
            }
        }

        // 绘制相关
        internal static Graphics GetGraphics(DrawTreeNodeEventArgs e)
        {
            return e.Graphics;
        }

        /// <summary>
        /// Relies on the implicit Point-to-PointF conversion; ToSizeF does the same for Size.
        /// </summary>
        internal static PointF ToPointF(Point point)
        {
            return point;
        }

        /// <summary>
        /// Measures the text as laid out from origin with the given format, in the Graphics
        /// object's units.
        /// </summary>
        internal static SizeF MeasureText(Graphics g, string text, Font font, PointF origin, StringFormat format)
        {
            return g.MeasureString(text, font, origin, format);
        }

        internal static Size GetClientSize(Form form)
        {
            return form.ClientSize;
        }

        internal static SizeF ToSizeF(Size size)
        {
            return size;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when start plus length runs past the end of the text,
        /// as Substring does.
        /// </summary>
        internal static string TextSubstring(string text, int start, int length)
        {
            return text.Substring(start, length);
        }

        internal static int GetTextLength(string text)
        {
            return text.Length;
        }

        internal static TreeNodeStates GetNodeState(DrawTreeNodeEventArgs e)
        {
            return e.State;
        }

        internal static Brush GetBlackBrush()
        {
            return Brushes.Black;
        }

        internal static Brush GetWhiteBrush()
        {
            return Brushes.White;
        }

        internal static void DrawText(Graphics g, string text, Font font, Brush brush, PointF point, StringFormat format)
        {
            g.DrawString(text, font, brush, point, format);
        }

        internal static void DisposeComponent(Component component)
        {
            component.Dispose();
        }

        // 窗口状态与设置
        internal static void UnregisterHotKey(IntPtr handle)
        {
            // Passes the window handle to HotKey.UnregisterHotkey. OnExitClick calls this before
            // it saves settings.
            HotKey.UnregisterHotkey(handle);
        }

        /// <summary>
        /// This setter and the others below it only change the in-memory Settings. Nothing persists
        /// until SaveSettings or Settings.Save runs.
        /// </summary>
        internal static void SetWindowState(Settings settings, int value)
        {
            settings.WindowState = value;
        }

        internal static Point GetLocation(Form form)
        {
            return form.Location;
        }

        internal static void SetWindowLocation(Settings settings, Point value)
        {
            settings.WindowLocation = value;
        }

        internal static Size GetSize(Form form)
        {
            return form.Size;
        }

        internal static void SetWindowSize(Settings settings, Size value)
        {
            settings.WindowSize = value;
        }

        internal static void SetIsSaved(Settings settings, bool value)
        {
            settings.IsSaved = value;
        }

        /// <summary>
        /// Writes the user-scoped values of the given settings object to storage.
        /// </summary>
        internal static void SaveSettings(SettingsBase settings)
        {
            settings.Save();
        }

        /// <summary>
        /// Ends the process without a normal shutdown, so anything that must persist has to be
        /// saved before this call.
        /// </summary>
        internal static void KillProcess(Process process)
        {
            process.Kill();
        }

        internal static void SetPadding(Control control, Padding padding)
        {
            control.Padding = padding;
        }

        internal static void InvalidateControl(Control control)
        {
            control.Invalidate();
        }

        internal static void SetCancel(CancelEventArgs e, bool cancel)
        {
            e.Cancel = cancel;
        }

        internal static int GetNodeCount(TreeNodeCollection nodes)
        {
            return nodes.Count;
        }

        internal static int GetCopiedEvent(Settings settings)
        {
            return settings.CopiedEvent;
        }

        internal static void SetChecked(ToolStripMenuItem item, bool value)
        {
            item.Checked = value;
        }

        internal static object GetTag(TreeNode node)
        {
            return node.Tag;
        }

        /// <summary>
        /// Maps null and DBNull to 0 through NativeHelper, so an empty scalar result reads as 0.
        /// </summary>
        internal static int SafeToInt32(object value)
        {
            return SystemHelpers.NativeHelper.SafeToInt32(value);
        }

        /// <summary>
        /// Returns the number of rows affected; the delete handlers treat 0 or less as a failure.
        /// </summary>
        internal static int ExecuteUpdateCount(object value)
        {
            return SystemHelpers.NativeHelper.ExecuteUpdateCount(value);
        }

        internal static void RemoveNode(TreeNode node)
        {
            node.Remove();
        }

        internal static string ConcatStrings(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }

        internal static void SetCopiedEvent(Settings settings, int value)
        {
            settings.CopiedEvent = value;
        }

        internal static void CopyToClipboard(string text)
        {
            // Clipboard.SetText needs an STA thread and throws ArgumentNullException for null or
            // empty text.
            Clipboard.SetText(text);
        }

        internal static void SetFormWindowState(Form form, FormWindowState state)
        {
            form.WindowState = state;
        }

        internal static void ShowTransparentPopup(Form form)
        {
            TransparentPopupForm.ShowPopup(form);
        }

        internal static Keys GetModifierKeys()
        {
            // Reads the modifier keys held at the moment of the call, not at the moment an event
            // was raised.
            return Control.ModifierKeys;
        }

        internal static void BringControlToFront(Control control)
        {
            control.BringToFront();
        }

        internal static char GetKeyChar(KeyPressEventArgs e)
        {
            return e.KeyChar;
        }

        internal static Keys GetKeyCode(KeyEventArgs e)
        {
            return e.KeyCode;
        }

        internal static void SetIsTopmost(Settings settings, bool value)
        {
            settings.IsTopmost = value;
        }

        internal static Cursor GetHandCursor()
        {
            return Cursors.Hand;
        }

        internal static void SetToolTip(ToolTip toolTip, Control control, string text)
        {
            toolTip.SetToolTip(control, text);
        }

        internal static void HideToolTip(ToolTip toolTip, IWin32Window window)
        {
            toolTip.Hide(window);
        }

        // 滚动相关
        internal static VScrollProperties GetVerticalScroll(ScrollableControl control)
        {
            // Returns the control's live scroll properties, so setting Value through this object
            // scrolls the control.
            return control.VerticalScroll;
        }

        internal static int GetScrollValue(ScrollProperties scroll)
        {
            return scroll.Value;
        }

        internal static int GetWheelDelta(MouseEventArgs e)
        {
            return e.Delta;
        }

        /// <summary>
        /// HandleScrollPanelMouseWheel multiplies the truncated delta / 10 by this system value.
        /// </summary>
        internal static int GetMouseWheelScrollLines()
        {
            return SystemInformation.MouseWheelScrollLines;
        }

        internal static int GetScrollMinimum(ScrollProperties scroll)
        {
            return scroll.Minimum;
        }

        internal static int GetScrollMaximum(ScrollProperties scroll)
        {
            return scroll.Maximum;
        }

        /// <summary>
        /// The Value setter throws ArgumentOutOfRangeException outside Minimum..Maximum, so
        /// HandleScrollPanelMouseWheel clamps before calling this.
        /// </summary>
        internal static void SetScrollValue(ScrollProperties scroll, int value)
        {
            scroll.Value = value;
        }
    }
}
