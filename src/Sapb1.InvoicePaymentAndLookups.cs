using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using Microsoft.VisualBasic;
using cBase;
using SAPbobsCOM;
using cls_helper;
using Microsoft.VisualBasic.CompilerServices;



namespace SAPB1Jaltatia
{
    public partial class Sapb1 : BaseImplementation
    {

        private string GetItemCostAccountCode(string theItemCode)
        {
            string sqlq;
            string cost_account_code = "";
            try
            {
                sqlq = "SELECT U_UnidadNegocio FROM ";
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SAPLinkServer"]))
                    sqlq = sqlq + "[" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].";
                sqlq = sqlq + "[" + ConfigurationManager.AppSettings["DIdbName"] + "].[dbo].[oitm] WHERE ItemCode = '" + EscapeSql(theItemCode) + "'";
                cost_account_code = GetSingleValue(sqlq);

                MyLog.Log("GetItemCostAccountCode|" + sqlq + "|" + cost_account_code);
            }
            catch (Exception)
            {
            }
            return cost_account_code;

        }

        private string CrearPagoFactura(DataRow oInvoice, int theSapDocEntry)
        {
            string msg = "[0] Pago enviado para la factura " + Conversions.ToString(theSapDocEntry);
            var pago = (Payments)_erpConn.GetBusinessObject(BoObjectTypes.oIncomingPayments);

            try
            {
                MyLog.Log("DocEntry " + Conversions.ToString(theSapDocEntry));
                pago.Invoices.DocEntry = theSapDocEntry;
                pago.DocType = BoRcptTypes.rCustomer;
                pago.HandWritten = BoYesNoEnum.tNO;
                pago.DocDate = DateTime.ParseExact(oInvoice["doc_date"].ToString(), "dd/MM/yyyy",
                    CultureInfo.InvariantCulture, DateTimeStyles.None);
                pago.DueDate = DateTime.ParseExact(oInvoice["doc_date"].ToString(), "dd/MM/yyyy",
                    CultureInfo.InvariantCulture, DateTimeStyles.None);

                pago.CardCode = oInvoice["card_code"].ToString().Trim();

                pago.Series = Conversions.ToInteger(ConfigurationManager.AppSettings["PymtInvSeries"]);
                DataSet datos_pago = GetInvPagos(Conversions.ToString(oInvoice["DOC_NUM"]), Conversions.ToString(oInvoice["SERIES"]));

                pago.Invoices.DocEntry = theSapDocEntry;
                MyLog.Log("SumApplied " + oInvoice["DOC_TOTAL"]);
                pago.Invoices.SumApplied = Conversions.ToDouble(oInvoice["DOC_TOTAL"]);

                var documentMaster = (Documents)_erpConn.GetBusinessObject(BoObjectTypes.oInvoices);
                if (documentMaster.GetByKey(theSapDocEntry))
                {
                    decimal cashSum = 0;
                    #region  Pagos de efectivo
                    //actualizo datos de factura por cada pago
                    if (datos_pago.Tables["T_PAYMENT_INVOICES"] != null && datos_pago.Tables["T_PAYMENT_INVOICES"].Rows.Count > 0)
                    {
                        try
                        {
                            foreach (DataRow irow in datos_pago.Tables["T_PAYMENT_INVOICES"].Rows)
                            {
                                MyLog.Log("irow(SUM_APPLIED) " + irow["SUM_APPLIED"]);
                                cashSum = cashSum + Convert.ToDecimal(irow["SUM_APPLIED"]);
                            }

                            MyLog.Log("CashAccount " + GetAccCode(ConfigurationManager.AppSettings["PymtInvCashAccount"]));
                            pago.CashAccount = GetAccCode(ConfigurationManager.AppSettings["PymtInvCashAccount"]);
                            MyLog.Log("cashSum " + Conversions.ToString(cashSum));
                            pago.CashSum = Convert.ToDouble(cashSum);
                        }
                        catch (Exception ex)
                        {
                            MyLog.Log("error efectivo" + ex.Message);
                            cashSum = 0;
                        }
                    }
                    MyLog.Log("U_Efectivo" + Conversions.ToString(cashSum));
                    MyLog.Log("Efectivo Fin");


                    documentMaster.UserFields.Fields.Item("U_Efectivo").Value = cashSum.ToString();

                    #endregion
                    #region Depositos
                    MyLog.Log("Procesando Depositos: ");

                    int cont = 1;
                    // actualiza depositos en tabla de factura

                    if ((datos_pago.Tables["T_PAYMENT_X_DEPOSIT"] != null) && (datos_pago.Tables["T_PAYMENT_X_DEPOSIT"].Rows.Count > 0))
                    {
                        try
                        {
                            if (datos_pago.Tables["T_PAYMENT_X_DEPOSIT"] != null)
                            {
                                foreach (DataRow irow in datos_pago.Tables["T_PAYMENT_X_DEPOSIT"].Rows)
                                {
                                    decimal depSum = Conversions.ToDecimal(irow["DEPOSIT_SUM"]);
                                    if (cont == 1)
                                    {
                                        MyLog.Log("cont: " + Conversions.ToString(cont));
                                        MyLog.Log("depSum: " + Conversions.ToString(depSum));
                                        documentMaster.UserFields.Fields.Item("U_ValTransf").Value = Math.Round(depSum, 2).ToString();
                                        MyLog.Log("DEPOSIT_NUM: " + irow["DEPOSIT_NUM"]);
                                        documentMaster.UserFields.Fields.Item("U_Boleta1").Value = irow["DEPOSIT_NUM"];
                                        MyLog.Log("DEPOSIT_DATE: " + irow["DEPOSIT_DATE"]);
                                        documentMaster.UserFields.Fields.Item("U_FecBoleta1").Value = irow["DEPOSIT_DATE"];
                                        MyLog.Log("BANK_ID: " + irow["BANK_ID"]);
                                        documentMaster.UserFields.Fields.Item("U_BcoBoleta1").Value = irow["BANK_ID"].ToString();
                                    }
                                    else if (cont == 2)
                                    {
                                        MyLog.Log("cont: " + Conversions.ToString(cont));
                                        MyLog.Log("depSum: " + Conversions.ToString(depSum));
                                        documentMaster.UserFields.Fields.Item("U_ValTransf2").Value = Math.Round(depSum, 2).ToString();
                                        MyLog.Log("DEPOSIT_NUM: " + irow["DEPOSIT_NUM"]);
                                        documentMaster.UserFields.Fields.Item("U_Boleta2").Value = irow["DEPOSIT_NUM"];
                                        MyLog.Log("DEPOSIT_DATE: " + irow["DEPOSIT_DATE"]);
                                        documentMaster.UserFields.Fields.Item("U_FecBoleta2").Value = irow["DEPOSIT_DATE"];
                                        MyLog.Log("BANK_ID: " + irow["BANK_ID"]);
                                        documentMaster.UserFields.Fields.Item("U_BcoBoleta2").Value = irow["BANK_ID"].ToString();
                                    }
                                    else
                                    {
                                        MyLog.Log("cont: " + Conversions.ToString(cont));
                                        MyLog.Log("depSum: " + Conversions.ToString(depSum));
                                        documentMaster.UserFields.Fields.Item("U_ValTransf3").Value = Math.Round(depSum, 2).ToString();
                                        MyLog.Log("DEPOSIT_NUM: " + irow["DEPOSIT_NUM"]);
                                        documentMaster.UserFields.Fields.Item("U_Boleta3").Value = irow["DEPOSIT_NUM"];

                                        MyLog.Log("DEPOSIT_DATE: " + irow["DEPOSIT_DATE"]);
                                        documentMaster.UserFields.Fields.Item("U_FecBoleta3").Value = irow["DEPOSIT_DATE"];
                                        MyLog.Log("BANK_ID: " + irow["BANK_ID"]);
                                        documentMaster.UserFields.Fields.Item("U_BcoBoleta3").Value = irow["BANK_ID"].ToString();
                                    }
                                    cont = cont + 1;
                                    MyLog.Log("contAumento" + Conversions.ToString(cont));
                                    pago.TransferAccount = GetAccCode(ConfigurationManager.AppSettings["PymtInvDepAccount"]);
                                    MyLog.Log("pago.TransferAccount: " + pago.TransferAccount);
                                    pago.TransferSum = pago.TransferSum + Convert.ToDouble(irow["SUM_APPLIED"]);
                                    MyLog.Log("pago.TransferSum: " + Conversions.ToString(pago.TransferSum));
                                    pago.TransferDate = Convert.ToDateTime(irow["LINK_DATE"]);
                                    MyLog.Log("pago.TransferDate: " + Conversions.ToString(pago.TransferDate));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MyLog.Log("error Depositos" + ex.Message);
                            throw;
                        }

                    }

                    #endregion 
                    #region Cheques
                    if ((datos_pago.Tables["T_PAYMENT_CHECKS"] != null) && (datos_pago.Tables["T_PAYMENT_CHECKS"].Rows.Count > 0))
                    {
                        cont = 1;
                        try
                        {
                            foreach (DataRow IRow in datos_pago.Tables["T_PAYMENT_CHECKS"].Rows)
                            {

                                if (cont - 1 > 0)
                                    pago.Checks.Add();
                                MyLog.Log("Obtengo cuenta");
                                pago.CheckAccount =
                                     GetAccCode(ConfigurationManager.AppSettings["PymtInvCheckAccount"]);
                                pago.Checks.DueDate = Convert.ToDateTime(datos_pago.Tables["T_PAYMENT_CHECKS"].Rows[cont - 1]["CHECK_DATE"]);

                                pago.Checks.CheckNumber = (int)Math.Round(double.Parse(Conversions.ToString(datos_pago.Tables["T_PAYMENT_CHECKS"].Rows[cont - 1]["CHECK_NUM"])), 0);
                                MyLog.Log("Logre convertir bien el numero de cheque");
                                pago.Checks.CountryCode = "GT";
                                pago.Checks.BankCode = Conversions.ToString(datos_pago.Tables["T_PAYMENT_CHECKS"].Rows[cont - 1]["BANCK_CODE"]);

                                if (!Information.IsDBNull(datos_pago.Tables["T_PAYMENT_CHECKS"].Rows[cont - 1]["TRNSFRABLE"]))
                                    pago.Checks.Trnsfrable = datos_pago.Tables["T_PAYMENT_CHECKS"].Rows[cont - 1]["TRNSFRABLE"].ToString().ToLower() == "s" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                                else
                                {
                                    pago.Checks.Trnsfrable = BoYesNoEnum.tNO;
                                }
                                pago.Checks.CheckSum = Convert.ToDouble(datos_pago.Tables["T_PAYMENT_CHECKS"].Rows[cont - 1]["CHECK_SUM"]);

                                pago.Checks.UserFields.Fields.Item("U_TipoCK").Value = ConfigurationManager.AppSettings["TipoChequePagoFactura"];

                                decimal checkSum = Conversions.ToDecimal(IRow["CHECK_SUM"]);
                                // cheque del banco del deposito
                                string depBank = GetIdBankDeposit(Conversions.ToString(IRow["DOC_NUM"]), Conversions.ToString(IRow["DOC_ENTRY"]), Conversions.ToString(IRow["RECEIPT_NUM"]));
                                bool ownBank = GetBank(depBank) == depBank & Conversions.ToString(IRow["BANCK_CODE"]) == depBank;

                                if (cont == 1)
                                    if (ownBank)
                                        documentMaster.UserFields.Fields.Item("U_Cheque").Value = checkSum.ToString();
                                    else
                                    {
                                        documentMaster.UserFields.Fields.Item("U_ChequeOB").Value = checkSum.ToString();
                                    }
                                else if (cont == 2)
                                    if (ownBank)
                                        documentMaster.UserFields.Fields.Item("U_Cheque2").Value = checkSum.ToString();
                                    else
                                    {
                                        documentMaster.UserFields.Fields.Item("U_ChequeOB2").Value = checkSum.ToString();
                                    }
                                else
                                {
                                    if (ownBank)
                                        documentMaster.UserFields.Fields.Item("U_Cheque3").Value =
                                            (Conversions.ToDecimal(documentMaster.UserFields.Fields.Item("U_Cheque3").Value) + checkSum).ToString();
                                    else
                                    {
                                        documentMaster.UserFields.Fields.Item("U_ChequeOB3").Value =
                                            (Conversions.ToDecimal(documentMaster.UserFields.Fields.Item("U_ChequeOB3").Value) + checkSum).ToString();
                                    }
                                }
                                cont = cont + 1;

                            }

                        }
                        catch (Exception ex)
                        {
                            MyLog.Log("error Cheques" + ex.Message);
                            throw;
                        }

                    }
                    #endregion 
                    _lErrCode = pago.Add();

                    if (_lErrCode != 0)
                    {
                        MyLog.Log("Error al pagar la factura");
                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                        msg = "[9] Error |" + _sErrMsg + " VM_REFERENCE = " + Conversions.ToString(theSapDocEntry);

                        MyLog.Log(msg);
                    }
                    else
                    {
                        string newDocEntryPymt = "";

                        _erpConn.GetNewObjectCode(out newDocEntryPymt);
                        msg = "[0] Pago enviado para la factura " + Conversions.ToString(theSapDocEntry) + " |" + newDocEntryPymt;
                    }


                    if (msg.StartsWith("[0]"))
                    {
                        _lErrCode = documentMaster.Update();

                        if (_lErrCode != 0)
                        {
                            MyLog.Log("Error al actulizar los campos de usuario de la factura");
                            _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                            msg = "[1] Error |" + _sErrMsg;

                            MyLog.Log(msg);
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                msg = "[9] Error |" + ex.Message + " VM_REFERENCE = " + Conversions.ToString(theSapDocEntry);
                MyLog.Log(ex.Message);
            }

            return msg;
        }

        private string GetDocNum(string theDocEntry)
        {
            string sqlq;
            string docNum = "";
            try
            {
                sqlq = "SELECT DocNum FROM ";
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SAPLinkServer"]))
                    sqlq = sqlq + "[" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].";
                sqlq = sqlq + "[" + ConfigurationManager.AppSettings["DIdbName"] +
                           "].[dbo].[OINV] WHERE DocEntry = '" + EscapeSql(theDocEntry) + "'";
                    
                docNum = GetSingleValue(sqlq);      

                MyLog.Log("GetDocNum|" + sqlq + "|" + docNum);
            }

            catch (Exception)
            {
            }
            return docNum;

        }

        private string GetSapDocEntry(string theSeries, string theDocNum)
        {
            string sqlq;
            string docEntry = "";
            try
            {
                sqlq = "SELECT DocEntry FROM ";
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SAPLinkServer"]))
                    sqlq = sqlq + "[" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].";
                sqlq = sqlq + "[" + ConfigurationManager.AppSettings["DIdbName"] + "].[dbo].[OINV] WHERE U_DoctoSerieAdmin = '" +
                       EscapeSql(theSeries) + "' AND U_DoctoNoAdmin = '" + EscapeSql(theDocNum) + "'";

                docEntry = GetSingleValue(sqlq);

                MyLog.Log("GetSapDocEntry|" + sqlq + "|" + docEntry);
            }
            catch (Exception)
            {
            }
            return docEntry;
        }

        private string GetAccCode(string account)
        {
            string sqlq;
            var strAcct = "";
            sqlq = "SELECT AcctCode FROM ";
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SAPLinkServer"]))
                sqlq = sqlq + "[" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].";
            if (account.Contains("-"))
            {
                string[] splitter = account.Split('-');
                sqlq = sqlq + "[" + ConfigurationManager.AppSettings["DIdbName"] + "].[dbo].[OACT] where Segment_0 = '" + EscapeSql(splitter[0]) + "'";
                int q = splitter.Count() - 1;
                for (int i = 1; i <= q; i++)
                {
                    sqlq = sqlq + " AND Segment_" + Conversions.ToString(i) + " = '" + EscapeSql(splitter[i]) + "'";
                }
            }
            else
            {
                sqlq = sqlq + "[" + ConfigurationManager.AppSettings["DIdbName"] + "].[dbo].[OACT] where Segment_0 = '" +
                       EscapeSql(account) + "'";
            }

            try
            {
                strAcct = GetSingleValue(sqlq);
                MyLog.Log("GetAccCode|" + sqlq + "|" + strAcct);
            }
            catch (Exception)
            {
            }
            return strAcct;
            
        }

        internal DataSet GetFelDocumentInvoice(string theDocNum, string theDocSerie)
        {
            StringBuilder sql = new StringBuilder();
            DataSet dset = new DataSet();

            try
            {
                sql.Append("SELECT * ");
                sql.Append("  FROM T_FEL ");
                sql.Append("  WHERE SERIES = '" + EscapeSql(theDocSerie) + "'");
                sql.Append("  AND DOC_NUM = '" + EscapeSql(theDocNum) + "'");

                MyLog.Log(sql.ToString());
                dset.Tables.Add(DBManager.GetDatatable(sql.ToString(), false, "T_FEL"));

            }
            catch (Exception)
            {
                dset = null;
            }
            return dset;
        }

        internal string GetSlpCodeByUser(string theUser)
        {
            StringBuilder sql = new StringBuilder();
            var slpCode = "";

            try
            {
                sql.Append("SELECT vendedor_id ");
                sql.Append("  FROM T_USER ");
                sql.Append("  WHERE USER_ID = '" + EscapeSql(theUser) + "'");

                slpCode = GetSingleValue(sql.ToString());

                MyLog.Log(sql.ToString());
            }
            catch (Exception)
            {
            }
            return slpCode;
        }

        internal string GetSlpCodeByRoute(string theRoute)
        {
            StringBuilder sql = new StringBuilder();
            var slpCode = "";

            try
            {
                sql.Append("SELECT vendedor_id ");
                sql.Append("  FROM T_USER a join T_ROUTE b on a.user_id = b.sale_employee_id ");
                sql.Append($"  WHERE b.route_id = '{EscapeSql(theRoute)}'");

                slpCode = GetSingleValue(sql.ToString());

                MyLog.Log(sql.ToString());
            }
            catch (Exception)
            {
            }
            return slpCode;
        }

        internal string GetCustomerPaymentGroupCode(string theIdCustomer)
        {
            StringBuilder sql = new StringBuilder();
            var strCustomerPaymentGroupCode = "";
            try
            {
                sql.Append("SELECT groupNum ");
                sql.Append("  FROM t_customer ");
                sql.Append("  WHERE customer_id = '" + EscapeSql(theIdCustomer) + "'");

                strCustomerPaymentGroupCode = GetSingleValue(sql.ToString());

                MyLog.Log(sql.ToString());
            }
            catch (Exception)
            {
            }
            return strCustomerPaymentGroupCode;
        }

        internal DataSet GetFelResolutionData(string resolutionCode)
        {
            StringBuilder sql = new StringBuilder();
            DataSet dset = new DataSet();

            try
            {
                sql.Append("SELECT * FROM ");
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SAPLinkServer"]))
                    sql.Append("[" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].");
                sql.Append("[" + ConfigurationManager.AppSettings["DIdbName"] +
                             "].[dbo].[@FE_RES] WHERE U_Serie = '" + EscapeSql(resolutionCode) + "'");

                MyLog.Log(sql.ToString());
                dset.Tables.Add(DBManager.GetDatatable(sql.ToString(), false, "FE_RES"));
            }
            catch (Exception)
            {
                dset = null;
            }
            return dset;
        }

        internal DataSet GetInvoice(string docNum, string theDocSerie)
        {
            StringBuilder sql = new StringBuilder();
            DataSet dset = new DataSet();

            try
            {
                sql.Append("SELECT * ");
                sql.Append("  FROM T_INVOICE ");
                sql.Append("  WHERE SERIES = '" + EscapeSql(theDocSerie) + "'");
                sql.Append("  AND DOC_NUM = '" + EscapeSql(docNum) + "'");

                MyLog.Log(sql.ToString());
                dset.Tables.Add(DBManager.GetDatatable(sql.ToString(), false, "T_INVOICE"));

            }
            catch (Exception)
            {
                dset = null;
            }
            return dset;
        }

        internal string GetIdBankDeposit(string theDocNum, string theDocEntry,string theReceiptNum)
        {
            string sqlq;
            string bankId = "";
            try
            {
                sqlq = " SELECT bank_id " +
                                   " FROM t_bank_deposit_row " +
                                   " WHERE DOC_ENTRY = " +
                                   "  (SELECT DOC_ENTRY" +
                                   "  FROM T_BANK_DEPOSIT" +
                                   "  WHERE DOC_NUM = '" + EscapeSql(theDocNum) + "'" +
                                   " and DOC_ENTRY = '" + EscapeSql(theDocEntry) + "'" +
                                   " and RECEIPT_NUM = '" + EscapeSql(theReceiptNum) + "')";


                bankId = GetSingleValue(sqlq);

                MyLog.Log("GetIdBankDeposit|" + sqlq + "|" + bankId);
            }
            catch (Exception)
            {
            }
            return bankId;

        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
