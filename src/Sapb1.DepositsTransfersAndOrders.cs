using System;
using System.Data;
using System.Linq;
using System.Text;
using cBase;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SAPbobsCOM;
using System.Configuration;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

namespace SAPB1Jaltatia {
    public partial class Sapb1 : cBase.BaseImplementation {

        private static string SqlText(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        private static string SqlNumber(string value) {
            long number;
            return value != null && long.TryParse(value.Trim(), out number) ? number.ToString() : "NULL";
        }

        private DataTable InvDt() {
            DataTable dt = new DataTable("InvToPay");
            dt.Columns.Add("DocEntry", typeof(Int32));
            dt.Columns.Add("InstallmentId", typeof(Int32));
            dt.Columns.Add("SumApplied", typeof(Double));
            return dt;
        }

        private string AddUpdDt(int docentry, int instid, double sumapplied, DataTable dt) {
            string result = "";
            var dr = dt.Select("DocEntry = " + docentry.ToString());

            if (dr.Length > 0) {
                //Se actualiza
                dr[0]["SumApplied"] = Convert.ToDouble(dr[0]["SumApplied"]) + sumapplied;
                dt.AcceptChanges();
                result = "U";
            } else {
                //Se agrega registro
                dt.Rows.Add(docentry, instid, sumapplied);
                result = "A";
            }

            return result;
        }

        private string DoDepositCash(DataRow drdep) {
            string result;
            try {

                CompanyService oCmpSrv;
                DepositsService oDepoSrv;
                Deposit oDeposit;
                DepositParams oDepositParams;
                oCmpSrv = _erpConn.GetCompanyService();
                oDepoSrv = (DepositsService)oCmpSrv.GetBusinessService(ServiceTypes.DepositsService);
                oDeposit = (Deposit)oDepoSrv.GetDataInterface(SAPbobsCOM.DepositsServiceDataInterfaces.dsDeposit);

                oDeposit.DepositType = BoDepositTypeEnum.dtCash;
                oDeposit.DepositCurrency = ConfigurationManager.AppSettings["Currency"];
                oDeposit.AllocationAccount = ConfigurationManager.AppSettings["AcctCash"];
                oDeposit.DepositAccount = Conversions.ToString(drdep["GlAccount"]);
                oDeposit.TotalLC = Conversions.ToDouble(drdep["CASH_SUM"]);
                oDeposit.JournalRemarks = drdep["receipt_num"].ToString();
                string refer = drdep["receipt_num"].ToString().Trim();
                if (refer.Length > 11) { oDeposit.BankReference = refer.Substring(refer.Length - 11); }
                else {
                    oDeposit.BankReference = refer;
                }
                oDeposit.Bank = drdep["BANK_ID"].ToString();
                oDeposit.BankAccountNum = Conversions.ToString(drdep["ACCOUNT_NUM"]);
                oDeposit.DepositDate = Conversions.ToDate(drdep["Date_"]);

                oDepositParams = oDepoSrv.AddDeposit(oDeposit);
                cls_helper.MyLog.Log("Deposito creado (Efectivo) " + oDepositParams.AbsEntry.ToString());
                result = oDepositParams.AbsEntry.ToString();
            } catch (Exception ex) {
                cls_helper.MyLog.Log("Error creando deposito (Efectivo) " + ex.Message);
                result = "Error dep efe " + ex.Message;
            }
            return result;
        }

        private string DoDepositCheck(DataRow drdep) {
            string result;
            try {
                CompanyService oCmpSrv;
                DepositsService oDepoSrv;
                Deposit oDeposit;
                DepositParams oDepositParams;
                oCmpSrv = _erpConn.GetCompanyService();
                oDepoSrv = (DepositsService)oCmpSrv.GetBusinessService(ServiceTypes.DepositsService);
                oDeposit = (Deposit)oDepoSrv.GetDataInterface(SAPbobsCOM.DepositsServiceDataInterfaces.dsDeposit);

                oDeposit.DepositType = BoDepositTypeEnum.dtCash;
                oDeposit.DepositCurrency = ConfigurationManager.AppSettings["Currency"];
                oDeposit.AllocationAccount = ConfigurationManager.AppSettings["AcctChecks"];
                oDeposit.DepositAccount = Conversions.ToString(drdep["GlAccount"]);
                oDeposit.TotalLC = Conversions.ToDouble(drdep["CHECK_SUM"]);
                oDeposit.JournalRemarks = drdep["receipt_num"].ToString();
                string refer = drdep["receipt_num"].ToString().Trim();
                if (refer.Length > 11) { oDeposit.BankReference = refer.Substring(refer.Length - 11); }
                else {
                    oDeposit.BankReference = refer;
                }
                oDeposit.Bank = drdep["BANK_ID"].ToString();
                oDeposit.BankAccountNum = Conversions.ToString(drdep["ACCOUNT_NUM"]);
                oDeposit.DepositDate = Conversions.ToDate(drdep["Date_"]);

                oDepositParams = oDepoSrv.AddDeposit(oDeposit);
                cls_helper.MyLog.Log("Deposito creado (Cheques) " + oDepositParams.AbsEntry.ToString());
                result = oDepositParams.AbsEntry.ToString();
            } catch (Exception ex) {
                cls_helper.MyLog.Log("Error creando deposito (Cheques) " + ex.Message);
                result = "Error dep cheq " + ex.Message;
            }
            return result;
        }

        private string GetBank(string theBankCode) {
            string qry;
            string result = "";
            try {
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SAPLinkServer"])) {
                    qry = " SELECT distinct(t0.BankCode)  " +
                          " FROM [" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].[" + ConfigurationManager.AppSettings["DIdbName"] +
                          "].[dbo].[ODSC] t0 " +
                          "inner join [" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].[" + ConfigurationManager.AppSettings["DIdbName"] +
                          "].[dbo].[dsc1] t1 " +
                          " on t0.BankCode = t1.BankCode" +
                          " WHERE t0.BankCode = '" + SqlText(theBankCode) + "'";
                } else {
                    qry = " SELECT distinct(t0.BankCode)  " +
                          " FROM [" + ConfigurationManager.AppSettings["DIdbName"] +
                          "].[dbo].[ODSC] t0 " +
                          "inner join [" + ConfigurationManager.AppSettings["DIdbName"] +
                          "].[dbo].[dsc1] t1 " +
                          " on t0.BankCode = t1.BankCode" +
                          " WHERE t0.BankCode = '" + SqlText(theBankCode) + "'";
                }

                result = GetSingleValue(qry);
                cls_helper.MyLog.Log("GetBank|" + qry + "|" + result);

            } catch (Exception ex) {
                cls_helper.MyLog.LogError(ex, "GetBank");
            }
            return result;
        }

        private DataSet GetInvPagos(string theDocNum, string serie) {
            var sql = new StringBuilder();
            var resultado = new DataSet();

            try {

                sql.Append("SELECT *\n" +
                                "FROM " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_INVOICES\n" +
                                "WHERE INV_DOC_NUM = " + SqlNumber(theDocNum) + " AND INV_SERIE = " + "'" + SqlText(serie) + "'"
                            );
                cls_helper.MyLog.Log("OpenInvoices Qry " + sql.ToString());
                resultado.Tables.Add(DBManager.GetDatatable(sql.ToString(), false, "T_PAYMENT_INVOICES"));

                sql.Length = 0;
                sql.Append("SELECT *\n" +
                                "FROM " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_CHECKS\n" +
                                "WHERE INV_DOC_NUM = " + SqlNumber(theDocNum) + " AND INV_SERIE = " + "'" + SqlText(serie) + "'"
                            );
                cls_helper.MyLog.Log("OpenInvoices Qry " + sql.ToString());
                resultado.Tables.Add(DBManager.GetDatatable(sql.ToString(), false, "T_PAYMENT_CHECKS"));

                sql.Length = 0;
                sql.Append("SELECT *\n" +
                                "FROM " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_X_DEPOSIT\n" +
                                "WHERE INV_DOC_NUM = " + SqlNumber(theDocNum) + " AND INV_SERIE = " + "'" + SqlText(serie) + "'"
                            );
                cls_helper.MyLog.Log("OpenInvoices Qry " + sql.ToString());
                resultado.Tables.Add(DBManager.GetDatatable(sql.ToString(), false, "T_PAYMENT_X_DEPOSIT"));

            } catch (Exception ex) {
                cls_helper.MyLog.LogError(ex, "GetInvPagos");
                resultado = null;
            }
            return resultado;
        }

        private string GetRouteAccount(string theSalesPerson) {
            string result = "";
            try {
                string qry = " SELECT Cuenta " +
                             " FROM " + ConfigurationManager.AppSettings["eSFAInterfaceDB"] + ".dbo.V_Vendedores " +
                             " WHERE vendedor_id = '" + SqlText(theSalesPerson) + "'";
                result = GetSingleValue(qry);
                cls_helper.MyLog.Log("GetRouteAccount|" + qry + "|" + result);
            } catch (Exception ex) {
                cls_helper.MyLog.LogError(ex, "GetRouteAccount");
            }
            return result;
        }

        public override string SendInventoryTransfer(DataRow theDt, DataTable theDtDetail) {
            var result = "";
            _startTime = DateAndTime.Now;
            try {
                if (_erpConn.Connected) {
                    StockTransfer oTransferDoc;
                    cls_helper.MyLog.Log("SendInventoryTransfer");
                    var userRole = GetUserRole(Conversions.ToString(theDt["ROUTE_ID"]));
                    cls_helper.MyLog.Log("GetUserRole");
                    if (ConfigurationManager.AppSettings["InventoryRequestRoles"].Split(',').Select(role => role.Trim()).Contains(userRole)) {
                        oTransferDoc =
                            (StockTransfer)_erpConn.GetBusinessObject(BoObjectTypes.oInventoryTransferRequest);
                        oTransferDoc.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;
                        oTransferDoc.CardCode = Conversions.ToString(theDt["USER_ID"]);
                        oTransferDoc.Comments = Conversions.ToString(theDt["TYPE_DOCUMENT"]);
                    } else {
                        oTransferDoc =
                            (StockTransfer)_erpConn.GetBusinessObject(BoObjectTypes.oStockTransfer);
                        oTransferDoc.DocObjectCode = BoObjectTypes.oStockTransfer;
                    }

                    oTransferDoc.DocDate = Conversions.ToDate(theDt["DATE_"]);
                    oTransferDoc.FromWarehouse = Conversions.ToString(theDt["WAREHOUSE_ID"]);
                    oTransferDoc.ToWarehouse = Conversions.ToString(theDt["LOCATION_ID"]);

                    oTransferDoc.UserFields.Fields.Item("U_AlmacenDestino").Value = theDt["LOCATION_ID"];
                    oTransferDoc.UserFields.Fields.Item("U_DoctoGenServ").Value = "N";
                    oTransferDoc.Series = Conversions.ToInteger(ConfigurationManager.AppSettings["SapSerieTraslados"]);
                    oTransferDoc.SalesPersonCode = Convert.ToInt32(GetSlpCodeByRoute(theDt["ROUTE_ID"].ToString()));

                    //si es tipo garantia, regstra el user_name en el campo garantia
                    if (theDt["DOC_TYPE"].ToString() != "TR") {
                        oTransferDoc.UserFields.Fields.Item("U_Garantia").Value = theDt["USER_NAME"].ToString();
                    }

                    if (theDtDetail.Rows.Count > 0) {
                        for (var i = 0; i <= theDtDetail.Rows.Count - 1; i++) {
                            if (i > 0) oTransferDoc.Lines.Add();
                            cls_helper.MyLog.Log($"FROM WHS: {theDt["WAREHOUSE_ID"]}");
                            oTransferDoc.Lines.FromWarehouseCode = Conversions.ToString(theDt["WAREHOUSE_ID"]);
                            cls_helper.MyLog.Log($"TO_WHS: {theDt["LOCATION_ID"]}");
                            oTransferDoc.Lines.WarehouseCode = Conversions.ToString(theDt["LOCATION_ID"]);
                            oTransferDoc.Lines.ItemCode = Conversions.ToString(theDtDetail.Rows[i]["ITEM_ID"]);
                            oTransferDoc.Lines.Quantity = Conversions.ToDouble(theDtDetail.Rows[i]["QTY_PRODUCT"]);
                            /*vinculacion contra solicitud*/
                            if (theDt["DOC_TYPE"].ToString() == "TR") {
                                cls_helper.MyLog.Log($"solicitud: {theDt["USER_NAME"].ToString().Split('|')[0]}");
                                var requestEntry = Convert.ToDecimal(theDt["USER_NAME"].ToString().Split('|')[0]);
                                cls_helper.MyLog.Log($"BASE_ENTRY: {requestEntry}");
                                oTransferDoc.Lines.BaseEntry = Convert.ToInt32(requestEntry);
                                cls_helper.MyLog.Log($"BASE_LINE: {theDtDetail.Rows[i]["ERP"]}");
                                oTransferDoc.Lines.BaseLine = Conversions.ToInteger(theDtDetail.Rows[i]["ERP"]);
                                cls_helper.MyLog.Log($"BASE_TYPE: {theDtDetail.Rows[i]["ERP"]}");
                                oTransferDoc.Lines.BaseType = InvBaseDocTypeEnum.InventoryTransferRequest;
                            }
                        }
                    }
                    _lRetCode = oTransferDoc.Add();
                    cls_helper.MyLog.Log($"ADD_TRANSFER: {_lRetCode}");

                    if (_lRetCode != 0) {
                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                        result = "[1] Error |" + _sErrMsg;
                        cls_helper.MyLog.Log($"ERR_ADD_TRANSFER: {_sErrMsg}");
                    } else {
                        string newObjectKey = "";
                        _erpConn.GetNewObjectCode(out newObjectKey);
                        result = "[0] Transferencia enviada |" + newObjectKey;
                        cls_helper.MyLog.Log("ADD_OK");

                        try {
                            if (theDt["DOC_TYPE"].ToString() == "TR") {
                                cls_helper.MyLog.Log("INIT ADD SERVICE");
                                CompanyService oCmpSrv = _erpConn.GetCompanyService();
                                GeneralService oGeneralService;
                                GeneralData oGeneralData;
                                GeneralData oChild;
                                GeneralDataCollection oChildren;
                                GeneralDataParams oGeneralParams;
                                oGeneralService = oCmpSrv.GetGeneralService("S_VENTA_UDO");
                                oGeneralParams = ((GeneralDataParams)(oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams)));
                                var docentry = theDt["USER_NAME"].ToString().Split('|')[1];
                                oGeneralParams.SetProperty("DocEntry", docentry);
                                oGeneralData = oGeneralService.GetByParams(oGeneralParams);

                                cls_helper.MyLog.Log($"UDO OBTAINED: {theDt["USER_NAME"].ToString().Split('|')[1]}");

                                cls_helper.MyLog.Log($"solicitud: {theDt["USER_NAME"].ToString().Split('|')[0]}");
                                var DocStatus = GetInventoryTransferRequestStatus(theDt["USER_NAME"].ToString().Split('|')[0]);
                                cls_helper.MyLog.Log($"solicitud_status: {DocStatus}");
                                if (string.Compare(DocStatus,"C") == 0) {
                                    oGeneralService.Close(oGeneralParams);
                                    cls_helper.MyLog.Log("solicitud_closed");
                                }

                                oChildren = oGeneralData.Child("D_SOLICITUD_D");
                                oChild = null;
                                cls_helper.MyLog.Log($"LineId: {Convert.ToInt16(theDt["USER_NAME"].ToString().Split('|')[2])-1}");
                                oChild = oChildren.Item(Convert.ToInt16(theDt["USER_NAME"].ToString().Split('|')[2])-1);
                                oChild.SetProperty("U_E_Solicitud", "C");

                                cls_helper.MyLog.Log("PROPERTY SET");

                                oGeneralService.Update(oGeneralData);
                                
                                cls_helper.MyLog.Log("ADDED SERVICE");
                                Marshal.ReleaseComObject(oGeneralService);
                                Marshal.ReleaseComObject(oGeneralData);
                                Marshal.ReleaseComObject(oChild);
                                Marshal.ReleaseComObject(oChildren);
                                Marshal.ReleaseComObject(oCmpSrv);
                                cls_helper.MyLog.Log("RELEASE OK");
                            }
                        } catch (Exception ex) {
                            cls_helper.MyLog.Log($"EXCEPTION UDO: {ex.Message}");
                        }
                    }
                }
            } catch (Exception ex) {
                result = "[1] " + ex.Message;
            }

            _elapsedTime = DateAndTime.Now.Subtract(_startTime);
            WriteToUi($"{result} elapsed time: {_elapsedTime.TotalSeconds.ToString()} sec");
            cls_helper.MyLog.Log($" elapsed time: {_elapsedTime.TotalSeconds.ToString()}");


            return result;
        }

        internal string GetUserRole(string theRouteId) {
            string result;
            var qry = "select ROLE_ID from t_route a join T_USER_X_T_SYSTEM_COMPANY b on a.SALE_EMPLOYEE_ID = b.user_id where ROUTE_ID  = '" + SqlText(theRouteId) + "'";
            cls_helper.MyLog.Log("GetUserRole|" + qry);
            result = GetSingleValue(qry);
            return result;
        }

        internal string GetInventoryTransferRequestStatus(string docEntry) {
            string result;
            var qry = "SELECT DocStatus " +
                      "  from " + ConfigurationManager.AppSettings["DIdbName"] + ".dbo.OWTQ " +
                      " where DocEntry = " + SqlNumber(docEntry);
            _startTime = DateAndTime.Now;
            result = GetSingleValue(qry);
            _elapsedTime = DateAndTime.Now.Subtract(_startTime);
            cls_helper.MyLog.Log("getInventoryTransferRequestStatus|" + _elapsedTime.TotalSeconds.ToString() + "|" +
                                 qry);
            return result;
        }

        public override string SendSalesOrder(DataRow theSo, DataTable theSoDetail) {
            string result = "";
            _startTime = DateAndTime.Now;
            try {
                if (_erpConn.Connected) {

                    switch (theSo["doc_type"].ToString()) {
                        case "FACTURA":
                            cls_helper.MyLog.Log("INIT ADD SERVICE");
                            CompanyService oCmpSrv = _erpConn.GetCompanyService();
                            GeneralService oGeneralService;
                            GeneralData oGeneralData;
                            GeneralData oChild;
                            GeneralDataCollection oChildren;
                            GeneralDataParams oGeneralParams;
                            oGeneralService = oCmpSrv.GetGeneralService("EMBARQUE_FC");
                            oGeneralParams = ((GeneralDataParams)(oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams)));
                            var docentry = theSo["REF1"].ToString();
                            oGeneralParams.SetProperty("DocEntry", docentry);
                            oGeneralData = oGeneralService.GetByParams(oGeneralParams);

                            cls_helper.MyLog.Log($"UDO OBTAINED: {theSo["REF1"]}");

                            oGeneralService.Close(oGeneralParams);
                            cls_helper.MyLog.Log("UDO_CLOSED");
                            oChildren = oGeneralData.Child("D_SOLICITUD_INV_D");
                            oChild = null;
                            cls_helper.MyLog.Log($"LineId: {Convert.ToInt16(theSo["DOC_RATE"]) - 1}");
                            oChild = oChildren.Item(Convert.ToInt16(theSo["DOC_RATE"]) - 1);
                            oChild.SetProperty("U_E_Factura", theSo["DOC_STATUS"]);

                            cls_helper.MyLog.Log("PROPERTY SET");

                            oGeneralService.Update(oGeneralData);

                            cls_helper.MyLog.Log("ADDED SERVICE");
                            Marshal.ReleaseComObject(oGeneralService);
                            Marshal.ReleaseComObject(oGeneralData);
                            Marshal.ReleaseComObject(oChild);
                            Marshal.ReleaseComObject(oChildren);
                            Marshal.ReleaseComObject(oCmpSrv);
                            cls_helper.MyLog.Log("RELEASE OK");
                            result = "[0] Orden enviada |" + docentry;
                            cls_helper.MyLog.Log(result);
                            break;

                        default:
                            SAPbobsCOM.Documents oDoc;
                            oDoc = (SAPbobsCOM.Documents)_erpConn.GetBusinessObject(BoObjectTypes.oOrders);

                            oDoc.DocType = BoDocumentTypes.dDocument_Items;
                            cls_helper.MyLog.Log("SendSalesOrder p1");
                            oDoc.HandWritten = BoYesNoEnum.tNO;
                            oDoc.DocDate = Conversions.ToDate(theSo["doc_date"]);
                            oDoc.DocDueDate = Conversions.ToDate(theSo["doc_due_date"]);
                            oDoc.NumAtCard = theSo["series"] + "-" + theSo["doc_num"];
                            oDoc.CardCode = Conversions.ToString(theSo["card_code"]);
                            oDoc.SalesPersonCode = Conversions.ToInteger(theSo["slp_code"]);
                            oDoc.Comments = theSo["comments"] + ", serie: " + theSo["series"] + ", numero: " + theSo["doc_num"] + ", doc eSFA: " + theSo["doc_entry"];

                            cls_helper.MyLog.Log("SendSalesOrder p2");

                            if (theSoDetail.Rows.Count > 0) {
                                for (int i = 0; i < theSoDetail.Rows.Count; i++) {
                                    if (i > 0) oDoc.Lines.Add();
                                    oDoc.Lines.ItemCode = Conversions.ToString(theSoDetail.Rows[i]["item_code"]);
                                    oDoc.Lines.Price = Conversions.ToDouble(theSoDetail.Rows[i]["price"]);
                                    oDoc.Lines.Quantity = Conversions.ToDouble(theSoDetail.Rows[i]["quantity"]);
                                    oDoc.Lines.WarehouseCode = ConfigurationManager.AppSettings["SOWarehouse"];
                                    oDoc.Lines.CostingCode = ConfigurationManager.AppSettings["SOCostingCode"];
                                    oDoc.Lines.COGSCostingCode = ConfigurationManager.AppSettings["SOCostingCode"];
                                    cls_helper.MyLog.Log(String.Format(String.Format("item: {0}, qty: {1}, price: {2}, COGS:{3}", oDoc.Lines.ItemCode, oDoc.Lines.Quantity, oDoc.Lines.Price, ConfigurationManager.AppSettings["SOCostingCode"])));
                                }
                            }
                            cls_helper.MyLog.Log("SendSalesOrder before add");

                            _lRetCode = oDoc.Add();

                            if (_lRetCode != 0) {
                                _erpConn.GetLastError(out _lErrCode, out _sErrMsg);


                                result = "[1] Error |" + _sErrMsg;
                            } else {
                                string newObjectKey = "";
                                _erpConn.GetNewObjectCode(out newObjectKey);

                                result = "[0] Orden enviada |" + newObjectKey;
                            }
                            cls_helper.MyLog.Log(result);
                            break;
                    }
                }
            } catch (Exception exc) {
                cls_helper.MyLog.LogError(exc, "sendSalesOrder");
                result = "[1] " + exc.Message;
            }

            _elapsedTime = DateAndTime.Now.Subtract(_startTime);
            WriteToUi($"{result} elapsed time: {_elapsedTime.TotalSeconds.ToString()} sec");
            cls_helper.MyLog.Log($" elapsed time: {_elapsedTime.TotalSeconds.ToString()}");

            return result;
        }
    }

}
