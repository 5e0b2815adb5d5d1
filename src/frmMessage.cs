/*
 * Edits one row of the ax_message table. The class and category combo boxes are filled from
 * distinct values already stored there, and the content box holds the message text; saving either
 * inserts a new row or updates an existing one. Callers set m_blUpdate and m_nMid before showing
 * the form, and LoadContent reads them on the Load event to pick add or update mode and prefill
 * the fields. Choosing a class reloads the category list through showCategory. Saving validates
 * the fields, checks the table's row count and writes SQL with quotes escaped, then reports the
 * outcome through DialogResult and closes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ChatAsst
{
    public class frmMessage : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ComboBox cbClass;
        private Label label1;
        private Label label2;
        private ComboBox cbCategory;
        private Label label3;
        private Button btnSave;
        private TextBox rtbContent;
        /// <summary>
        /// When true, the form edits the row whose mid equals m_nMid; when false, it inserts a new
        /// row. Both fields are read during Load and on save, so they must be set before the form
        /// is shown.
        /// </summary>
        public bool m_blUpdate;
        public int m_nMid;
        public frmMessage()
        {
            initControl();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control in code from the constructor, so all controls exist before Load
        /// runs LoadContent.
        /// </summary>
        private void initControl()
        {
            cbClass = new ComboBox();
            label1 = new Label();
            label2 = new Label();
            cbCategory = new ComboBox();
            label3 = new Label();
            btnSave = new Button();
            rtbContent = new TextBox();
            SuspendLayout();

            cbClass.Font = new Font("微软雅黑", 10);
            cbClass.FormattingEnabled = true;
            // Top, Left and Right anchoring widens the combo as the form is resized while its top
            // edge stays fixed.
            cbClass.Anchor = ((((AnchorStyles.Top
                   | AnchorStyles.Left)
                   | AnchorStyles.Right)));
            cbClass.Location = new System.Drawing.Point(75, 22);
            cbClass.Name = "cbClass";
            cbClass.Size = new System.Drawing.Size(304, 27);
            cbClass.TabIndex = 1;
            // Any change of selection in the class list reloads the category list for the new
            // class. This includes the change caused by binding a DataSource in LoadContent.
            cbClass.SelectedIndexChanged += new System.EventHandler(delegate { showCategory(); });


            cbCategory.Font = new Font("微软雅黑", 10);
            cbCategory.FormattingEnabled = true;
            cbCategory.Anchor = ((((AnchorStyles.Top
                   | AnchorStyles.Left)
                   | AnchorStyles.Right)));
            cbCategory.Location = new System.Drawing.Point(75, 70);
            cbCategory.Name = "cbCategory";
            cbCategory.Size = new System.Drawing.Size(389, 27);
            cbCategory.TabIndex = 2;

            

            label1.Font = new Font("微软雅黑", 10);
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(17, 25);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(51, 20);
            label1.TabIndex = 1;
            label1.Text = "类别：";

            label2.Font = new Font("微软雅黑", 10);
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(17, 73);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(51, 20);
            label2.TabIndex = 1;
            label2.Text = "目录：";

            label3.Font = new Font("微软雅黑", 10);
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(17, 124);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(51, 20);
            label3.TabIndex = 1;
            label3.Text = "内容：";

            rtbContent.Font = new Font("微软雅黑", 10);
            rtbContent.Multiline = true;
            // Anchored on all four sides, so the content box takes up both width and height
            // changes.
            rtbContent.Anchor = ((((AnchorStyles.Top
                   | AnchorStyles.Bottom)
                   | AnchorStyles.Left)
                   | AnchorStyles.Right));
            rtbContent.Location = new System.Drawing.Point(75, 122);
            rtbContent.MaxLength = 99999999;
            rtbContent.Name = "rtbContent";
            rtbContent.ScrollBars = ScrollBars.Vertical;
            rtbContent.Size = new System.Drawing.Size(425, 209);
            rtbContent.TabIndex = 3;


            
            btnSave.Font = new Font("微软雅黑", 10);
            // Bottom and Right anchoring keeps the button in the lower-right corner as the form
            // resizes.
            btnSave.Anchor = ((AnchorStyles.Bottom
                   | AnchorStyles.Right));
            btnSave.Location = new System.Drawing.Point(357, 353);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(143, 43);
            btnSave.TabIndex = 4;
            btnSave.Text = "保存(&S)";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(delegate { saveMessage(); });
            


            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(523, 418);
            Controls.Add(rtbContent);
            Controls.Add(btnSave);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(cbCategory);
            Controls.Add(cbClass);
            Name = "frmMessage";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "添加消息文本";
            MaximizeBox = false;
            // KeyPreview lets the form's key handlers see keys before the focused control does, so
            // Escape closes the form from any field.
            KeyPreview = true;
           
            // Data loading waits for Load rather than running in the constructor, so m_blUpdate
            // and m_nMid, set by the caller after construction, are already in place.
            Load += delegate { LoadContent(); };
            KeyDown += new KeyEventHandler(frmMessage_KeyDown);
            KeyPress += new KeyPressEventHandler(frmMessage_KeyPress);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Escape arrives here as character 27; the KeyDown handler below reacts to the same key,
        /// and either one closes the form.
        /// </summary>
        private void frmMessage_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)27)
            {
                Close();
            }
        }

        private void frmMessage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; nothing else is changed.
        /// </summary>
        private static string EscapeSql(string strValue)
        {
            return strValue.Replace("'", "''");
        }

        private void saveMessage()
        {
            string strSql = "";

            // Text is read rather than SelectedValue, so a class or category typed in that is not
            // yet in the list is accepted and saved.
            string strClass = cbClass.Text.Trim();
            string strCategory = cbCategory.Text.Trim();
            string strContent = rtbContent.Text.Trim();

            // If any field is empty after trimming, an error shows and the method returns with
            // DialogResult unset, leaving the form open for correction.
            if (string.IsNullOrEmpty(strClass) ||
               string.IsNullOrEmpty(strCategory) ||
               string.IsNullOrEmpty(strContent))
            {
                MessageBox.Show("各项均不能为空！", "客服聊天助手", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // The count covers the whole table and is checked for updates as well as inserts. At
            // 20 rows an insert still runs, giving 21; from then on every save is refused.
            int nCount = SystemHelpers.NativeHelper.ExecuteIntQuery("SELECT count(*) FROM ax_message");
            if (nCount > 20)
            {
                MessageBox.Show("数据更新失败！免费版限制20条数据！", "客服聊天助手", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Set to Yes before the write so a successful save reports Yes to the caller; the
            // failure branch below replaces it with No.
            DialogResult = DialogResult.Yes;

            if (m_blUpdate)
            {
                // m_nMid is an int, so it goes into the WHERE clause unquoted; the three text
                // values pass through EscapeSql.
                strSql = string.Format(@"UPDATE ax_message SET class ='{0}',category='{1}',content='{2}' WHERE mid={3}", EscapeSql(strClass), EscapeSql(strCategory), EscapeSql(strContent), m_nMid);
            }
            else
            {
                strSql = string.Format(@"INSERT INTO ax_message (class,category,content) VALUES ('{0}','{1}','{2}')", EscapeSql(strClass), EscapeSql(strCategory), EscapeSql(strContent));

            }

            // Zero or fewer affected rows counts as failure, for example an update whose mid
            // matches no row.
            int nResult = SystemHelpers.NativeHelper.ExecuteUpdateCount(strSql);
            if (nResult <= 0)
            {
                MessageBox.Show(m_blUpdate ? "更新数据失败！" : "添加数据失败！");
                DialogResult = DialogResult.No;
            }
            this.Close();
        }


        /// <summary>
        /// Binds cbCategory to the distinct categories stored under the class currently typed or
        /// selected. Rebinding replaces the previous list and can change what cbCategory shows.
        /// </summary>
        private void showCategory()
        {
            string strSql = "";

            strSql = string.Format("SELECT distinct category FROM ax_message WHERE class = '{0}'", EscapeSql(cbClass.Text.Trim()));

            var ds = SystemHelpers.NativeHelper.ExecuteDataSetQuery(strSql);
            // With no table returned, the category list keeps whatever it held before.
            if (ds.Tables.Count <= 0)
            {
                return;
            }
            cbCategory.DataSource = ds.Tables[0];
            cbCategory.DisplayMember = "category";
            cbCategory.ValueMember = "category";
        }


        private void LoadContent()
        {

            this.Icon = Properties.Resources.logo;
            this.TopMost = Properties.Settings.Default.IsTopmost;

            // Binding the class list selects its first item, which fires SelectedIndexChanged and
            // so runs showCategory.
            var dsClass = SystemHelpers.NativeHelper.ExecuteDataSetQuery("SELECT distinct class FROM ax_message");
            if (dsClass.Tables.Count > 0)
            {
                cbClass.DataSource = dsClass.Tables[0];
                cbClass.DisplayMember = "class";
                cbClass.ValueMember = "class";
            }

            // When a class is remembered in settings, it replaces that first item as the starting
            // class.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.CurrentCategory))
            {
                cbClass.Text = Properties.Settings.Default.CurrentCategory;
            }
            // Called directly because setting Text may leave the selected index unchanged, in
            // which case no event would refresh the categories.
            showCategory();

            if (m_blUpdate)
            {
                this.Text = "更新消息#" + m_nMid.ToString();
                btnSave.Text = "更新(&S)";
                string strSql = "SELECT class,category,content FROM ax_message WHERE mid=" + m_nMid.ToString();
                var dsMessage = SystemHelpers.NativeHelper.ExecuteDataSetQuery(strSql);

                if (dsMessage.Tables.Count <= 0)
                {
                    return;
                }

                // Columns are read by position, matching the class, category, content order of the
                // SELECT. The class is set before the category because a class change can rebind
                // and reset the category list.
                cbClass.Text = dsMessage.Tables[0].Rows[0].ItemArray[0].ToString();
                cbCategory.Text = dsMessage.Tables[0].Rows[0].ItemArray[1].ToString();
                rtbContent.Text = dsMessage.Tables[0].Rows[0].ItemArray[2].ToString();
            }

            // Focus goes to the content box; the settings below put each caret at the end of its
            // text so nothing starts highlighted, and ScrollToCaret brings the end of long content
            // into view.
            rtbContent.Select();

            cbClass.SelectionStart = cbClass.Text.Length;
            cbClass.SelectionLength = 0;

            cbCategory.SelectionStart = cbCategory.Text.Length;
            cbCategory.SelectionLength = 0;

            rtbContent.SelectionStart = rtbContent.Text.Length;
            rtbContent.SelectionLength = 0;
            rtbContent.ScrollToCaret();
        }
    }
}
