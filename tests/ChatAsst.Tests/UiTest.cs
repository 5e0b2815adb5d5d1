using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ChatAsst.Properties;
using SystemHelpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChatAsst.Tests
{
    /// <summary>
    /// Each test starts as a first start does: an empty ax_message table and the settings' defaults.
    /// It drives the program's forms in this process, raising the events that the program listens to.
    /// </summary>
    public abstract class UiTest : IDisposable
    {
        private static readonly List<Timer> Waiting = new List<Timer>();

        protected UiTest()
        {
            NativeHelper.ExecuteUpdateCount("DELETE FROM ax_message");
            Settings.Default.Reset();
        }

        public void Dispose()
        {
            Waiting.ForEach(t => t.Dispose());
            Waiting.Clear();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                (form is frmMain ? Field<NotifyIcon>(form, "trayIcon") : null)?.Dispose();
                form.Dispose();
            }
        }

        /// <summary>Starts the main window as Program.Main does.</summary>
        protected static frmMain Start()
        {
            frmMain form = new frmMain();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Inserts rows given as "class/category/content".</summary>
        protected static void Insert(params string[] rows)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChatAsst.db")))
            {
                connection.Open();
                foreach (string row in rows)
                {
                    string[] parts = row.Split('/');
                    using (SQLiteCommand command = new SQLiteCommand("INSERT INTO ax_message (class, category, content) VALUES (@class, @category, @content)", connection))
                    {
                        command.Parameters.AddWithValue("@class", parts[0]);
                        command.Parameters.AddWithValue("@category", parts[1]);
                        command.Parameters.AddWithValue("@content", parts[2]);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>The table's rows as "class/category/content", in the order of mid.</summary>
        protected static string[] Rows()
        {
            var table = NativeHelper.ExecuteDataSetQuery("SELECT class, category, content FROM ax_message ORDER BY mid").Tables[0];
            return table.Rows.Cast<System.Data.DataRow>().Select(r => string.Join("/", r.ItemArray)).ToArray();
        }

        protected static string[] Buttons(frmMain form)
        {
            return Field<FlowLayoutPanel>(form, "contentPanel").Controls.Cast<Control>().Select(c => c.Text).ToArray();
        }

        /// <summary>The tree as "category: message, message".</summary>
        protected static string[] Tree(frmMain form)
        {
            return Field<TreeView>(form, "messageTree").Nodes.Cast<TreeNode>()
                .Select(n => n.Text + ": " + string.Join(", ", n.Nodes.Cast<TreeNode>().Select(m => m.Text))).ToArray();
        }

        /// <summary>Selects the message node with this text.</summary>
        protected static TreeView SelectMessage(frmMain form, string text)
        {
            TreeView tree = Field<TreeView>(form, "messageTree");
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Text == text);
            return tree;
        }

        protected static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>Calls a method that the test cannot reach, such as a control's OnMouseUp, which raises its event.</summary>
        protected static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        protected static MouseEventArgs Mouse(MouseButtons button, int x = 10, int y = 10, int delta = 0)
        {
            return new MouseEventArgs(button, 1, x, y, delta);
        }

        /// <summary>
        /// Once a modal dialog opens (a message box when messageBox is set), hands it to act. The
        /// program's own loop for that dialog runs the timer.
        /// </summary>
        protected static void OnDialog(bool messageBox, Action<Form> act)
        {
            Timer timer = new Timer { Interval = 50 };
            Waiting.Add(timer);
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && (f.GetType().Name == "MessageBoxForm") == messageBox);
                if (dialog != null)
                {
                    timer.Dispose();
                    act(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>Answers the next message box with result and returns what it said, once it has closed.</summary>
        protected static Func<string> AnswerMessageBox(DialogResult result)
        {
            string text = null;
            OnDialog(true, box =>
            {
                text = Field<string>(box, "msgbox_text");
                box.DialogResult = result;
            });
            return () => text;
        }

        /// <summary>Fills frmMessage's fields (null leaves one as it is) and presses its save button.</summary>
        protected static void Fill(Form dialog, string cls, string category, string content)
        {
            if (cls != null) dialog.Controls["cbClass"].Text = cls;
            if (category != null) dialog.Controls["cbCategory"].Text = category;
            if (content != null) dialog.Controls["rtbContent"].Text = content;
            ((Button)dialog.Controls["btnSave"]).PerformClick();
        }

        /// <summary>Clicks the "+" button, which opens frmMessage.</summary>
        protected static void ClickPlus(frmMain form)
        {
            Field<FlowLayoutPanel>(form, "contentPanel").Controls.Cast<Button>().Last().PerformClick();
        }

        protected static void ClickClass(frmMain form, string name)
        {
            Field<FlowLayoutPanel>(form, "contentPanel").Controls.Cast<Button>().First(b => b.Text == name).PerformClick();
        }
    }
}
