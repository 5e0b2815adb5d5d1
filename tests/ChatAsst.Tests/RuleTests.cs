/*
 * Checks the main window's rules and error paths by driving frmMain in this process through the
 * UiTest helpers. Each test seeds ax_message with Insert and calls Start. It queues its dialog
 * handlers with OnDialog before the click that opens a modal dialog, because that click blocks
 * until the dialog closes. Afterwards it checks the message-box text, the table through Rows, or
 * the tree.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ChatAsst.Properties;
using Xunit;

namespace ChatAsst.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests : UiTest
    {
        [Fact]
        public void HotKeySettingReadsAndWritesItsTextForm()
        {
            // The text round-trips unchanged, so ToString writes the modifiers in the order Ctrl,
            // Alt, Shift, then the key.
            HotKeySetting all = HotKeySetting.FromString("Ctrl+Alt+Shift+F5");
            Assert.True(all.Ctrl && all.Alt && all.Shift);
            Assert.Equal(Keys.F5, all.Key);
            Assert.Equal("Ctrl+Alt+Shift+F5", all.ToString());

            // With only Alt given, the other two modifiers stay false and are left out of the
            // text.
            HotKeySetting one = HotKeySetting.FromString("Alt+K");
            Assert.False(one.Ctrl || one.Shift);
            Assert.Equal("Alt+K", one.ToString());
        }

        [Fact]
        public void AnEmptyFieldRefusesTheSave()
        {
            frmMain form = Start();
            Func<string> said = null;
            // AnswerMessageBox is queued inside the dialog's action, before Fill presses save,
            // because the save's message box opens modally within that press.
            OnDialog(false, dialog =>
            {
                said = AnswerMessageBox(DialogResult.OK);
                Fill(dialog, "A", "", "text");
                dialog.Close();
            });

            ClickPlus(form);

            // said is read only after ClickPlus returns, once both dialogs have closed; nothing is
            // inserted.
            Assert.Equal("各项均不能为空！", said());
            Assert.Empty(Rows());
        }

        [Fact]
        public void PastTwentyRowsTheFreeEditionRefusesAnInsertAndAnUpdate()
        {
            // Twenty-one rows are inserted straight into the table, one past the twenty-row cap,
            // so both the insert and the update must be refused.
            Insert(Enumerable.Range(1, 21).Select(i => "A/a/m" + i).ToArray());
            frmMain form = Start();
            Func<string> insertSaid = null, updateSaid = null;
            OnDialog(false, dialog =>
            {
                insertSaid = AnswerMessageBox(DialogResult.OK);
                Fill(dialog, "A", "a", "m22");
                dialog.Close();
            });
            ClickPlus(form);

            SelectMessage(form, "m1");
            OnDialog(false, dialog =>
            {
                updateSaid = AnswerMessageBox(DialogResult.OK);
                // Null leaves class and category as the edit dialog shows them for the selected
                // message m1.
                Fill(dialog, null, null, "changed");
                dialog.Close();
            });
            Field<ToolStripMenuItem>(form, "editMessageItem").PerformClick();

            Assert.Equal("数据更新失败！免费版限制20条数据！", insertSaid());
            Assert.Equal("数据更新失败！免费版限制20条数据！", updateSaid());
            // The table still holds exactly the 21 seeded rows, in mid order, with m1 unchanged.
            Assert.Equal(Enumerable.Range(1, 21).Select(i => "A/a/m" + i), Rows());
        }

        [Fact]
        public void CtrlCCopiesTheSelectedMessagesText()
        {
            Insert("A/a1/first");
            frmMain form = Start();
            // 256 is the Windows WM_KEYDOWN message, passed along with Ctrl+C.
            Message key = Message.Create(form.Handle, 256, (IntPtr)(int)Keys.C, IntPtr.Zero);
            // With no node selected, Ctrl+C shows a message box instead of copying.
            Field<TreeView>(form, "messageTree").SelectedNode = null;
            var said = AnswerMessageBox(DialogResult.OK);
            Call(form, "ProcessCmdKey", key, Keys.Control | Keys.C);
            Assert.Equal("请选择要复制的消息！", said());

            SelectMessage(form, "first");
            Call(form, "ProcessCmdKey", key, Keys.Control | Keys.C);

            Assert.Equal("first", Clipboard.GetText());
        }

        [Fact]
        public void TheMenusOpenOnlyOnAMessageAndAChosenClass()
        {
            Insert("A/a1/first");
            frmMain form = Start();
            TreeView tree = Field<TreeView>(form, "messageTree");
            ContextMenuStrip messageMenu = Field<ContextMenuStrip>(form, "messageContextMenu");
            ContextMenuStrip classMenu = Field<ContextMenuStrip>(form, "categoryContextMenu");

            // Top-level nodes are categories, so the message menu refuses to open on one.
            tree.SelectedNode = tree.Nodes[0];
            CancelEventArgs onCategory = new CancelEventArgs();
            Call(messageMenu, "OnOpening", onCategory);
            Assert.True(onCategory.Cancel);

            // A current class that matches no row makes the class menu refuse to open and clear
            // the setting.
            Settings.Default.CurrentCategory = "gone";
            CancelEventArgs onGoneClass = new CancelEventArgs();
            Call(classMenu, "OnOpening", onGoneClass);
            Assert.True(onGoneClass.Cancel);
            Assert.Equal("", Settings.Default.CurrentCategory);
        }

        [Fact]
        public void WhatTheClicksWriteIsWhatTheDialogsAndTheNextStartRead()
        {
            // The second frmMain shows only class B and starts topmost, so both clicks carry over
            // into the next start.
            Insert("A/a1/first", "B/b1/second");
            frmMain form = Start();
            ClickClass(form, "B");
            Call(Field<PictureBox>(form, "topmostPicture"), "OnMouseClick", Mouse(MouseButtons.Left));
            string preselected = null;
            OnDialog(false, dialog => { preselected = dialog.Controls["cbClass"].Text; dialog.Close(); });
            ClickPlus(form);
            form.Dispose();

            frmMain next = Start();

            Assert.Equal("B", preselected);
            Assert.True(next.TopMost);
            Assert.Equal(new[] { "b1: second" }, Tree(next));
        }
    }
}
