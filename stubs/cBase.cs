// Stand-in for cBase, the eSFA interface service's SDK (the host that loads this plug-in; not available here).
// Only the members that src/ uses. DBManager runs src/'s SQL Server statements on MariaDB (MySqlConnector),
// turned into MariaDB's dialect first.
using System;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace cBase
{
    public abstract class BaseImplementation
    {
        public DBManager DBManager { get; } = new DBManager(ConfigurationManager.ConnectionStrings["eSFA"].ConnectionString);

        public abstract string ConnectErp();
        public abstract string DisconnectErp();
        public abstract bool CheckConnection();
        public abstract bool IsErpConnected();
        public abstract bool SomethingToDo(string whatToSync);
        public abstract string SyncInvoices();
        public abstract string SyncCreditNotes();
        public abstract string SyncSalesOrders();
        public abstract string SyncPayments();
        public abstract string SendInvoice(DataRow theInvoice, DataTable theInvoiceDetail);
        public abstract string SendCreditNotes(DataRow theDt, DataTable theDtDetail);
        public abstract string SendSalesOrder(DataRow theSo, DataTable theSoDetail);
        public abstract string SendPayment(DataRow thePayment, DataTable thePaymentCash, DataTable thePaymentChecks, DataTable thePaymentDeposits, string glAccount, string comments, string depositBol);
        public abstract string SendInventoryTransfer(DataRow theDt, DataTable theDtDetail);

        // The host's UI is the console here.
        public void WriteToUi(string message)
        {
            Console.WriteLine(message);
        }

        // First column of the first row, as a string; "" when there is no row.
        public string GetSingleValue(string sql)
        {
            DataTable table = DBManager.GetDatatable(sql, false, "value");
            return table.Rows.Count == 0 ? "" : Convert.ToString(table.Rows[0][0]);
        }
    }

    public class DBManager
    {
        private readonly string _connectionString;

        public DBManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DataTable GetDatatable(string sql, bool storedProcedure, string tableName, int timeout = -1)
        {
            DataTable table = new DataTable(tableName);
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = Command(connection, sql, timeout))
            {
                if (storedProcedure) command.CommandType = CommandType.StoredProcedure;
                new MySqlDataAdapter(command).Fill(table);
            }
            return table;
        }

        public int ExecuteNonQuery(string sql, int timeout)
        {
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = Command(connection, sql, timeout))
                return command.ExecuteNonQuery();
        }

        private MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(_connectionString);
            connection.Open();
            using (MySqlCommand mode = new MySqlCommand("SET sql_mode='MSSQL'", connection))
                mode.ExecuteNonQuery();
            return connection;
        }

        private static MySqlCommand Command(MySqlConnection connection, string sql, int timeout)
        {
            MySqlCommand command = new MySqlCommand(ToMariaDb(sql), connection);
            if (timeout >= 0) command.CommandTimeout = timeout;
            return command;
        }

        // db.dbo.T -> db.T, [db].[dbo].[T] -> [db].[T], and the host's date placeholders.
        private static string ToMariaDb(string sql)
        {
            sql = Regex.Replace(sql, @"(\[[^\]]+\]|\w+)\.(\[dbo\]|dbo)\.", "$1.", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"#DATE_TO_STRING#\((.*?),#DATE_TO_STRING_FORMAT#\)", "DATE_FORMAT($1,'%d/%m/%Y')");
        }
    }
}
