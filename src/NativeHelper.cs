/*
 * Wraps a few user32 calls that restore and focus a window, and runs SQL against ChatAsst.db
 * beside the executable. Each query method opens its own connection through OpenConnection and
 * disposes it when the call ends, so no connection is shared between calls. OpenConnection also
 * creates the ax_message table when it is missing, so callers never need to set up the schema.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;

namespace SystemHelpers
{
    public static class NativeHelper
    {
        public const int StateCode = 9; // SW_RESTORE

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// Registered once, when the class is first used. Every process that registers the same
        /// string gets the same id, so the value matches across processes.
        /// </summary>
        public static readonly int ShowMessageId = RegisterWindowMessage("ChatAsst_ShowMessage");

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        private static readonly string DatabaseFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChatAsst.db");

        private static SQLiteConnection OpenConnection()
        {
            SQLiteConnection connection = new SQLiteConnection("Data Source=" + DatabaseFile);
            connection.Open();
            // Runs on every open, so the table exists before any caller's SQL runs, even against a
            // newly created database file.
            using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS ax_message (mid INTEGER PRIMARY KEY AUTOINCREMENT, class TEXT, category TEXT, content TEXT)", connection))
            {
                command.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>
        /// Returns the number of rows changed, and callers treat 0 as a failed delete. The argument
        /// is cast to string, so a non-string argument throws InvalidCastException.
        /// </summary>
        public static int ExecuteUpdateCount(object sql)
        {
            using (SQLiteConnection connection = OpenConnection())
            using (SQLiteCommand command = new SQLiteCommand((string)sql, connection))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static int ExecuteIntQuery(string sql)
        {
            using (SQLiteConnection connection = OpenConnection())
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                return SafeToInt32(command.ExecuteScalar());
            }
        }

        public static DataSet ExecuteDataSetQuery(string sql)
        {
            using (SQLiteConnection connection = OpenConnection())
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection))
            {
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Maps null (no row returned) and DBNull (a NULL column) to 0, so a scalar query with no
        /// result gives 0 instead of throwing.
        /// </summary>
        public static int SafeToInt32(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }
    }
}
