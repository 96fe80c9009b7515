// Shared by the tests: the settings' eSFA database (the MariaDB that stubs/mariadb/start serves), emptied
// before each test and given the master rows the jobs read (sales person, customer, SAP accounts, FEL resolution).
using System;
using System.Configuration;
using System.Data;
using cBase;
using SAPB1Jaltatia;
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

        protected static DataRow Row(string sql)
        {
            return Db.GetDatatable(sql, false, "row").Rows[0];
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
