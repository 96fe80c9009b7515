// Shared by the tests: the settings' eSFA database (the MariaDB that stubs/mariadb/start serves), emptied
// before each test and given the master rows the jobs read (sales person, customer, SAP accounts, FEL resolution).
using System;
using System.Configuration;
using System.Data;
using cBase;
using SAPB1Jaltatia;
using SAPbobsCOM;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SAPB1Jaltatia.Tests
{
    public abstract class EsfaTest
    {
        protected static readonly DBManager Db = new DBManager(ConfigurationManager.ConnectionStrings["eSFA"].ConnectionString);

        private static readonly string[] Tables =
        {
            "t_invoice", "t_invoice_row", "t_credit_note", "t_credit_note_row", "T_FEL", "t_user", "t_customer", "t_route",
            "T_USER_X_T_SYSTEM_COMPANY", "t_payment", "t_payment_invoices", "t_payment_checks", "t_payment_x_deposit",
            "T_BANK_DEPOSIT", "t_bank_deposit_row", "t_account", "t_sale_order", "t_sale_order_row",
            "sapdb.OINV", "sapdb.OACT", "sapdb.OITM", "sapdb.ODSC", "sapdb.DSC1", "sapdb.[@FE_RES]", "sapdb.OWTQ", "sapdb.OCRD"
        };

        protected readonly Sapb1 Sap = new Sapb1();

        protected EsfaTest()
        {
            foreach (string table in Tables) Run("DELETE FROM " + table);
            Run("INSERT INTO t_user VALUES ('U1','7')",
                "INSERT INTO t_customer VALUES ('C001','2')",
                "INSERT INTO sapdb.OCRD VALUES ('C-TRASLADOS',NULL),('C001',NULL)",
                "INSERT INTO sapdb.OACT VALUES ('_SYS01','110101',NULL),('_SYS02','110102',NULL),('_SYS03','110201',NULL)",
                "INSERT INTO sapdb.OITM VALUES ('A1','UN1')",
                "INSERT INTO sapdb.[@FE_RES] VALUES ('RES1','FA','1',100)",
                "INSERT INTO t_account VALUES ('ACC1','110301')");
        }

        protected static void Run(params string[] statements)
        {
            foreach (string sql in statements) Db.ExecuteNonQuery(sql, -1);
        }

        protected static DataRow Get(string table, int docEntry)
        {
            return Db.GetDatatable("SELECT * FROM " + table + " WHERE doc_entry = " + docEntry, false, table).Rows[0];
        }

        // A cash invoice of series FA with one line, pending; set changes its columns.
        protected static void AddInvoice(int docEntry, int docNum, string set = null)
        {
            Run("INSERT INTO t_invoice (doc_entry, system_company_id, doc_num, series, canceled, hand_written, object_type, doc_date," +
                " doc_due_date, card_code, card_name, doc_total, disc_sum, slp_code, esfa_status, payment_method_id, nit, comments)" +
                " VALUES (" + docEntry + ",1," + docNum + ",'FA','N','N','13','2026-12-01','2026-12-31','C001','Cliente',112,0,'U1','0','EF','CF','venta')",
                "INSERT INTO t_invoice_row (line_num, system_company_id, doc_entry, item_code, quantity, price, base_qty, whs_code)" +
                " VALUES (0,1," + docEntry + ",'A1',2,50,56,'01')");
            if (set != null) Run("UPDATE t_invoice SET " + set + " WHERE doc_entry = " + docEntry);
        }

        protected static void AddFel(string series, int docNum, string preimpreso = "'123456'")
        {
            Run("INSERT INTO T_FEL VALUES ('" + series + "'," + docNum + "," + preimpreso + ",'FELSERIE','AUT-1','x','Zona 1','Cliente')");
        }

        protected static void AddPayment(int docEntry, string status = "0")
        {
            Run("INSERT INTO t_payment (doc_entry, system_company_id, hand_written, doc_date, card_code, slp_code, esfa_status)" +
                " VALUES (" + docEntry + ",1,'N','2026-12-01','C001','U1','" + status + "')");
        }

        // A user field of an invoice in SAP, as the DI API reads it.
        protected static object SapInvoiceField(int docEntry, string field)
        {
            Company company = new Company
            {
                Server = ConfigurationManager.AppSettings["DIdbServer"], CompanyDB = ConfigurationManager.AppSettings["DIdbName"],
                DbUserName = ConfigurationManager.AppSettings["DIdbUserName"], DbPassword = ConfigurationManager.AppSettings["DIdbUserPwd"]
            };
            company.Connect();
            Documents invoice = (Documents)company.GetBusinessObject(BoObjectTypes.oInvoices);
            Assert.True(invoice.GetByKey(docEntry));
            object value = invoice.UserFields.Fields.Item(field).Value;
            company.Disconnect();
            return value;
        }

        // Changes one of the plug-in's settings for the duration of an action.
        protected static void WithSetting(string key, string value, Action action)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string old = config.AppSettings.Settings[key].Value;
            config.AppSettings.Settings[key].Value = value;
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            try
            {
                action();
            }
            finally
            {
                config.AppSettings.Settings[key].Value = old;
                config.Save();
                ConfigurationManager.RefreshSection("appSettings");
            }
        }
    }
}
