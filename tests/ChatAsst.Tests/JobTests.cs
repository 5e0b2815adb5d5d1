/*
 * Drives the main form through xUnit facts, one per job, each beginning with an empty database and
 * a fresh frmMain from Start. Most facts seed messages with Insert, using "class/category/content"
 * paths. They act on the form's private controls through Field and Call, invoking handlers such as
 * OnMouseUp or WndProc directly rather than sending real input. They then check the result in
 * three places: the database through Rows, the class buttons through Buttons, and the message tree
 * through Tree, whose entries read "category: content". A few facts also read Settings.Default,
 * the clipboard, Application.OpenForms or the system metrics.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ChatAsst.Properties;
using SystemHelpers;
using Xunit;

namespace ChatAsst.Tests
{
    /// <summary>One test a job of JOBS.md, in its order.</summary>
    public class JobTests : UiTest
    {
        [Fact]
        public void StartShowsOnlyPlusOnAnEmptyDatabase()
        {
            frmMain form = Start();

            Assert.Equal("客服聊天助手1.0 免费版", Field<Label>(form, "statusLabel").Text);
            // With no rows, the content panel holds nothing but the "+" button.
            Assert.Equal(new[] { "+" }, Buttons(form));
        }

        [Fact]
        public void StartSelectsTheLastClassAndFillsItsTree()
        {
            Insert("A/a1/first", "B/b1/second", "B/b2/third");
            // CurrentCategory picks the class selected at start, so the tree lists only B's two
            // messages and not A's.
            Settings.Default.CurrentCategory = "B";

            frmMain form = Start();

            Assert.Equal(new[] { "A", "B", "+" }, Buttons(form));
            Assert.Equal(new[] { "b1: second", "b2: third" }, Tree(form));
        }

        [Fact]
        public void PlusAddsAMessageAndRebuildsTheButtons()
        {
            frmMain form = Start();
            // The handler fills the next dialog the form opens; the added row comes back from Rows
            // in the same "class/category/content" form.
            OnDialog(false, dialog => Fill(dialog, "问候", "开场", "您好，请问有什么可以帮您？"));

            ClickPlus(form);

            Assert.Equal(new[] { "问候/开场/您好，请问有什么可以帮您？" }, Rows());
            Assert.Equal(new[] { "问候", "+" }, Buttons(form));
            Assert.Equal(new[] { "开场: 您好，请问有什么可以帮您？" }, Tree(form));
        }

        [Fact]
        public void AClassButtonShowsItsMessagesAndNamesTheTrayIcon()
        {
            Insert("A/a1/first", "B/b1/second");
            frmMain form = Start();

            ClickClass(form, "B");

            Button[] buttons = Field<FlowLayoutPanel>(form, "contentPanel").Controls.Cast<Button>().ToArray();
            // Buttons run in class order, so index 1 is B. The clicked class takes the dark green
            // and the other class stays white.
            Assert.Equal(ColorTranslator.FromHtml("#104D20"), buttons[1].BackColor);
            Assert.Equal(Color.White.ToArgb(), buttons[0].BackColor.ToArgb());
            Assert.Equal(new[] { "b1: second" }, Tree(form));
            // The tray icon's text puts the selected class on its own first line.
            Assert.Equal("B\r\n客服聊天助手", Field<NotifyIcon>(form, "trayIcon").Text);
        }

        [Fact]
        public void CopyingAMessageFollowsTheAfterCopyChoice()
        {
            Insert("A/a1/first", "A/a1/second");
            frmMain form = Start();

            // SelectMessage returns the message tree, which the later steps reuse for further
            // mouse calls.
            TreeView tree = SelectMessage(form, "first");
            Call(tree, "OnMouseUp", Mouse(MouseButtons.Left));
            Assert.Equal("first", Clipboard.GetText());
            // With the after-copy choice Start leaves, a left mouse-up copies the message and
            // opens a TransparentPopupForm.
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is TransparentPopupForm);

            // Choice 1 copies on a double click and then asks for the window to be minimized.
            Settings.Default.CopiedEvent = 1;
            SelectMessage(form, "second");
            Call(tree, "OnMouseDoubleClick", Mouse(MouseButtons.Left));
            Assert.Equal("second", Clipboard.GetText());
            // Without a window manager X never iconifies the window: read the state that it asked for.
            Assert.Equal(FormWindowState.Minimized, Field<FormWindowState>(form, "window_state"));

            // The window is set back to Normal so the next case starts from a restored window.
            form.WindowState = FormWindowState.Normal;
            // Choice 2 copies from the context menu and then hides the form.
            Settings.Default.CopiedEvent = 2;
            SelectMessage(form, "first");
            Field<ToolStripMenuItem>(form, "copyMessageItem").PerformClick();
            Assert.Equal("first", Clipboard.GetText());
            Assert.False(form.Visible);
        }

        [Fact]
        public void TheAfterCopyChoiceShowsCheckedTheNextTime()
        {
            Insert("A/a1/first");
            frmMain form = Start();
            // The menu item writes 2 into CopiedEvent; the next form then rebuilds its checks from
            // that setting when the menu opens.
            Field<ToolStripMenuItem>(form, "copiedHideItem").PerformClick();
            Assert.Equal(2, Settings.Default.CopiedEvent);
            form.Dispose();

            frmMain next = Start();
            SelectMessage(next, "first");
            Call(Field<ContextMenuStrip>(next, "messageContextMenu"), "OnOpening", new CancelEventArgs());

            Assert.True(Field<ToolStripMenuItem>(next, "copiedHideItem").Checked);
            Assert.False(Field<ToolStripMenuItem>(next, "copiedNoneItem").Checked);
        }

        [Fact]
        public void CtrlEEditsTheSelectedMessage()
        {
            Insert("A/a1/first");
            // The message's mid is read from the database so that the dialog title can be checked
            // against it.
            long mid = (long)NativeHelper.ExecuteDataSetQuery("SELECT mid FROM ax_message").Tables[0].Rows[0][0];
            frmMain form = Start();
            SelectMessage(form, "first");
            string title = null, shown = null;
            OnDialog(false, dialog =>
            {
                title = dialog.Text;
                shown = dialog.Controls["cbClass"].Text + "/" + dialog.Controls["cbCategory"].Text + "/" + dialog.Controls["rtbContent"].Text;
                // Null class and category leave the shown values in place, so only the content
                // changes.
                Fill(dialog, null, null, "changed");
            });

            // 256 is WM_KEYDOWN; ProcessCmdKey receives Ctrl+E as its key data.
            Message key = Message.Create(form.Handle, 256, (IntPtr)(int)Keys.E, IntPtr.Zero);
            Call(form, "ProcessCmdKey", key, Keys.Control | Keys.E);

            Assert.Equal("更新消息#" + mid, title);
            Assert.Equal("A/a1/first", shown);
            Assert.Equal(new[] { "A/a1/changed" }, Rows());
            Assert.Equal(new[] { "a1: changed" }, Tree(form));
        }

        [Fact]
        public void DeletingAMessageRemovesItsRowAndNode()
        {
            Insert("A/a1/first", "A/a1/second");
            frmMain form = Start();
            SelectMessage(form, "first");
            // AnswerMessageBox answers the next message box with Yes and returns a function that
            // gives the text the box showed.
            var said = AnswerMessageBox(DialogResult.Yes);

            Field<ToolStripMenuItem>(form, "deleteMessageItem").PerformClick();

            Assert.Equal("真的要删除选中消息？", said());
            Assert.Equal(new[] { "A/a1/second" }, Rows());
            Assert.Equal(new[] { "a1: second" }, Tree(form));
        }

        [Fact]
        public void DeletingAClassDeletesOnlyItsRows()
        {
            Insert("A/a1/first", "A/a2/second", "B/b1/third");
            frmMain form = Start();
            ClickClass(form, "A");
            CancelEventArgs opening = new CancelEventArgs();
            // Opening the class menu after selecting A must not cancel it, or the delete item
            // would not be reachable.
            Call(Field<ContextMenuStrip>(form, "categoryContextMenu"), "OnOpening", opening);
            var said = AnswerMessageBox(DialogResult.Yes);

            Field<ToolStripMenuItem>(form, "deleteCategoryItem").PerformClick();

            Assert.False(opening.Cancel);
            Assert.Equal("真的要删除选中类别【A】及类别下所有消息吗？", said());
            // Both of A's categories go, and B's row is left untouched.
            Assert.Equal(new[] { "B/b1/third" }, Rows());
            Assert.Equal(new[] { "B", "+" }, Buttons(form));
        }

        [Fact]
        public void TheSettingsMenuStoresAPressedHotkey()
        {
            frmMain form = Start();
            string shown = null;
            OnDialog(false, dialog =>
            {
                TextBox box = (TextBox)dialog.Controls["tbHotKey"];
                shown = box.Text;
                Call(box, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Shift | Keys.F2));
                ((Button)dialog.Controls["btnSave"]).PerformClick();
            });

            Field<ToolStripMenuItem>(form, "traySettingsItem").PerformClick();

            // The text box first shows the stored hotkey, whose key parses to Oemtilde; the key
            // press then replaces it before the save.
            Assert.Equal(Keys.Oemtilde, HotKeySetting.FromString(shown).Key);
            Assert.Equal("Ctrl+Shift+F2", Settings.Default.MyHotKey);
        }

        [Fact]
        public void ExitSavesThePlaceAndSizeThatTheNextStartRestores()
        {
            frmMain form = Start();
            form.Location = new Point(40, 60);
            form.Size = new Size(400, 500);
            // Exit ends the process once the settings are saved; stop it at the save.
            Settings.Default.SettingsSaving += Stop;
            try
            {
                // PerformClick rethrows the exception thrown by Stop, so the exit goes no further
                // than the save.
                Assert.Throws<OperationCanceledException>(() => Field<ToolStripMenuItem>(form, "trayExitItem").PerformClick());
            }
            finally
            {
                Settings.Default.SettingsSaving -= Stop;
            }
            form.Dispose();

            // The next start reads the place and size back from Settings.Default in this same
            // process.
            frmMain next = Start();

            Assert.Equal(new Point(40, 60), next.Location);
            // The saved size is the window's with a 16-pixel frame; the next start drops the frame it then has.
            Assert.Equal(new Size(416, 516), Settings.Default.WindowSize);
            // The ranges accept the restored size whether or not the frame has been removed yet.
            Assert.InRange(next.Width, 400, 416);
            Assert.InRange(next.Height, 500, 516);
        }

        /// <summary>
        /// Hooked to SettingsSaving, this throws at the first save, so the click that triggered the
        /// save fails instead of ending the test run.
        /// </summary>
        private static void Stop(object sender, CancelEventArgs e)
        {
            throw new OperationCanceledException();
        }

        [Fact]
        public void ALeftClickOnTheTrayIconShowsTheWindow()
        {
            frmMain form = Start();
            form.Hide();

            Call(Field<NotifyIcon>(form, "trayIcon"), "OnMouseDown", Mouse(MouseButtons.Left));

            Assert.True(form.Visible);
        }

        [Fact]
        public void TheHotkeyTogglesTheWindow()
        {
            frmMain form = Start();

            // The first WM_HOTKEY carrying ID_HOTKEY hides the shown form, and the second shows it
            // again.
            Call(form, "WndProc", Message.Create(form.Handle, HotKey.WM_HOTKEY, (IntPtr)HotKey.ID_HOTKEY, IntPtr.Zero));
            Assert.False(form.Visible);
            Call(form, "WndProc", Message.Create(form.Handle, HotKey.WM_HOTKEY, (IntPtr)HotKey.ID_HOTKEY, IntPtr.Zero));
            Assert.True(form.Visible);
        }

        [Fact]
        public void ASecondStartAsksTheRunningOneToShowItself()
        {
            frmMain running = Start();
            running.Hide();
            // Holding the named mutex makes the entry point meet an instance that is already
            // running. Assert.Single then checks that no second frmMain was opened.
            using (new Mutex(true, "Global\\ChatAsst"))
            {
                typeof(frmMain).Assembly.EntryPoint.Invoke(null, null);
            }
            Assert.Single(Application.OpenForms.Cast<Form>(), f => f is frmMain);

            // ShowMessageId is delivered straight to the running form, which must then show
            // itself.
            Call(running, "WndProc", Message.Create(running.Handle, NativeHelper.ShowMessageId, IntPtr.Zero, IntPtr.Zero));

            Assert.True(running.Visible);
        }

        [Fact]
        public void ThePinFlipsAlwaysOnTopAndTheDialogsFollowIt()
        {
            frmMain form = Start();
            PictureBox pin = Field<PictureBox>(form, "topmostPicture");
            Image before = pin.Image;

            Call(pin, "OnMouseClick", Mouse(MouseButtons.Left));
            // Entering the pin again refreshes its tooltip so that it describes the new state.
            Call(pin, "OnMouseEnter", EventArgs.Empty);

            Assert.True(Settings.Default.IsTopmost);
            Assert.True(form.TopMost);
            Assert.NotSame(before, pin.Image);
            Assert.Equal("取消置顶", Field<ToolTip>(form, "balloonHints").GetToolTip(pin));
            bool dialogTopMost = false;
            // The dialog closes itself at once, so ClickPlus returns after the dialog's TopMost
            // has been captured.
            OnDialog(false, dialog => { dialogTopMost = dialog.TopMost; dialog.Close(); });
            ClickPlus(form);
            Assert.True(dialogTopMost);

            Call(pin, "OnMouseClick", Mouse(MouseButtons.Left));
            Assert.False(Settings.Default.IsTopmost);
            Assert.False(form.TopMost);
        }

        [Fact]
        public void TheMinimizePictureEscAndClosingHideTheWindow()
        {
            frmMain form = Start();

            Call(Field<PictureBox>(form, "minimizePicture"), "OnMouseClick", Mouse(MouseButtons.Left));
            Assert.False(form.Visible);

            form.Show();
            Call(form, "OnKeyDown", new KeyEventArgs(Keys.Escape));
            Assert.False(form.Visible);

            form.Show();
            form.Close();
            Assert.False(form.Visible);
            // Closing only hides the form; it stays undisposed.
            Assert.False(form.IsDisposed);
        }

        [Fact]
        public void TheTitleAreaDragsAndTheEdgesResize()
        {
            frmMain form = Start();
            // A press at (50, 10) falls in the title area. The moves after it test the edges.
            Call(form, "OnMouseDown", Mouse(MouseButtons.Left, 50, 10));

            Call(form, "OnMouseMove", Mouse(MouseButtons.None, form.Width - 2, 100));
            Assert.Equal(Cursors.SizeWE, form.Cursor);
            Cursor.Position = new Point(form.Left + 420, form.Top + 100);
            // The width follows the screen cursor and not the event point: with the cursor at Left
            // + 420, the width becomes 420.
            Call(form, "OnMouseMove", Mouse(MouseButtons.Left, form.Width - 2, 100));
            Assert.Equal(420, form.Width);

            Call(form, "OnMouseMove", Mouse(MouseButtons.None, 100, form.Height - 2));
            Assert.Equal(Cursors.SizeNS, form.Cursor);
        }

        [Fact]
        public void TheWheelOverTheMessagesScrollsTheirPanel()
        {
            // Twenty categories fill enough of the tree that its panel can scroll.
            Insert(Enumerable.Range(1, 20).Select(i => "A/c" + i + "/m" + i).ToArray());
            frmMain form = Start();

            Call(Field<TreeView>(form, "messageTree"), "OnMouseWheel", Mouse(MouseButtons.None, delta: -120));

            // One notch of -120 scrolls by 120 / 10 lines' worth per wheel line. With 3 lines per
            // notch that gives 12 * 3 = 36.
            Assert.Equal(120 / 10 * SystemInformation.MouseWheelScrollLines, Field<Panel>(form, "contentPanel2").VerticalScroll.Value);
        }

        [Fact]
        public void HoveringGivesThePicturesAndPlusTheirLooks()
        {
            frmMain form = Start();
            PictureBox hide = Field<PictureBox>(form, "minimizePicture");
            ToolTip hints = Field<ToolTip>(form, "balloonHints");

            Call(hide, "OnMouseEnter", EventArgs.Empty);
            Assert.Equal(ColorTranslator.FromHtml("#E5E5E5"), hide.BackColor);
            Assert.Equal(Cursors.Hand, hide.Cursor);
            Assert.Equal("最小化到托盘 (ESC)", hints.GetToolTip(hide));

            Call(hide, "OnMouseLeave", EventArgs.Empty);
            Assert.Equal(Color.White, hide.BackColor);
            Assert.Equal(Cursors.Arrow, hide.Cursor);

            Call(Field<PictureBox>(form, "topmostPicture"), "OnMouseEnter", EventArgs.Empty);
            Assert.Equal("窗口置顶", hints.GetToolTip(Field<PictureBox>(form, "topmostPicture")));

            Button plus = Field<FlowLayoutPanel>(form, "contentPanel").Controls.Cast<Button>().Last();
            // The plus button sets its tooltip on a mouse press, even with no button held.
            Call(plus, "OnMouseDown", Mouse(MouseButtons.None));
            Assert.Equal("添加新的消息文本", hints.GetToolTip(plus));
        }

        [Fact]
        public void TheScrollBarWidthReachesTheSystem()
        {
            byte[] before = NonClientMetrics();

            Assert.True(ScrollBarHelper.SetSystemScrollBarWidth(20));

            // iScrollWidth and iScrollHeight take the width; the fonts and the other metrics stay.
            byte[] after = NonClientMetrics();
            Assert.Equal(20, BitConverter.ToInt32(after, 8));
            Assert.Equal(20, BitConverter.ToInt32(after, 12));
            // Copying the two old widths back over the new ones lets the equality check every
            // other byte of the structure.
            Array.Copy(before, 8, after, 8, 8);
            Assert.Equal(before, after);
        }

        [DllImport("user32.dll")]
        private static extern bool SystemParametersInfo(uint action, uint param, byte[] metrics, uint winIni);

        /// <summary>The system's NONCLIENTMETRICSW, as SPI_GETNONCLIENTMETRICS reads it.</summary>
        private static byte[] NonClientMetrics()
        {
            // 504 bytes is NONCLIENTMETRICSW including its padded-border field. cbSize must hold
            // that length at offset 0 before 0x29 reads the structure.
            byte[] metrics = new byte[504];
            BitConverter.GetBytes(metrics.Length).CopyTo(metrics, 0);
            Assert.True(SystemParametersInfo(0x29, (uint)metrics.Length, metrics, 0));
            return metrics;
        }

        [Fact]
        public void ThePopupWithoutAnOwnerStandsAtTheFootOfTheScreen()
        {
            TransparentPopupForm.ShowPopup();

            Form popup = Application.OpenForms.Cast<Form>().Single(f => f is TransparentPopupForm);
            Assert.Null(popup.Owner);
            // A popup with no owner sits 45 pixels above the bottom of the working area. For a
            // bottom of 1040 and a height of 100, Top is 895.
            Assert.Equal(Screen.GetWorkingArea(popup).Bottom - popup.Height - 45, popup.Top);
        }
    }
}
