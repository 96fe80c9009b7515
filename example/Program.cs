// The host's part, and no more: creates the plug-in, connects it to SAP B1, asks whether there is work
// and runs the syncs named on the command line (invoices, creditnotes, orders, payments).
using System;
using SAPB1Jaltatia;

Sapb1 sap = new Sapb1();
Console.WriteLine(sap.ConnectErp());
Console.WriteLine("CheckConnection: " + sap.CheckConnection());
foreach (string kind in new[] { "INV", "ORD", "PYM", "DEP", "TI" })
    Console.WriteLine("SomethingToDo(" + kind + "): " + sap.SomethingToDo(kind));

foreach (string sync in args)
{
    switch (sync)
    {
        case "invoices": Console.WriteLine("SyncInvoices: " + sap.SyncInvoices()); break;
        case "creditnotes": Console.WriteLine("SyncCreditNotes: " + sap.SyncCreditNotes()); break;
        case "orders": Console.WriteLine("SyncSalesOrders: " + sap.SyncSalesOrders()); break;
        case "payments": Console.WriteLine("SyncPayments: " + sap.SyncPayments()); break;
        default: Console.WriteLine("Unknown sync: " + sync); break;
    }
}
Console.WriteLine(sap.DisconnectErp());
