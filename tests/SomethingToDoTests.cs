using Xunit;

namespace SAPB1Jaltatia.Tests
{
    public class SomethingToDoTests : EsfaTest
    {
        [Fact]
        public void CountsPendingInvoicesAndLoadedSalesOrders()
        {
            Assert.False(Sap.SomethingToDo("INV"));
            Assert.False(Sap.SomethingToDo("ORD"));
            AddInvoice(1, 100);
            Run("INSERT INTO t_sale_order (doc_entry, system_company_id, esfa_status) VALUES (20,1,'L')");
            Assert.True(Sap.SomethingToDo("INV"));
            Assert.True(Sap.SomethingToDo("ORD"));
        }
    }
}
