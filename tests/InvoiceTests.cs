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

            Sap.SyncInvoices();

            Assert.Equal("1", Get("t_invoice", 6)["esfa_status"]);
            Assert.Equal("-", Get("t_invoice", 7)["esfa_status"]);
            Assert.Equal("No hay nota de credito asociada a esta factura anulada. Campo target_doc_num esta null", Get("t_invoice", 7)["error_description"]);
        }

        [Fact]
        public void ResentInvoiceAlreadyInSapTakesItsDocEntry()
        {
            AddInvoice(8, 108, "esfa_status = '7'");
            Run("INSERT INTO sapdb.OINV VALUES (4242,108,'O','FA','108')");

            Sap.SyncInvoices();

            Assert.Equal("1", Get("t_invoice", 8)["esfa_status"]);
            Assert.Equal("4242", Get("t_invoice", 8)["vm_reference"]);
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
    }
}
