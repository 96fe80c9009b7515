using System;
using System.Data;
using Xunit;

namespace SAPB1Jaltatia.Tests
{
    public class PaymentTests : EsfaTest
    {
        public PaymentTests()
        {
            Sap.ConnectErp();
            AddInvoice(1, 100, "esfa_status = '1', vm_reference = '900'");
            Run("INSERT INTO sapdb.OINV VALUES (900,100,'O','FA','100')");
        }

        private static void AddBankDeposit(decimal cashSum, decimal checkSum)
        {
            Run("INSERT INTO T_BANK_DEPOSIT (doc_entry, system_company_id, serie_id, doc_num, user_id, account_num, bank_id, receipt_num," +
                " cash_sum, check_sum, date_, esfa_status) VALUES (50,1,'DEP',500,'U1','ACC1','BI','R-0001'," + cashSum + "," + checkSum + ",'2026-12-02','0')");
        }

        [Fact]
        public void SendsPaymentsOfBankDepositAndPostsTheDeposit()
        {
            AddBankDeposit(100, 50);
            AddPayment(11);
            AddPayment(12);
            AddPayment(13);
            Run("INSERT INTO t_payment_invoices VALUES (11,1,100,'FA',500,'DEP',100)",
                "INSERT INTO t_payment_checks VALUES (12,1,100,'FA',500,'DEP',500,'R-0001','BI','1001','2026-12-02',50,'N')",
                "INSERT INTO t_payment_x_deposit VALUES (13,1,100,'FA',500,'DEP','B-77','2026-12-02','BI',12,12,'2026-12-02')",
                "INSERT INTO T_BANK_DEPOSIT (doc_entry, system_company_id, serie_id, doc_num, esfa_status, comments) VALUES (51,2,'DEP',500,'2','DEP_EF|7')");

            Assert.Equal("[0] Sincronizacion de pagos finalizado", Sap.SyncPayments());

            foreach (int payment in new[] { 11, 12, 13 })
            {
                Assert.Equal("1", Get("t_payment", payment)["esfa_status"]);
                Assert.NotEqual(DBNull.Value, Get("t_payment", payment)["vm_reference"]);
            }
            DataRow deposit = Get("T_BANK_DEPOSIT", 50);
            Assert.Equal("2", deposit["esfa_status"]);
            Assert.Matches(@"^DEP_EF\|\d+ DEP_CHK\|\d+$", (string)deposit["comments"]);
            Assert.Equal("DEP_EF|7", Get("T_BANK_DEPOSIT", 51)["comments"]);
            Assert.IsType<DateTime>(SapInvoiceField(900, "U_FecBoleta1"));
        }

        [Fact]
        public void SendsPaymentOfThreeChecksWithCents()
        {
            AddBankDeposit(0, 110.5m);
            AddPayment(12);
            Run("INSERT INTO t_payment_checks VALUES (12,1,100,'FA',500,'DEP',500,'R-0001','BI','1001','2026-12-02',50,'N')," +
                "(12,1,100,'FA',500,'DEP',500,'R-0001','BI','1002','2026-12-02',50,'N'),(12,1,100,'FA',500,'DEP',500,'R-0001','BI','1003','2026-12-02',10.5,'N')");

            Sap.SyncPayments();

            Assert.Equal("1", Get("t_payment", 12)["esfa_status"]);
            Assert.Equal("10.5", SapInvoiceField(900, "U_ChequeOB3"));
        }

        [Fact]
        public void LeavesPaymentOfUnsentInvoice()
        {
            AddInvoice(2, 102);
            AddBankDeposit(30, 0);
            AddPayment(14);
            Run("INSERT INTO t_payment_invoices VALUES (14,1,102,'FA',500,'DEP',30)");

            Sap.SyncPayments();

            Assert.Equal("0", Get("t_payment", 14)["esfa_status"]);
            Assert.Equal(DBNull.Value, Get("t_payment", 14)["vm_reference"]);
            Assert.Equal("0", Get("T_BANK_DEPOSIT", 50)["esfa_status"]);
        }

        [Fact]
        public void SendsDirectDepositPaymentOfOpenInvoice()
        {
            AddPayment(15);
            Run("INSERT INTO t_payment_x_deposit VALUES (15,1,100,'FA',NULL,NULL,'B-78','2026-12-02','BI',112,112,'2026-12-02')");

            Sap.SyncPayments();

            Assert.Equal("1", Get("t_payment", 15)["esfa_status"]);
            Assert.NotEqual(DBNull.Value, Get("t_payment", 15)["vm_reference"]);
            Assert.IsType<DateTime>(SapInvoiceField(900, "U_FecBoleta1"));
        }

        [Fact]
        public void SendsPaymentHandedInByTheHost()
        {
            DataTable payment = new DataTable();
            payment.Columns.Add("hand_written");
            payment.Columns.Add("doc_date", typeof(DateTime));
            payment.Columns.Add("card_code");
            payment.Rows.Add("N", new DateTime(2026, 12, 1), "C001");
            DataTable lines = new DataTable();
            foreach (string column in new[] { "DEP_SERIE", "DEP_DOC_NUM", "VM_REFERENCE" }) lines.Columns.Add(column);
            lines.Columns.Add("sum_applied", typeof(decimal));
            lines.Rows.Add("DEP", "500", "900", 60m);
            DataTable deposits = lines.Copy();

            string result = Sap.SendPayment(payment.Rows[0], lines, null, deposits, "110101", "pago", "B-79");

            Assert.Matches(@"^\[0\] Pago enviado \|\d+$", result);
        }
    }
}
