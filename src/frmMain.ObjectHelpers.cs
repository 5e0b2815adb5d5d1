/*
 * Handles the main window's Escape keys, hover looks, topmost pinning and wheel scrolling, and
 * supplies static one-line helpers that take plain object arguments, cast them to a Windows Forms
 * type, and get or set one property or event. The instance handlers read state through calls such
 * as GetAppSettings and IsTopmostSetting and write results back through setters such as
 * SetFormTopMost, so the stored topmost flag, the pin picture and the form's TopMost stay in step.
 * Every helper carries NoInlining, so each stays a separate call that the JIT never merges into
 * its caller. A wrong argument type fails with an InvalidCastException at the cast inside the
 * helper.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ChatAsst {
    public partial class frmMain : Form {
        /// <summary>
        /// Compares the key code of a key-down event with Escape and, on a match, passes the form
        /// itself to HideControl; any other key does nothing. If the form's KeyPreview is set
        /// (SetFormKeyPreview sets it), the form receives keys before the focused child control
        /// does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleEscapeKeyDown(object e, KeyEventArgs m) {
            if (GetKeyCode(m) == Keys.Escape) {
                HideControl(this);
            }
        }

        /// <summary>
        /// Runs the same test on the key-press path, which carries a character rather than a key
        /// code, so Escape is matched by its character value 27, the ASCII escape character.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleEscapeKeyPress(object e, KeyPressEventArgs m) {
            if (GetKeyChar(m) == 27) {
                HideControl(this);
            }
        }

        /// <summary>
        /// The tree's key-down version of the same test. Each of these three handlers calls HideControl on its
        /// own, so if more than one is subscribed, a single Escape press reaches HideControl more
        /// than once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleTreeEscapeKeyDown(object e, KeyEventArgs m) {
            if (GetKeyCode(m) == Keys.Escape) {
                HideControl(this);
            }
        }

        /// <summary>
        /// Calls HideControl with no condition, and takes plain EventArgs so it fits any
        /// click-style event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleHideToTray(object e, EventArgs m) {
            HideControl(this);
        }

        /// <summary>
        /// Flips the stored topmost flag first, then reads it back for both the pin picture and the
        /// form's TopMost, so all three agree on the new value. Example: a flag that is true before
        /// the call becomes false, topmostPicture gets GetNotTopmostImage(), and TopMost is set
        /// to false. Reading before writing would show the old state instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePinButtonClick(object e, EventArgs m) {
            SetIsTopmost(GetAppSettings(), !IsTopmostSetting(GetAppSettings()));
            SetPictureBoxImage(this.topmostPicture, IsTopmostSetting(GetAppSettings()) ? GetTopmostImage() : GetNotTopmostImage());
            SetFormTopMost(this, IsTopmostSetting(GetAppSettings()));
        }

        /// <summary>
        /// Applies the hover look to minimizePicture: the #E5E5E5 background, a hand cursor and a
        /// tooltip shown through balloonHints. HandleTrayButtonLeave undoes each of these three
        /// steps, so any hover effect added here needs a matching undo there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleTrayButtonHover(object e, EventArgs m) {
            SetControlBackColor(this.minimizePicture, ParseHtmlColor("#E5E5E5"));
            SetControlCursor(this.minimizePicture, GetHandCursor());
            SetToolTip(this.balloonHints, this.minimizePicture, "最小化到托盘 (ESC)");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleTrayButtonLeave(object e, EventArgs m) {
            SetControlBackColor(this.minimizePicture, GetWhiteColor());
            SetControlCursor(this.minimizePicture, GetArrowCursor());
            HideToolTip(this.balloonHints, this.minimizePicture);
        }

        /// <summary>
        /// Applies the same hover look to topmostPicture. It reads the topmost flag but never
        /// writes it; the flag only chooses the tooltip text, one wording when it is true and the
        /// other when it is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePinButtonHover(object e, EventArgs m) {
            SetControlBackColor(this.topmostPicture, ParseHtmlColor("#E5E5E5"));
            SetControlCursor(this.topmostPicture, GetHandCursor());
            SetToolTip(this.balloonHints, this.topmostPicture, IsTopmostSetting(GetAppSettings()) ? "取消置顶" : "窗口置顶");
        }

        /// <summary>
        /// Restores the white background and the arrow cursor and hides the tooltip, undoing
        /// HandlePinButtonHover step for step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePinButtonLeave(object e, EventArgs m) {
            SetControlBackColor(this.topmostPicture, GetWhiteColor());
            SetControlCursor(this.topmostPicture, GetArrowCursor());
            HideToolTip(this.balloonHints, this.topmostPicture);
        }

        /// <summary>
        /// Computes a new vertical scroll position for contentPanel2 from the wheel delta and the
        /// system's wheel-lines setting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleScrollPanelMouseWheel(object e, MouseEventArgs m) {
            VScrollProperties verticalScroll = GetVerticalScroll(this.contentPanel2);
            // The division runs before the multiply. A delta of 120 with 3 lines gives 120 / 10 *
            // 3 = 36, so one notch away from the user lowers Value by 36, and a notch toward the
            // user (delta -120) raises it by 36. Deltas from -9 to 9, which fine-grained wheels
            // can send, truncate to 0 and do not scroll.
            int value = GetScrollValue(verticalScroll) - GetWheelDelta(m) / 10 * GetMouseWheelScrollLines();
            // Clamps the result into Minimum..Maximum, because the ScrollProperties.Value setter
            // throws ArgumentOutOfRangeException for any value outside that range.
            if (value <= GetScrollMinimum(verticalScroll))
                value = GetScrollMinimum(verticalScroll);
            if (value >= GetScrollMaximum(verticalScroll))
                value = GetScrollMaximum(verticalScroll);
            SetScrollValue(verticalScroll, value);
        }

        /// <summary>
        /// Calls Form.Dispose(bool) through base, which skips any Dispose(bool) override on
        /// frmMain. Wrapping it in an instance method lets the static DisposeForm reach the
        /// protected base method.
        /// </summary>
        private void DisposeBase(bool disposing) {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes any IDisposable passed in as object. A value that does not implement
        /// IDisposable throws InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object e) => ((IDisposable)e).Dispose();

        /// <summary>
        /// Reaches the private DisposeBase from static code. The argument must be a frmMain, or the
        /// cast throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeForm(object e, bool m) => ((frmMain)e).DisposeBase(m);

        /// <summary>
        /// Returns a constant. Because inlining is blocked, the JIT keeps the call in place and
        /// never folds the result into the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue() => true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse() => false;

        /// <summary>
        /// Turns a RuntimeTypeHandle, such as one produced by typeof, into its Type object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeOf(RuntimeTypeHandle e) => Type.GetTypeFromHandle(e);

        /// <summary>
        /// Starts a layout suspension. Suspensions are counted, so layout stays suspended until
        /// each one is matched by ResumeControlLayout or ResumeControlLayoutDeferred.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object e) => ((Control)e).SuspendLayout();

        /// <summary>
        /// Must be paired with EndInitialize on the same object, so the component applies the
        /// properties set in between as one batch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BeginInitialize(object e) => ((ISupportInitialize)e).BeginInit();

        /// <summary>
        /// Does the same as SuspendControlLayout; a suspension opened by either one counts the
        /// same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendLayoutOfControl(object e) => ((Control)e).SuspendLayout();

        /// <summary>
        /// Attaches the menu shown when the tray icon is right-clicked; passing null leaves the
        /// icon with no menu.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrayMenu(object e, object m) => ((NotifyIcon)e).ContextMenuStrip = (ContextMenuStrip)m;

        /// <summary>
        /// Looks up a resource by name and returns null when no resource has that name. The result
        /// comes back as object for the caller to cast, for example to Icon before it goes to
        /// SetTrayIcon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceObject(object e, object m) => ((ResourceManager)e).GetObject((string)m);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrayIcon(object e, object m) => ((NotifyIcon)e).Icon = (Icon)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrayText(object e, object m) => ((NotifyIcon)e).Text = (string)m;

        /// <summary>
        /// The tray icon only appears in the notification area while Visible is true; setting it to
        /// false removes the icon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrayVisible(object e, bool m) => ((NotifyIcon)e).Visible = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTrayMouseClick(object e, object m) => ((NotifyIcon)e).MouseClick += (MouseEventHandler)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetToolStripItems(object e) => ((ToolStrip)e).Items;

        /// <summary>
        /// Adds a whole array of items in one call; the argument must be a ToolStripItem[].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripItems(object e, object m) => ((ToolStripItemCollection)e).AddRange((ToolStripItem[])m);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(object e, object m) => ((Control)e).Name = (string)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlSize(object e, Size m) => ((Control)e).Size = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemName(object e, object m) => ((ToolStripItem)e).Name = (string)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemSize(object e, Size m) => ((ToolStripItem)e).Size = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemText(object e, object m) => ((ToolStripItem)e).Text = (string)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripItemClick(object e, object m) => ((ToolStripItem)e).Click += (EventHandler)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlAnchor(object e, AnchorStyles m) => ((Control)e).Anchor = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetScrollableAutoScroll(object e, bool m) => ((ScrollableControl)e).AutoScroll = m;

        /// <summary>
        /// Builds an opaque colour with alpha 255 from red, green and blue. Each component must lie
        /// in 0..255, or Color.FromArgb throws ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color CreateColor(int e, int m, int b) => Color.FromArgb(e, m, b);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlBackColor(object e, Color m) => ((Control)e).BackColor = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlContextMenuStrip(object e, object m) => ((Control)e).ContextMenuStrip = (ContextMenuStrip)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlLocation(object e, Point m) => ((Control)e).Location = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlMargin(object e, Padding m) => ((Control)e).Margin = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlPadding(object e, Padding m) => ((Control)e).Padding = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlTabIndex(object e, int m) => ((Control)e).TabIndex = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToolStripDropDownOpening(object e, object m) => ((ToolStripDropDown)e).Opening += (CancelEventHandler)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDropDownItems(object e) => ((ToolStripDropDownItem)e).DropDownItems;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object e) => ((Control)e).Controls;

        /// <summary>
        /// Takes the collection returned by GetControls or GetFormControls as its first argument,
        /// not the parent control itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControl(object e, object m) => ((Control.ControlCollection)e).Add((Control)m);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTreeViewBorderStyle(object e, BorderStyle m) => ((TreeView)e).BorderStyle = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTreeViewDrawMode(object e, TreeViewDrawMode m) => ((TreeView)e).DrawMode = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlFont(object e, object m) => ((Control)e).Font = (Font)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTreeViewFullRowSelect(object e, bool m) => ((TreeView)e).FullRowSelect = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTreeViewScrollable(object e, bool m) => ((TreeView)e).Scrollable = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTreeViewShowLines(object e, bool m) => ((TreeView)e).ShowLines = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlMouseDoubleClick(object e, object m) => ((Control)e).MouseDoubleClick += (MouseEventHandler)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlEnabled(object e, bool m) => ((Control)e).Enabled = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxSizeMode(object e, PictureBoxSizeMode m) => ((PictureBox)e).SizeMode = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabIndex(object e, int m) => ((PictureBox)e).TabIndex = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabStop(object e, bool m) => ((PictureBox)e).TabStop = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlAutoSize(object e, bool m) => ((Control)e).AutoSize = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlText(object e, object m) => ((Control)e).Text = (string)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object e, AutoScaleMode m) => ((ContainerControl)e).AutoScaleMode = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetWhiteColor() => Color.White;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormClientSize(object e, Size m) => ((Form)e).ClientSize = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormControlBox(object e, bool m) => ((Form)e).ControlBox = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFormControls(object e) => ((Control)e).Controls;

        /// <summary>
        /// Casts to frmMain rather than to Control because DoubleBuffered is protected, and code in
        /// frmMain can only reach it through a frmMain reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlDoubleBuffered(object e, bool m) => ((frmMain)e).DoubleBuffered = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormKeyPreview(object e, bool m) => ((Form)e).KeyPreview = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormMaximizeBox(object e, bool m) => ((Form)e).MaximizeBox = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormMinimizeBox(object e, bool m) => ((Form)e).MinimizeBox = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlMinimumSize(object e, Size m) => ((Control)e).MinimumSize = m;

        /// <summary>
        /// Does the same as SetControlName; both set Control.Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlIdentifier(object e, object m) => ((Control)e).Name = (string)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormStartPosition(object e, FormStartPosition m) => ((Form)e).StartPosition = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormClosing(object e, object m) => ((Form)e).FormClosing += (FormClosingEventHandler)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormLoad(object e, object m) => ((Form)e).Load += (EventHandler)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlPaint(object e, object m) => ((Control)e).Paint += (PaintEventHandler)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlResize(object e, object m) => ((Control)e).Resize += (EventHandler)m;

        /// <summary>
        /// Ends one layout suspension. Passing true runs any pending layout now; false leaves it
        /// for the next layout pass. ResumeControlLayoutDeferred below behaves the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object e, bool m) => ((Control)e).ResumeLayout(m);

        /// <summary>
        /// Closes the pairing opened by BeginInitialize on the same object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndInitialize(object e) => ((ISupportInitialize)e).EndInit();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayoutDeferred(object e, bool m) => ((Control)e).ResumeLayout(m);

        /// <summary>
        /// Forces a layout pass right away, which is needed after a ResumeLayout(false) to apply
        /// the layout that was held back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object e) => ((Control)e).PerformLayout();

        /// <summary>
        /// Mouse coordinates are relative to the control that raised the event, so they compare
        /// directly with that control's GetControlWidth and GetControlHeight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetMouseX(object e) => ((MouseEventArgs)e).X;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetControlWidth(object e) => ((Control)e).Width;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetMouseY(object e) => ((MouseEventArgs)e).Y;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetControlHeight(object e) => ((Control)e).Height;

        /// <summary>
        /// Reading Handle creates the window handle if it does not exist yet, so calling this early
        /// forces the handle to be created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr GetControlHandle(object e) => ((Control)e).Handle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MouseButtons GetMouseButton(object e) => ((MouseEventArgs)e).Button;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControlCursor(object e) => ((Control)e).Cursor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSizeNWSECursor() => Cursors.SizeNWSE;

        /// <summary>
        /// Uses Cursor's overloaded == operator, which compares the underlying cursor handles
        /// rather than object references.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreCursorsEqual(object e, object m) => (Cursor)e == (Cursor)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Properties.Settings GetAppSettings() => Properties.Settings.Default;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsTopmostSetting(object e) => ((Properties.Settings)e).IsTopmost;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxImage(object e, object m) => ((PictureBox)e).Image = (Image)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTopmostImage() => Properties.Resources.Topmost;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNotTopmostImage() => Properties.Resources.NotTopmost;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormTopMost(object e, bool m) => ((Form)e).TopMost = m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HideControl(object e) => ((Control)e).Hide();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color ParseHtmlColor(object e) => ColorTranslator.FromHtml((string)e);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlCursor(object e, object m) => ((Control)e).Cursor = (Cursor)m;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Cursor GetArrowCursor() => Cursors.Arrow;
    }
}
