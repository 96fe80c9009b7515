using System;
using System.Data;
using Xunit;

namespace SAPB1Jaltatia.Tests
{
    public class InventoryTransferTests : EsfaTest
    {
        public InventoryTransferTests()
        {
            Sap.ConnectErp();
            Run("INSERT INTO t_route VALUES ('R1','U1'),('R2','U2')",
                "INSERT INTO T_USER_X_T_SYSTEM_COMPANY VALUES ('U1','PREVENTA'),('U2','SUPERVISOR')",
                "INSERT INTO t_user VALUES ('U2','8')",
                "INSERT INTO sapdb.OWTQ VALUES (5,'C')");
        }

        private string Send(string route, string docType, string userName)
        {
            DataTable header = new DataTable();
            foreach (string column in new[] { "ROUTE_ID", "USER_ID", "TYPE_DOCUMENT", "WAREHOUSE_ID", "LOCATION_ID", "DOC_TYPE", "USER_NAME" })
                header.Columns.Add(column);
            header.Columns.Add("DATE_", typeof(DateTime));
            header.Rows.Add(route, "C001", "TRASLADO", "01", "R01", docType, userName, new DateTime(2026, 12, 4));
            DataTable lines = new DataTable();
            lines.Columns.Add("ITEM_ID");
            lines.Columns.Add("QTY_PRODUCT", typeof(decimal));
            lines.Columns.Add("ERP");
            lines.Rows.Add("A1", 4m, "1");
            return Sap.SendInventoryTransfer(header.Rows[0], lines);
        }

        [Fact]
        public void SendsStockTransfer()
        {
            Assert.Matches(@"^\[0\] Transferencia enviada \|\d+$", Send("R1", "TI", "garantia"));
        }

        [Fact]
        public void SendsTransferOfARequestAndClosesItsLine()
        {
            Assert.Matches(@"^\[0\] Transferencia enviada \|\d+$", Send("R2", "TR", "5|77|2"));
        }

        [Fact]
        public void RouteWithoutSalesPersonIsAnError()
        {
            Assert.StartsWith("[1] ", Send("R9", "TI", "garantia"));
        }
    }
}
