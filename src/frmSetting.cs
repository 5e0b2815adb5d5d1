/*
 * A dialog that records a hotkey from a single keystroke, shows it in a text box and, on save,
 * stores it under "MyHotKey" and re-registers it on the main form's window handle. Load fills the
 * box from the stored setting, and Escape closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ChatAsst.Properties;

namespace ChatAsst
{
	public class frmSetting : Form
	{
		private IContainer components;

		private Label label1;

		private TextBox tbHotKey;

		private Button btnSave;

		public frmSetting()
		{
			InitializeComponent();
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// The setting is stored before registration, so a failed registration still keeps it;
			// the old hotkey is dropped first, and DialogResult is Yes even on failure.
			string text = tbHotKey.Text.Trim();
			HotKeySetting hotKeySetting = HotKeySetting.FromString(text);
			HotKey.SaveHotKey(hotKeySetting, "MyHotKey");
			HotKey.UnregisterHotkey(frmMain.gfrmMain.Handle);
			if (!HotKey.RegisterHotkey(frmMain.gfrmMain.Handle, hotKeySetting))
			{
				MessageBox.Show("注册热键失败！#" + Marshal.GetLastWin32Error().ToString());
			}
			DialogResult = DialogResult.Yes;
		}

		private void frmSetting_Load(object sender, EventArgs e)
		{
			Icon = Resources.logo;
			TopMost = Settings.Default.IsTopmost;
			HotKeySetting hotKeySetting = HotKey.LoadHotKey("MyHotKey");
			tbHotKey.Text = hotKeySetting.ToString();
		}

		private void tbHotKey_KeyDown(object sender, KeyEventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			// Suppressing the key press keeps typed characters out, so the box only shows the
			// formatted combination.
			e.SuppressKeyPress = true;
			HotKeySetting hotKeySetting = new HotKeySetting();
			hotKeySetting.Key = e.KeyCode;
			hotKeySetting.Ctrl = e.Control;
			hotKeySetting.Alt = e.Alt;
			hotKeySetting.Shift = e.Shift;
			textBox.Text = hotKeySetting.ToString();
		}

		private void frmSetting_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\u001b')
			{
				Close();
			}
		}

		private void frmSetting_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview lets the form see Escape before the text box does.
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			tbHotKey = new TextBox();
			btnSave = new Button();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			label1.Location = new Point(28, 60);
			label1.Name = "label1";
			label1.Size = new Size(121, 20);
			label1.TabIndex = 0;
			label1.Text = "";
			tbHotKey.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			tbHotKey.Location = new Point(155, 57);
			tbHotKey.Name = "tbHotKey";
			tbHotKey.Size = new Size(229, 26);
			tbHotKey.TabIndex = 1;
			tbHotKey.KeyDown += tbHotKey_KeyDown;
			btnSave.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			btnSave.Location = new Point(250, 139);
			btnSave.Name = "btnSave";
			btnSave.Size = new Size(134, 44);
			btnSave.TabIndex = 2;
			btnSave.Text = "保存设置";
			btnSave.UseVisualStyleBackColor = true;
			btnSave.Click += btnSave_Click;
			AutoScaleDimensions = new SizeF(6f, 12f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(410, 211);
			base.Controls.Add(btnSave);
			base.Controls.Add(tbHotKey);
			base.Controls.Add(label1);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			base.KeyPreview = true;
			base.MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "frmSetting";
			base.StartPosition = FormStartPosition.CenterScreen;
			Text = "";
			Load += frmSetting_Load;
			KeyDown += frmSetting_KeyDown;
			KeyPress += frmSetting_KeyPress;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
