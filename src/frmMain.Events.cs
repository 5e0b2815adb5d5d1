/*
 * Handles the main window's lifecycle and menu events. Closing and Escape only hide the window,
 * the tray icon brings it back, and the exit item saves window state and settings before killing
 * the process. The copied-action menu items store 0, 1 or 2 in Settings.CopiedEvent.
 * CopySelectedMessage reads that value after putting a message on the clipboard, then shows a
 * popup, minimizes or hides. Edit and delete act on the selected tree node, whose Tag holds the
 * row's mid. Category actions use Settings.CurrentCategory as the current class. A successful edit
 * or category delete rebuilds the list through BuildCategoryButtons, while a message delete
 * removes only its node.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SystemHelpers;

namespace ChatAsst
{
    public partial class frmMain : Form
    {
		#region Windows操作函数

        /// <summary>
        /// 退出程序前保存窗口状态
        /// </summary>
        private void OnExitClick(object e, EventArgs m)
        {
            // The tray icon is hidden and disposed first, so it does not stay in the notification
            // area once the process is gone.
            this.trayIcon.Visible = false;
            this.trayIcon.Dispose();
            UnregisterHotKey(this.Handle);

            // Location and size are saved only for a normal window, because a minimized or
            // maximized form does not report its restored bounds. IsSaved records that the stored
            // bounds are usable.
            Properties.Settings.Default.WindowState = (int)this.WindowState;

            if (this.WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.WindowLocation = this.Location;
                // The stored size is 16 px larger in each dimension than the current size, so
                // 400×300 is saved as 416×316.
                Properties.Settings.Default.WindowSize = new Size(this.Size.Width + 16, this.Size.Height + 16);
                Properties.Settings.Default.IsSaved = true;
            }

            // Kill ends the process without a normal shutdown, so settings are saved first. The
            // window's own close path only hides it, which makes this item the way the program
            // exits.
            Properties.Settings.Default.Save();
            Process.GetCurrentProcess().Kill();
        }
        
        /// <summary>
        /// 调整面板布局
        /// </summary>
        private void OnPanelLayout(object e, EventArgs m)
        {
            Size cs = this.ClientSize;
            // contentPanel2 fills the client area below the button strip, less 2 px. For example,
            // a 500 px client height with an 80 px strip gives 418 px.
            int h = cs.Height - this.contentPanel.Height;
            this.contentPanel2.Height = h - 2;
            this.contentPanel2.Location = new Point(0, this.contentPanel.Height);
            this.Padding = new Padding(0, 0, 1, 1);
            // The tree is repainted because OnDrawTreeNode cuts text against ClientSize, which may
            // have changed.
            this.messageTree.Invalidate();
        }
        
        /// <summary>
        /// 窗口重绘时设置非客户区渲染并扩展边框到客户区
        /// </summary>
        private void OnPaintGlassFrame(object e, PaintEventArgs m)
        {
            int c = 2;
            // The last argument, 4, is the byte size of the int passed by reference. Both DWM
            // calls run on every paint of the form.
            DwmSetWindowAttribute(this.Handle, 2, ref c, 4);
            MARGINS mr = new MARGINS();
            mr.bottomHeight = 1;
            mr.leftWidth = 1;
            mr.rightWidth = 1;
            mr.topHeight = 1;
            DwmExtendFrameIntoClientArea(this.Handle, ref mr);
        }
        
        /// <summary>
        /// 关闭按钮隐藏窗口
        /// </summary>
        private void OnFormClosing(object e, FormClosingEventArgs m)
        {
            // Every close request is cancelled so the form stays alive; only OnExitClick ends the
            // program.
            this.Hide();
            m.Cancel = true;
        }
        
        /// <summary>
        /// 按ESC隐藏窗口
        /// </summary>
        private void OnEscapeKeyPress(object e, KeyPressEventArgs m)
        {
            if (m.KeyChar == 27)
            {
                this.Hide();
            }
        }
        
        #endregion
        
        #region 状态栏和菜单事件

        /// <summary>
        /// 右键菜单复制选中消息
        /// </summary>
        private void OnCopyMessageClick(object e, EventArgs m)
        {
            // Reuses the tree's mouse-up logic with null arguments, which that handler never
            // reads. Because that logic checks the live modifier keys, holding Ctrl while choosing
            // this item edits instead of copying.
            OnMessageTreeMouseUp(null, null);
        }
        
        /// <summary>
        /// 托盘图标左键单击显示主窗口
        /// </summary>
        private void OnTrayIconMouseDown(object e, MouseEventArgs m)
        {
            if (m.Button == MouseButtons.Left)
            {
                this.Show();
                // Restores the process main window only when it is minimized, then brings it to
                // the foreground.
                Process p = Process.GetCurrentProcess();
                IntPtr c = p.MainWindowHandle;

                if (NativeHelper.IsIconic(c))
                {
                    NativeHelper.ShowWindowAsync(c, NativeHelper.StateCode);
                }

                NativeHelper.SetForegroundWindow(c);
            }
        }
        
        /// <summary>
        /// 右键菜单打开前根据复制后动作设置选中项
        /// </summary>
        private void OnContextMenuOpening(object e, CancelEventArgs m)
        {   
            // The menu opens only for a message node. An empty tree, no selection, or a selected
            // category node (one with no parent) cancels it.
            if (this.messageTree.Nodes.Count <= 0
                || null == this.messageTree.SelectedNode
                || null == this.messageTree.SelectedNode.Parent)
            {
                m.Cancel = true;
                return;
            }

            // Only the stored option's item is checked here; nothing is unchecked. The three click
            // handlers below set all three items each time.
            switch (Properties.Settings.Default.CopiedEvent)
            {
                case 1:
                    {
                        this.copiedMinimizeItem.Checked = true;
                    }
                    break;
                case 2:
                    {
                        this.copiedHideItem.Checked = true;
                    }
                    break;
                default:
                    this.copiedNoneItem.Checked = true;
                    break;
            }
        }
        
        /// <summary>
        /// 复制消息后弹出提示
        /// </summary>
        private void OnCopiedNoneClick(object e, EventArgs m)
        {
            // Values 0, 1 and 2 are the cases CopySelectedMessage switches on. They reach disk
            // only when the settings are saved at exit.
            this.copiedNoneItem.Checked = true;
            this.copiedMinimizeItem.Checked = false;
            this.copiedHideItem.Checked = false;
            Properties.Settings.Default.CopiedEvent = 0;
        }
        
        /// <summary>
        /// 复制消息后最小化窗口
        /// </summary>
        private void OnCopiedMinimizeClick(object e, EventArgs m)
        {
            this.copiedNoneItem.Checked = false;
            this.copiedMinimizeItem.Checked = true;
            this.copiedHideItem.Checked = false;
            Properties.Settings.Default.CopiedEvent = 1;
        }
        
        /// <summary>
        /// 复制消息后隐藏窗口
        /// </summary>
        private void OnCopiedHideClick(object e, EventArgs m)
        {
            this.copiedNoneItem.Checked = false;
            this.copiedMinimizeItem.Checked = false;
            this.copiedHideItem.Checked = true;
            Properties.Settings.Default.CopiedEvent = 2;
        }
        
        #endregion
        
        #region 场景操作
        
        /// <summary>检查当前类别按钮是否存在</summary>
		private bool CategoryButtonExists(String e)
		{
			
			// Compares each control's Text, including the + button's, with
			// Settings.CurrentCategory and stops at the first match.
			bool m = false;
			
			foreach (Control c in this.contentPanel.Controls)
			{
				if (c.Text == Properties.Settings.Default.CurrentCategory)
				{
					m = true;
					break;
				}
				
			}
			
			return m;
		}

		/// <summary>
		/// 编辑选中消息
		/// </summary>
		private void OnEditMessageClick(object e, EventArgs m)
		{
			TreeNode t = this.messageTree.SelectedNode;

			if (null == t)
			{
				return;
			}

			// Nodes with children are category nodes, which have no mid in their Tag, so the
			// method returns without editing.
			if (t.Nodes.Count > 0)
			{
				return;
			}

			frmMessage fm = new frmMessage();
			// Sets the row's mid and m_blUpdate before the dialog opens.
			fm.m_nMid = Convert.ToInt32(t.Tag);
			fm.m_blUpdate = true;

			if (DialogResult.Yes != fm.ShowDialog())
			{
				return;
			}

			BuildCategoryButtons();
		}

		/// <summary>
		/// 选中删除消息
		/// </summary>

		private void OnDeleteMessageClick(object e, EventArgs m)
		{
			// Confirmation is asked before the selection is checked, so answering Yes with nothing
			// selected simply returns.
			if (DialogResult.No == MessageBox.Show("真的要删除选中消息？",
				"客服聊天助手",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question))
			{
				return;
			}

            TreeNode t = this.messageTree.SelectedNode;

            if (null == t)
			{
				return;
			}

            // A category node has a null tag, which converts to 0. AUTOINCREMENT ids start at 1,
            // so no row matches and the failure message is shown while the node is kept.
            int  l = Convert.ToInt32(t.Tag);
            if (0 >= NativeHelper.ExecuteUpdateCount("DELETE FROM ax_message WHERE mid = " + l.ToString()))
			{
				MessageBox.Show("删除失败！");
				return;
			}

			t.Remove();

			// Shrinks the tree by one row for the removed leaf, keeping Height at node count ×
			// ItemHeight.
			this.messageTree.Height = this.messageTree.Height - this.messageTree.ItemHeight;
		}


		/// <summary>
		/// 选中删除类别菜单
		/// </summary>
		private void OnDeleteCategoryClick(object e, EventArgs m)
		{
			if (DialogResult.No == MessageBox.Show("真的要删除选中类别【" +
				Properties.Settings.Default.CurrentCategory
				+ "】及类别下所有消息吗？",
				"客服聊天助手",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question))
			{
				return;
			}

			// ?? turns a null setting into an empty string before quotes are doubled, so a class
			// name containing ' stays inside the literal.
			string s = (Properties.Settings.Default.CurrentCategory ?? "").Replace("'", "''");

			if (0 >= NativeHelper.ExecuteUpdateCount(String.Format("DELETE FROM ax_message WHERE class ='{0}' ", s)))
			{
				MessageBox.Show("删除失败！");
				return;
			}

			// Cleared so the rebuild falls back to the first remaining button.
			Properties.Settings.Default.CurrentCategory = "";

			BuildCategoryButtons();
		}
        #endregion

		#region 文件操作及事件处理
        
        /// <summary>
        /// 类别菜单打开前检查选中类别
        /// </summary>
        private void OnCategoryMenuOpening(object e, CancelEventArgs m)
        {
			// A stored class with no matching button is cleared. An empty class then cancels the
			// menu, so the category menu opens only while its class has a button.
			if (!CategoryButtonExists(Properties.Settings.Default.CurrentCategory))
            {
                Properties.Settings.Default.CurrentCategory = "";
            }

            if (String.IsNullOrEmpty(Properties.Settings.Default.CurrentCategory))
            {
                m.Cancel = true;
            }
        }

		#endregion
        
        /// <summary>
        /// 设置菜单
        /// </summary>
        private void OnSettingsClick(object e, EventArgs m)
		{
			frmSetting fs = new frmSetting();
			fs.ShowDialog();
		}

        /// <summary>复制消息并按设置处理窗口</summary>
        private void CopySelectedMessage(String e)
        {
            // Copies first, then applies the stored CopiedEvent: 1 minimizes, 2 hides, and 0 or
            // any other value shows the transparent popup for this form.
            CopyToClipboard(e);

            switch (Properties.Settings.Default.CopiedEvent)
            {
                case 1:
                    {
                        this.WindowState = FormWindowState.Minimized;
                    }
                    break;
                case 2:
                    {
                        this.Hide();
                    }
                    break;
                default:
                    {
                        ShowTransparentPopup(this);
                    }
                    break;
            }
        }
        
		/// <summary>
		/// 单击选中的树状条目
		/// </summary>
		private void OnMessageTreeMouseUp(object e, MouseEventArgs m)
		{
			TreeNode t = this.messageTree.SelectedNode;

			if (null == t)
			{
				return;
			}

			if (null == t.Parent)
			{
				return;
			}

			// Reads the live keyboard state rather than the event args, which are null when this
			// runs from the context menu. Ctrl edits the message; otherwise its text is copied.
			if ((ModifierKeys & Keys.Control)
			    == Keys.Control)
			{
				OnEditMessageClick(null, null);
			}
			else
			{
				this.CopySelectedMessage(t.Text);
			}

			// Focus returns to the tree after the copy or edit.
			this.messageTree.BringToFront();
			this.messageTree.Select();
		}

	}
}
