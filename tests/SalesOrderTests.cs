using Xunit;

namespace SAPB1Jaltatia.Tests
{
    public class SalesOrderTests : EsfaTest
    {
        public SalesOrderTests()
        {
            Sap.ConnectErp();
            Run("INSERT INTO t_sale_order (doc_entry, system_company_id, doc_num, series, doc_type, doc_date, doc_due_date, card_code," +
                " comments, slp_code, esfa_status) VALUES (20,1,300,'PV','ORDEN','2026-12-03','2026-12-10','C001','pedido','U1','L')");
        }

        [Fact]
        public void SendsOrderWithItsLines()
        {
            Run("INSERT INTO t_sale_order_row VALUES (20,1,'A1',50,3),(20,1,'A2',20,1)");

            Assert.Equal("[0] Sincronizacion de ordenes de venta finalizada", Sap.SyncSalesOrders());

            Assert.Equal("1", Get("t_sale_order", 20)["esfa_status"]);
            Assert.True(int.Parse((string)Get("t_sale_order", 20)["vm_reference"]) > 0);
        }

        [Fact]
        public void OrderWithoutLinesIsAnError()
        {
            Sap.SyncSalesOrders();

            Assert.Equal("-", Get("t_sale_order", 20)["esfa_status"]);
            Assert.Equal("1", Get("t_sale_order", 20)["error_code"]);
        }
    }
}
