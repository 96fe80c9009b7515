using Xunit;

namespace SAPB1Jaltatia.Tests
{
    public class InvoiceTests : EsfaTest
    {
        public InvoiceTests()
        {
            Sap.ConnectErp();
        }

        [Fact]
        public void SendsCashInvoiceWithFelAndPayment()
        {
            AddInvoice(1, 100);
            AddFel("FA", 100);
            AddPayment(10);
            Run("INSERT INTO t_payment_invoices VALUES (10,1,100,'FA',500,'DEP',112)");

            Assert.Equal("[0] Sincronizacion de facturas finalizado", Sap.SyncInvoices());

            Assert.Equal("1", Get("t_invoice", 1)["esfa_status"]);
            Assert.True(int.Parse((string)Get("t_invoice", 1)["vm_reference"]) > 0);
        }

        [Fact]
        public void MarksInvoicesWithoutFelOrPaymentForRetry()
        {
            AddInvoice(2, 102);
            AddInvoice(3, 103);
            AddFel("FA", 103, "NULL");
            AddInvoice(4, 104);
            AddFel("FA", 104);
            AddPayment(10);
            Run("INSERT INTO t_payment_invoices VALUES (10,1,102,'FA',500,'DEP',112),(10,1,103,'FA',500,'DEP',112)");

            Sap.SyncInvoices();

            Assert.Equal("9", Get("t_invoice", 2)["error_code"]);
            Assert.Equal("Esta factura no tiene creada su documento FEL", Get("t_invoice", 2)["error_description"]);
            Assert.Equal("9", Get("t_invoice", 3)["error_code"]);
            Assert.Equal("Esta factura no ha sido firmada en FEL", Get("t_invoice", 3)["error_description"]);
            Assert.Equal("9", Get("t_invoice", 4)["error_code"]);
            Assert.Equal("Factura no tiene pagos asociados |104", Get("t_invoice", 4)["error_description"]);
            Assert.Equal("0", Get("t_invoice", 4)["esfa_status"]);
        }

        [Fact]
        public void SendsCreditInvoice()
        {
            AddInvoice(5, 105, "object_type = '2'");
            AddFel("FA", 105);

            Sap.SyncInvoices();

            Assert.Equal("1", Get("t_invoice", 5)["esfa_status"]);
        }

        [Fact]
        public void SendsCancelledInvoiceOnlyWithItsCreditNote()
        {
            AddInvoice(6, 106, "canceled = 'Y', target_doc_num = 900, target_series = 'NC'");
            AddFel("FA", 106);
            Run("INSERT INTO t_credit_note (doc_entry, system_company_id, doc_num, series, esfa_status) VALUES (60,1,900,'NC','1')");
            AddInvoice(7, 107, "canceled = 'Y'");
            AddInvoice(8, 108, "canceled = 'Y', target_doc_num = 900, target_series = 'NC', error_code = '1'");
            AddFel("FA", 108);

            Sap.SyncInvoices();

            Assert.Equal("1", Get("t_invoice", 6)["esfa_status"]);
            Assert.Equal("1", Get("t_invoice", 8)["esfa_status"]);
            Assert.Single(Db.GetDatatable("SELECT DocEntry FROM sapdb.OINV WHERE U_DoctoNoAdmin = '108'", false, "OINV").Rows);
            Assert.Equal("-", Get("t_invoice", 7)["esfa_status"]);
            Assert.Equal("No hay nota de credito asociada a esta factura anulada. Campo target_doc_num esta null", Get("t_invoice", 7)["error_description"]);
        }

        [Fact]
        public void ResentInvoiceAlreadyInSapTakesItsDocEntry()
        {
            AddInvoice(8, 108, "esfa_status = '7'");
            AddInvoice(9, 109, "esfa_status = '7', error_code = '1'");
            Run("INSERT INTO sapdb.OINV VALUES (4242,108,'O','FA','108'),(4243,109,'O','FA','109')");

            Sap.SyncInvoices();

            Assert.Equal("1", Get("t_invoice", 8)["esfa_status"]);
            Assert.Equal("4242", Get("t_invoice", 8)["vm_reference"]);
            Assert.Equal("4243", Get("t_invoice", 9)["vm_reference"]);
        }

        [Fact]
        public void RetrySendsInvoiceThenItsPayment()
        {
            AddInvoice(9, 109, "error_code = '9'");
            AddFel("FA", 109);
            AddPayment(10);
            Run("INSERT INTO t_payment_invoices VALUES (10,1,109,'FA',500,'DEP',112)");

            Sap.SyncInvoices();

            Assert.Equal("1", Get("t_invoice", 9)["esfa_status"]);
            Assert.NotEqual(System.DBNull.Value, Get("t_invoice", 9)["vm_reference"]);
            Assert.Equal("1", Get("t_payment", 10)["esfa_status"]);
        }

        [Fact]
        public void RetryPaysSentInvoiceWithItsChecks()
        {
            AddInvoice(10, 110, "error_code = '9', vm_reference = '910'");
            Run("INSERT INTO sapdb.OINV VALUES (910,110,'O','FA','110')");
            AddPayment(20);
            Run("INSERT INTO T_BANK_DEPOSIT (doc_entry, system_company_id, serie_id, doc_num, receipt_num) VALUES (20,1,'DEP',500,'R-0001')",
                "INSERT INTO t_bank_deposit_row VALUES (20,'BI')",
                "INSERT INTO sapdb.ODSC VALUES ('BI')",
                "INSERT INTO sapdb.DSC1 VALUES ('BI')",
                "INSERT INTO t_payment_checks VALUES (20,1,110,'FA',500,'DEP',500,'R-0001','BI','1001','2026-12-02',50,'N')," +
                "(20,1,110,'FA',500,'DEP',500,'R-0001','GYT','1002','2026-12-02',50,'N'),(20,1,110,'FA',500,'DEP',500,'R-0001','BI','1003','2026-12-02',12.5,'N')");

            Sap.SyncInvoices();

            Assert.Equal("1", Get("t_payment", 20)["esfa_status"]);
            Assert.Equal("1", Get("t_invoice", 10)["esfa_status"]);
            Assert.Equal("50.000000", SapInvoiceField(910, "U_Cheque"));
            Assert.Equal("50.000000", SapInvoiceField(910, "U_ChequeOB2"));
            Assert.Equal("12.500000", SapInvoiceField(910, "U_Cheque3"));
        }

        [Fact]
        public void RetryKeepsPaymentOfSentInvoiceWithBadRows()
        {
            AddInvoice(11, 111, "error_code = '9', vm_reference = '911'");
            AddInvoice(12, 112, "error_code = '9', vm_reference = '912'");
            Run("INSERT INTO sapdb.OINV VALUES (911,111,'O','FA','111'),(912,112,'O','FA','112')");
            AddPayment(21);
            AddPayment(22);
            Run("INSERT INTO t_payment_x_deposit VALUES (21,1,111,'FA',501,'DEP','B-80','2026-12-02','BI',112,112,NULL)",
                "INSERT INTO t_payment_checks VALUES (22,1,112,'FA',502,'DEP',502,'R-0002','BI','1004',NULL,112,'N')");

            Sap.SyncInvoices();

            foreach (int invoice in new[] { 11, 12 })
            {
                Assert.Equal("0", Get("t_payment", invoice + 10)["esfa_status"]);
                Assert.Equal("0", Get("t_invoice", invoice)["esfa_status"]);
                Assert.Equal("9", Get("t_invoice", invoice)["error_code"]);
                Assert.Contains("DBNull", (string)Get("t_invoice", invoice)["error_description"]);
            }
        }
    }
}
