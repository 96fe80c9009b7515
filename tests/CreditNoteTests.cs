using Xunit;

namespace SAPB1Jaltatia.Tests
{
    public class CreditNoteTests : EsfaTest
    {
        public CreditNoteTests()
        {
            Sap.ConnectErp();
        }

        private static void AddCreditNote(int docEntry, int docNum, int baseDocNum, string canceled = "N")
        {
            Run("INSERT INTO t_credit_note (doc_entry, system_company_id, doc_num, series, canceled, hand_written, doc_date, doc_due_date," +
                " card_code, comments, slp_code, base_doc_num, base_series, esfa_status) VALUES (" + docEntry + ",1," + docNum +
                ",'NC','" + canceled + "','N','2026-12-05','2026-12-05','C001','devolucion','U1'," + baseDocNum + ",'FA','0')",
                "INSERT INTO t_credit_note_row VALUES (" + docEntry + ",1,0)");
            AddFel("NC", docNum);
        }

        [Fact]
        public void SendsCreditNoteOfSentInvoice()
        {
            AddInvoice(1, 100, "esfa_status = '1', vm_reference = '900'");
            AddCreditNote(30, 700, 100);

            Assert.Equal("[0] Sincronizacion de notas de credito finalizado", Sap.SyncCreditNotes());

            Assert.Equal("1", Get("t_credit_note", 30)["esfa_status"]);
            Assert.True(int.Parse((string)Get("t_credit_note", 30)["vm_reference"]) > 0);
        }

        [Fact]
        public void LeavesCreditNoteOfUnsentInvoiceAndDropsCancelledOne()
        {
            AddInvoice(2, 102);
            AddCreditNote(31, 701, 102);
            AddCreditNote(32, 702, 102, "Y");

            Sap.SyncCreditNotes();

            Assert.Equal("0", Get("t_credit_note", 31)["esfa_status"]);
            Assert.Contains("no ha sido enviada a SAP", (string)Get("t_credit_note", 31)["error_description"]);
            Assert.Equal("-", Get("t_credit_note", 32)["esfa_status"]);
            Assert.Equal("Nota de credito cancelada.", Get("t_credit_note", 32)["error_description"]);
        }
    }
}
