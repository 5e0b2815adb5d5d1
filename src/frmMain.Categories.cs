/*
 * Fills the main window's button strip and message tree from the ax_message table.
 * BuildCategoryButtons clears the strip and recreates one button per distinct class. It then
 * clicks the remembered class, or else the first one, which runs OnCategoryClick. That handler
 * highlights the button, loads the class's messages grouped by category into messageTree, and
 * stores the choice in settings. messageTree's Height is kept at node count times ItemHeight, so
 * the tree is sized to show every node. OnDrawTreeNode owner-draws each node as a single line and
 * cuts long text to fit the form's width.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ChatAsst {
	public partial class frmMain:Form {

		/*分类按钮点击后加载该分类下的短信模板*/
		private void OnCategoryClick(object sender,EventArgs e) {
			// Resets every button already in the strip, including any + button, to the unselected
			// colours before the clicked one is highlighted.
			foreach(Control c in contentPanel.Controls) {
				if(c is Button) {
					c.BackColor = ColorTranslator.FromHtml("#ffffff");
					c.ForeColor = ColorTranslator.FromHtml("#104D20");
				}
			}

			Button clicks = (Button)sender;
			clicks.BackColor = ColorTranslator.FromHtml("#104D20");//把按钮背景修改为深绿色
			clicks.ForeColor = ColorTranslator.FromHtml("#ffffff");
			string t = clicks.Text.Trim();

			// Height restarts at 0 and grows by ItemHeight for each node added below. For example,
			// 2 categories with 3 messages each end at 8 × ItemHeight.
			messageTree.Nodes.Clear();//清空树结点
			messageTree.Height = 0;

			// Doubling single quotes keeps a class name such as "it's" inside the SQL string
			// literal. At most 20 rows come back, counted across all categories of the class.
			string sql = string.Format("SELECT mid,category,content FROM ax_message WHERE class = '{0}' LIMIT 20",t.Replace("'","''"));
			var ds = SystemHelpers.NativeHelper.ExecuteDataSetQuery(sql);
			if(ds.Tables.Count > 0) {
				var view = ds.Tables[0].DefaultView;
				// ToTable(true, "category") keeps only distinct category values, giving one parent
				// node per category.
				var dt = view.ToTable(true,"category");
				foreach(DataRow r1 in dt.Rows) {
					string category = r1.ItemArray[0].ToString();
					TreeNode node = new TreeNode();
					node.Text = category;
					messageTree.Nodes.Add(node);
					messageTree.Height += messageTree.ItemHeight;

					// The same view is reused with a filter, so only this category's rows become
					// child nodes. The quote doubling also applies to DataView filter syntax.
					view.RowFilter = string.Format("category = '{0}'",category.Replace("'","''"));
					foreach(DataRow r2 in view.ToTable().Rows) {
						string content = r2.ItemArray[2].ToString();
						TreeNode node2 = new TreeNode();
						node2.Text = content;
						// The tag holds the row's mid. OnEditMessageClick and OnDeleteMessageClick
						// convert it back to an int to address the database row.
						node2.Tag = r2.ItemArray[0];
						node.Nodes.Add(node2);
						messageTree.Height += messageTree.ItemHeight;
					}
				}
			}

			messageTree.ExpandAll();
			// Lets BuildCategoryButtons reselect this class on the next rebuild. The value reaches
			// disk only when Settings.Save runs, which happens in OnExitClick.
			Properties.Settings.Default.CurrentCategory = t;
			trayIcon.Text = string.Format("{0}\r\n客服聊天助手",t);
		}

		private void OnAddButtonClick(object sender,EventArgs e) {
			frmMessage fm = new frmMessage();
			// The list is rebuilt only when the dialog returns Yes; any other result leaves the
			// buttons and the tree unchanged.
			if(DialogResult.Yes != fm.ShowDialog()) {
				return;
			}
			BuildCategoryButtons();
		}

		/* 快捷按钮开始 */
		private void BuildCategoryButtons() {
			AddButtonHandler handler = new AddButtonHandler { Owner = this };
			// Clear only detaches the controls, so this copy keeps references for disposing each
			// one afterwards.
			Control[] removed = new Control[contentPanel.Controls.Count];
			contentPanel.Controls.CopyTo(removed, 0);
			contentPanel.Controls.Clear();
			foreach(Control c in removed) {
				// The font is read before Dispose so it can be released together with its button.
				Font font = c.Font;//按钮字体为每个按钮单独创建
				c.Dispose();
				font.Dispose();
			}
			messageTree.Nodes.Clear();
			Button selected = null;

			var ds = SystemHelpers.NativeHelper.ExecuteDataSetQuery("SELECT distinct class FROM ax_message LIMIT 20");//查询所有标签分类
			if(ds.Tables.Count > 0) {
				foreach(DataRow r in ds.Tables[0].Rows) {
					Button btn = new Button();
					btn.Text = string.Format("{0}",r[0].ToString());//按钮文字内容
					btn.FlatStyle = FlatStyle.Flat;
					btn.Height = 36;
					btn.AutoSize = true;
					btn.TextAlign = ContentAlignment.MiddleCenter;
					btn.Font = new Font("微软雅黑",10);
					btn.ForeColor = ColorTranslator.FromHtml("#104D20");//按钮文字内容颜色
					btn.FlatAppearance.BorderColor = ColorTranslator.FromHtml("#104D20");
					btn.Click += new System.EventHandler(OnCategoryClick);
					btn.Margin = new Padding(5);//距离外部间距
					contentPanel.Controls.Add(btn);

					// An empty stored name skips matching, which leaves the first button as the
					// fallback below.
					string last = Properties.Settings.Default.CurrentCategory;
					if(string.IsNullOrEmpty(last)) {
						continue;
					}
					if(last == btn.Text) {
						selected = btn;
					}
				}
			}

			// If the stored class no longer exists, for example after OnDeleteCategoryClick clears
			// it, the first button is used. PerformClick then loads that class through
			// OnCategoryClick.
			if(selected == null && contentPanel.Controls.Count > 0) {
				selected = (Button)contentPanel.Controls[0];
			}
			if(selected != null && contentPanel.Controls.Count > 0) {
				selected.Focus();
				selected.Select();
				selected.PerformClick();
			}

			// The + button is added after the selection step, so it always comes last and is never
			// picked as the selected class.
			handler.btnAdd = new Button();
			handler.btnAdd.Text = "+";//按钮文字内容
			handler.btnAdd.FlatStyle = FlatStyle.Flat;
			handler.btnAdd.Font = new Font("微软雅黑", 14, FontStyle.Bold);//按钮文字内容字体大小
			handler.btnAdd.Width = 36;
			handler.btnAdd.Height = 36;
			handler.btnAdd.ForeColor = ColorTranslator.FromHtml("#104D20");//按钮文字内容颜色
			handler.btnAdd.Click += new System.EventHandler(OnAddButtonClick);
			handler.btnAdd.FlatAppearance.BorderColor = ColorTranslator.FromHtml("#104D20");
			handler.btnAdd.TextAlign = ContentAlignment.TopCenter;
			handler.btnAdd.Padding = new Padding(0);
			handler.btnAdd.Margin = new Padding(5);//距离外部间距
			handler.btnAdd.MouseDown += new MouseEventHandler(handler.OnAddButtonMouseDown);
			contentPanel.Controls.Add(handler.btnAdd);

			// Called with nulls because OnPanelLayout does not read its arguments. It places
			// contentPanel2 under the rebuilt strip, whose height may have changed.
			OnPanelLayout(null, null);
		}

		/// <summary>
		/// Draws each node as one line. Line breaks become spaces, and the text is shifted from the
		/// default bounds by 7 px down and by 2 px (categories) or 15 px (messages) to the left. A
		/// selected node is drawn bold in white.
		/// </summary>
		private void OnDrawTreeNode(object sender, DrawTreeNodeEventArgs e) {
			e.DrawDefault = false;
			Font font = new Font("微软雅黑", 10);
			string s = e.Node.Text;
			s = s.Replace("\r\n", " ");
			s = s.Replace("\r", " ");
			s = s.Replace("\n", " ");

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Near;

			Rectangle rect = e.Bounds;
			Point p = rect.Location;//获取原本的node绘制坐标
			p.Y += 7;
			if(e.Node.Parent == null) {
				p.X -= 2;
			}
			else {
				p.X -= 15;
			}

			SizeF size = e.Graphics.MeasureString(s, font, p, format);
			SizeF sf = new SizeF(ClientSize);//获取宽度
			bool selected = (e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected;

			// Compares against the form's client width, not the node bounds. Prefixes are tried in
			// steps of 4 characters until the prefix plus "..." no longer fits; cut keeps the last
			// length that fit, and 4 more characters are dropped when drawing. Example: if 12
			// characters fit but 16 do not, cut is 12 and 8 characters plus "..." are drawn.
			if(size.Width > sf.Width) {
				int cut = 0;
				for(int count = 0; count < s.Length / 4; count++) {
					size = e.Graphics.MeasureString(s.Substring(0, count * 4) + "...", font, p, format);
					if(size.Width > sf.Width) {
						break;
					}
					cut = count * 4;
				}
				if(selected) {
					font.Dispose();
					font = new Font("微软雅黑", 10, FontStyle.Bold);
				}
				e.Graphics.DrawString(s.Substring(0, Math.Max(cut - 4, 0)) + "...", font, selected ? Brushes.White : Brushes.Black, p, format);
				font.Dispose();
				format.Dispose();
				return;
			}

			if(selected) {
				font.Dispose();
				font = new Font("微软雅黑", 10, FontStyle.Bold);
			}
			e.Graphics.DrawString(s, font, selected ? Brushes.White : Brushes.Black, p, format);
			font.Dispose();
			format.Dispose();
		}
	}
}
