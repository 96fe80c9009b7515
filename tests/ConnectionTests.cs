using SAPB1Jaltatia;
using Xunit;

namespace SAPB1Jaltatia.Tests
{
    public class ConnectionTests : EsfaTest
    {
        [Fact]
        public void ConnectsChecksTheTransferCustomerAndDisconnects()
        {
            Assert.Equal("[0] Conectado", Sap.ConnectErp());
            Assert.True(Sap.IsErpConnected());
            Assert.True(Sap.CheckConnection());
            Assert.Equal("[0] Sap Disconnected", Sap.DisconnectErp());
            Assert.False(Sap.IsErpConnected());
        }

        [Fact]
        public void WrongDatabasePasswordIsNotConnected()
        {
            WithSetting("DIdbUserPwd", "wrong", () =>
            {
                Assert.StartsWith("[1] NO Conectado ", Sap.ConnectErp());
                Assert.False(Sap.IsErpConnected());
            });
        }
    }
}
