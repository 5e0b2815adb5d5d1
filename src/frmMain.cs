/*
 * Implements the main window as a borderless form with its own dragging, edge resizing, tray and
 * pin buttons, a hot key that toggles its visibility, and an owner-drawn message tree.
 * InitializeUi does the setup once the form loads: it restores the saved bounds, registers the hot
 * key and attaches the mouse, keyboard and drawing handlers. WndProc later receives that hot key,
 * or a show message, and either hides the form or restores it and brings it to the front. The
 * mouse handlers share the form's Cursor, which records which edge is being resized.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SystemHelpers;

namespace ChatAsst
{
    public partial class frmMain : Form
    {
		[DllImport("user32.dll")]
		private static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("dwmapi.dll")]
		private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

		[DllImport("dwmapi.dll")]
		private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

		public frmMain()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Does nothing within 10 pixels of the right or bottom edge, so a press in the 5-pixel
		/// resize zone never starts a drag. Otherwise it releases mouse capture and sends a fixed
		/// system message to the form's own handle.
		/// </summary>
		private void DragWindowOnMouseDown(object e, MouseEventArgs m)
		{
			if (m.X < this.Width - 10 && m.Y < this.Height - 10)
			{
				frmMain.ReleaseCapture();
				frmMain.SendMessage(base.Handle, 274, 61458, 0);
			}
		}

		private void HandleFormMouseMove(object e, MouseEventArgs m)
		{
			// The resize applied here uses the cursor chosen on the previous move. The new size is
			// taken from the screen mouse position minus the form's Left and Top.
			if (m.Button == MouseButtons.Left)
			{
				if (this.Cursor == Cursors.SizeNWSE)
				{
					this.Width = Control.MousePosition.X - this.Left;
					this.Height = Control.MousePosition.Y - this.Top;
				}
				else if (this.Cursor == Cursors.SizeWE)
				{
					this.Width = Control.MousePosition.X - this.Left;
				}
				else if (this.Cursor == Cursors.SizeNS)
				{
					this.Height = Control.MousePosition.Y - this.Top;
				}
			}
			// Sets the resize cursor from the pointer's position on the form. With Width 400 and
			// Height 300, the point (397,298) gives SizeNWSE. At (397,295) the corner test uses a
			// strict comparison, so it gives SizeWE instead.
			Point point = m.Location;
			if (point.X >= this.Width - 5)
			{
				if (point.Y > this.Height - 5)
				{
					this.Cursor = Cursors.SizeNWSE;
				}
				else
				{
					this.Cursor = Cursors.SizeWE;
				}
			}
			else if (point.Y >= this.Height - 5)
			{
				this.Cursor = Cursors.SizeNS;
			}
			else
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void OnFormMouseLeave(object e, EventArgs m)
		{
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Handles only the two listed message codes. Ctrl+C copies the selected node's text and
		/// Ctrl+E opens the editor with null sender and args. Either key acts only when the node
		/// has a Tag, and shows a prompt when nothing is selected.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (msg.Msg == 256 || msg.Msg == 260)
			{
				if (keyData == (Keys.C | Keys.Control))
				{
					if (this.messageTree.SelectedNode == null)
					{
						MessageBox.Show("请选择要复制的消息！", "客服聊天助手", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else if (this.messageTree.SelectedNode.Tag != null)
					{
						this.CopySelectedMessage(this.messageTree.SelectedNode.Text);
					}
				}
				else if (keyData == (Keys.E | Keys.Control))
				{
					if (this.messageTree.SelectedNode == null)
					{
						MessageBox.Show("请选择要复制的消息！", "客服聊天助手", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else if (this.messageTree.SelectedNode.Tag != null)
					{
						this.OnEditMessageClick(null, null);
					}
				}
			}
			// The key is always passed on to the base class, even after it has been handled here.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void InitializeUi(object e, EventArgs m)
		{
			this.statusLabel.Text = "客服聊天助手1.0 免费版";
			// Saved bounds and the stored hot key are used only when the saved flag is set.
			// Otherwise the default hot key is stored under the same name and registered.
			if (Properties.Settings.Default.IsSaved)
			{
				this.StartPosition = FormStartPosition.Manual;
				this.Location = Properties.Settings.Default.WindowLocation;
				this.Size = Properties.Settings.Default.WindowSize;
				HotKeySetting hotKey = HotKey.LoadHotKey("MyHotKey");
				// Reading Handle creates the window handle if needed, so the hot key can be
				// registered here. On failure the last Win32 error code is logged and startup
				// continues.
				if (!HotKey.RegisterHotkey(this.Handle, hotKey))
				{
					FileLog.Trace("注册热键失败！#" + Marshal.GetLastWin32Error().ToString());
				}
			}
			else
			{
				HotKeySetting defaultHotKey = HotKeySetting.FromString("Ctrl+Oemtilde");
				HotKey.SaveHotKey(defaultHotKey, "MyHotKey");
				if (!HotKey.RegisterHotkey(this.Handle, defaultHotKey))
				{
					FileLog.Trace("注册热键失败！#" + Marshal.GetLastWin32Error().ToString());
				}
			}
			this.FormBorderStyle = FormBorderStyle.None;
			this.MouseMove += this.HandleFormMouseMove;
			this.MouseLeave += this.OnFormMouseLeave;
			this.KeyPress += this.OnEscapeKeyPress;
			this.KeyDown += this.HandleEscapeKeyDown;
			this.messageTree.KeyPress += this.HandleEscapeKeyPress;
			this.messageTree.KeyDown += this.HandleTreeEscapeKeyDown;
			// Publishes this instance through a static field.
			frmMain.gfrmMain = this;
			this.Icon = Properties.Resources.logo;
			this.avatarPicture.Left = 9;
			this.avatarPicture.Top = 7;
			this.avatarPicture.Size = new Size(20, 20);
			this.avatarPicture.Image = Properties.Resources.logo.ToBitmap();
			this.minimizePicture.Top = 5;
			this.topmostPicture.Top = 7;
			this.topmostPicture.Size = new Size(18, 20);
			this.minimizePicture.Size = new Size(24, 24);
			this.minimizePicture.Image = Properties.Resources.min;
			this.minimizePicture.Padding = new Padding(10);
			this.minimizePicture.MouseEnter += this.HandleTrayButtonHover;
			this.topmostPicture.MouseEnter += this.HandlePinButtonHover;
			this.minimizePicture.MouseClick += this.HandleHideToTray;
			this.minimizePicture.MouseLeave += this.HandleTrayButtonLeave;
			this.topmostPicture.MouseClick += this.HandlePinButtonClick;
			this.topmostPicture.MouseLeave += this.HandlePinButtonLeave;
			this.topmostPicture.Image = (Properties.Settings.Default.IsTopmost ? Properties.Resources.Topmost : Properties.Resources.NotTopmost);
			this.TopMost = Properties.Settings.Default.IsTopmost;
			this.MouseDown += this.DragWindowOnMouseDown;
			this.contentPanel.MouseDown += this.DragWindowOnMouseDown;
			this.statusLabel.MouseDown += this.DragWindowOnMouseDown;
			this.messageTree.ShowLines = false;
			this.messageTree.ItemHeight = 32;
			// Node text is painted by OnDrawTreeNode rather than by the control.
			this.messageTree.DrawMode = TreeViewDrawMode.OwnerDrawText;
			this.messageTree.DrawNode += this.OnDrawTreeNode;
			this.HideToolTips(this.messageTree);
			this.messageTree.MouseDoubleClick += this.OnMessageTreeMouseUp;
			this.messageTree.MouseWheel += this.HandleScrollPanelMouseWheel;
			this.contentPanel.AutoScroll = true;
			this.contentPanel.WrapContents = true;
			this.contentPanel.AutoSize = true;
			this.BuildCategoryButtons();
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == NativeHelper.ShowMessageId || m.Msg == HotKey.WM_HOTKEY)
			{
				// Acts as a toggle: a visible, non-minimized form is hidden. In any other state
				// the form is shown, restored if it is iconic, and brought to the foreground
				// through the process main window handle.
				if (this.Visible && this.WindowState != FormWindowState.Minimized)
				{
					this.Hide();
				}
				else
				{
					if (!this.Visible)
					{
						this.Show();
					}
					IntPtr handle;
					using (Process process = Process.GetCurrentProcess())
					{
						handle = process.MainWindowHandle;
					}
					if (NativeHelper.IsIconic(handle))
					{
						NativeHelper.ShowWindowAsync(handle, NativeHelper.StateCode);
					}
					NativeHelper.SetForegroundWindow(handle);
				}
			}
			// The message still reaches the base class after the toggle.
			base.WndProc(ref m);
		}

		public void HideToolTips(TreeView tv)
		{
			// Reads the tree's window style at index -16, adds bit 128 and writes the style back.
			// All the other style bits are kept.
			int num = frmMain.GetWindowLong(tv.Handle, -16);
			num |= 128;
			frmMain.SetWindowLong(tv.Handle, -16, num);
		}
    }
}
