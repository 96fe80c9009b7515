using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data;
using Microsoft.VisualBasic;
using cBase;
using SAPbobsCOM;

/// <remarks>
/// Aqui se define la implementación particular de cada programadores
/// aquí deben hacer todos los cambios propios de cada contratista
/// </remarks> 
namespace SAPB1Jaltatia
{
    /// <remarks>
    /// cSap
    /// Clase que implementa la gestion de documentos de venta que seran enviados SAP B1
    /// </remarks>
    public partial class Sapb1 : BaseImplementation
    {
        internal DataSet GetPendingPaymentsInst(string depSerie, string depNum, string company_id)
        {
            StringBuilder loSql = new StringBuilder();
            DataSet loDs = new DataSet();
            try
            {
                loSql.Append(" SELECT DISTINCT A.*,  D.Vendedor_id from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT A, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment_invoices B, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_user D ");
                loSql.Append(" WHERE B.DEP_DOC_NUM = '" + EscapeSqlValue(depNum) + "' ");
                loSql.Append(" AND B.DEP_SERIE = '" + EscapeSqlValue(depSerie) + "' ");
                loSql.Append(" AND A.DOC_ENTRY = B.DOC_ENTRY ");
                loSql.Append(" AND A.SYSTEM_COMPANY_ID = '" + EscapeSqlValue(company_id) + "' ");
                loSql.Append(" AND A.ESFA_STATUS IN (" + ConfigurationManager.AppSettings["PendingPayments"] + ") ");
                loSql.Append(" AND A.SLP_CODE = D.USER_ID ");

                loSql.Append(" UNION  ");

                loSql.Append(" SELECT DISTINCT A.*, D.Vendedor_id from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT A, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_X_DEPOSIT B, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_user D ");
                loSql.Append(" WHERE B.DEP_DOC_NUM = '" + EscapeSqlValue(depNum) + "' ");
                loSql.Append(" AND B.DEP_SERIE = '" + EscapeSqlValue(depSerie) + "' ");
                loSql.Append(" AND A.DOC_ENTRY = B.DOC_ENTRY ");
                loSql.Append(" AND A.SYSTEM_COMPANY_ID = '" + EscapeSqlValue(company_id) + "' ");
                loSql.Append(" AND A.ESFA_STATUS IN (" + ConfigurationManager.AppSettings["PendingPayments"] + ") ");
                loSql.Append(" AND A.SLP_CODE = D.USER_ID ");

                loSql.Append(" UNION  ");

                loSql.Append(" SELECT DISTINCT A.*,  D.Vendedor_id from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT A, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_CHECKS B, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_user D ");
                loSql.Append(" WHERE B.DEP_DOC_NUM = '" + EscapeSqlValue(depNum) + "' ");
                loSql.Append(" AND B.DEP_SERIE = '" + EscapeSqlValue(depSerie) + "' ");
                loSql.Append(" AND A.DOC_ENTRY = B.DOC_ENTRY ");
                loSql.Append(" AND A.SYSTEM_COMPANY_ID = '" + EscapeSqlValue(company_id) + "' ");
                loSql.Append(" AND A.ESFA_STATUS IN (" + ConfigurationManager.AppSettings["PendingPayments"] + ") ");
                loSql.Append(" AND A.SLP_CODE = D.USER_ID ");

                cls_helper.MyLog.Log("GetPendingPaymentsInst|" + loSql.ToString());
                loDs.Tables.Add(DBManager.GetDatatable(loSql.ToString(), false, "t_payment", -1));
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "GetPendingPaymentsInst");
                loDs = null;
            }
            return loDs;
        }
        #region Area de metodos requiridos en Jaltatia

        internal DataSet GetPaymentInvoicesInst(string theDocEntry, string theCompany)
        {
            StringBuilder loSql = new StringBuilder();
            DataSet loDs = new DataSet();
            try
            {
                loSql.Append(" SELECT A.*, B.VM_REFERENCE, C.vendedor_id as Vendedor_id ");
                loSql.Append(string.Format(" FROM {0}.dbo.t_payment_invoices A, ", ConfigurationManager.AppSettings["eSFADB"]));
                loSql.Append(string.Format(" {0}.dbo.T_invoice B, ", ConfigurationManager.AppSettings["eSFADB"]));
                loSql.Append(string.Format(" {0}.dbo.t_user C ", ConfigurationManager.AppSettings["eSFADB"]));
                loSql.Append(string.Format(" WHERE A.DOC_ENTRY = '{0}'", EscapeSqlValue(theDocEntry)));
                loSql.Append(string.Format(" AND A.SYSTEM_COMPANY_ID = '{0}' ", EscapeSqlValue(theCompany)));
                loSql.Append(" AND A.INV_DOC_NUM = B.DOC_NUM ");
                loSql.Append(" AND A.INV_SERIE = B.SERIES ");
                loSql.Append(" AND B.SLP_CODE = C.USER_ID ");
                loSql.Append(" AND A.INV_SERIE <> 'ENTREGA_ESFA' ");

                loSql.Append(" UNION ALL ");

                loSql.Append(" SELECT A.*, a.INV_DOC_NUM as VM_REFERENCE, 'NA' as Vendedor_id ");
                loSql.Append(string.Format(" FROM {0}.dbo.t_payment_invoices A ", ConfigurationManager.AppSettings["eSFADB"]));
                loSql.Append(string.Format(" WHERE A.DOC_ENTRY = '{0}'", EscapeSqlValue(theDocEntry)));
                loSql.Append(string.Format(" AND A.SYSTEM_COMPANY_ID = '{0}' ", EscapeSqlValue(theCompany)));
                loSql.Append(" AND A.INV_SERIE = 'ENTREGA_ESFA' ");

                cls_helper.MyLog.Log("GetPaymentInvoicesInst|" + loSql.ToString());
                loDs.Tables.Add(DBManager.GetDatatable(loSql.ToString(), false, "t_payment_invoices", -1));
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "GetPaymentInvoicesInst");
                loDs = null;
            }
            return loDs;
        }

        internal DataSet GetPaymentChecksInst(string theDocEntry, string theCompany)
        {
            StringBuilder loSql = new StringBuilder();
            DataSet loDs = new DataSet();
            try
            {
                loSql.Append(" select A.*, B.VM_REFERENCE, C.vendedor_id as Vendedor_id ");
                loSql.Append(" from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment_checks A, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_invoice B,  ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_user C ");
                loSql.Append(" where A.DOC_ENTRY = '" + EscapeSqlValue(theDocEntry) + "'");
                loSql.Append(" AND A.SYSTEM_COMPANY_ID = '" + EscapeSqlValue(theCompany) + "' ");
                loSql.Append(" AND A.INV_DOC_NUM = B.DOC_NUM ");
                loSql.Append(" AND A.INV_SERIE = B.SERIES ");
                loSql.Append(" AND B.SLP_CODE = C.USER_ID ");
                loSql.Append(" AND A.INV_SERIE <> 'ENTREGA_ESFA' ");

                loSql.Append(" UNION ALL ");

                loSql.Append(" SELECT A.*, a.INV_DOC_NUM as VM_REFERENCE, 'NA' as Vendedor_id ");
                loSql.Append(string.Format(" FROM {0}.dbo.t_payment_checks A ", ConfigurationManager.AppSettings["eSFADB"]));
                loSql.Append(string.Format(" WHERE A.DOC_ENTRY = '{0}'", EscapeSqlValue(theDocEntry)));
                loSql.Append(string.Format(" AND A.SYSTEM_COMPANY_ID = '{0}' ", EscapeSqlValue(theCompany)));
                loSql.Append(" AND A.INV_SERIE = 'ENTREGA_ESFA' ");

                cls_helper.MyLog.Log("GetPaymentChecksInst|" + loSql.ToString());
                loDs.Tables.Add(DBManager.GetDatatable(loSql.ToString(), false, "t_payment_checks", -1));
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "GetPaymentChecksInst");
                loDs = null;
            }
            return loDs;
        }
        internal DataSet GetPaymentDepositsInst(string theDocEntry, string theCompany)
        {
            StringBuilder loSql = new StringBuilder();
            DataSet loDs = new DataSet();
            try
            {
                loSql.Append(" select A.*, B.VM_REFERENCE, C.vendedor_id as Vendedor_id  ");
                loSql.Append(" from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment_x_deposit A, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_invoice B, ");
                loSql.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_user C ");
                loSql.Append(" where A.DOC_ENTRY = '" + EscapeSqlValue(theDocEntry) + "'");
                loSql.Append(" AND A.SYSTEM_COMPANY_ID = '" + EscapeSqlValue(theCompany) + "' ");
                loSql.Append(" AND A.INV_DOC_NUM = B.DOC_NUM ");
                loSql.Append(" AND A.INV_SERIE = B.SERIES ");
                loSql.Append(" AND B.SLP_CODE = C.USER_ID ");
                loSql.Append(" AND A.INV_SERIE <> 'ENTREGA_ESFA' ");

                loSql.Append(" UNION ALL ");

                loSql.Append(" SELECT A.*, a.INV_DOC_NUM as VM_REFERENCE, 'NA' as Vendedor_id ");
                loSql.Append(string.Format(" FROM {0}.dbo.t_payment_x_deposit A ", ConfigurationManager.AppSettings["eSFADB"]));
                loSql.Append(string.Format(" WHERE A.DOC_ENTRY = '{0}'", EscapeSqlValue(theDocEntry)));
                loSql.Append(string.Format(" AND A.SYSTEM_COMPANY_ID = '{0}' ", EscapeSqlValue(theCompany)));
                loSql.Append(" AND A.INV_SERIE = 'ENTREGA_ESFA' ");

                cls_helper.MyLog.Log("GetPaymentDepositsInst1|" + loSql.ToString());
                loDs.Tables.Add(DBManager.GetDatatable(loSql.ToString(), false, "t_payment_deposits", -1));
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "GetPaymentDepositsInst");
                loDs = null;
            }
            return loDs;
        }
        //Funcion que envia el pago a SAPB1
        internal string SendPaymentDepositInst(DataRow thePayment, DataRow thePaymentDeposits, string depositBol)
        {
            string loRet = "";

            _startTime = DateAndTime.Now;

            int PymtPrecision = Convert.ToInt32(ConfigurationManager.AppSettings["PymtPrecision"]);

            //billpaydata
            Dictionary<int, DataTable> billInform = new Dictionary<int, DataTable>();

            try
            {
                if (_erpConn.Connected)
                {
                    //creacion del objeto de sap
                    Payments oIncomingPayment = (Payments)(_erpConn.GetBusinessObject(BoObjectTypes.oIncomingPayments));
                    oIncomingPayment.DocType = BoRcptTypes.rCustomer;

                    #region DATOS DEL PAGO

                    if (Convert.ToString(thePayment["p_hand_written"]) == "Y")
                        oIncomingPayment.HandWritten = BoYesNoEnum.tYES;
                    else
                        oIncomingPayment.HandWritten = BoYesNoEnum.tNO;

                    oIncomingPayment.DocDate = Convert.ToDateTime(thePayment["p_doc_date"]);
                    oIncomingPayment.DueDate = Convert.ToDateTime(thePayment["p_doc_date"]);
                    oIncomingPayment.CardCode = thePayment["p_card_code"].ToString().Trim();
                    oIncomingPayment.Series = Convert.ToInt32(ConfigurationManager.AppSettings["PymtInvSeries"]);

                    oIncomingPayment.Reference1 = Strings.Mid(depositBol, 1, 8);
                    oIncomingPayment.CounterReference = Strings.Mid(depositBol, 1, 8);

                    DataTable InvToPay = InvDt();

                    oIncomingPayment.CashSum = 0;

                    //En caso de que exista un monto en Deposito se debe ingresar en este campo
                    oIncomingPayment.TransferAccount = GetAccCode(ConfigurationManager.AppSettings["PymtInvDepAccount"]);
                    oIncomingPayment.TransferDate = Convert.ToDateTime(thePaymentDeposits["LINK_DATE"]);

                    if (billInform.ContainsKey(Convert.ToInt32(thePaymentDeposits["VM_REFERENCE"])))
                    {
                        DataRowCollection loTable = billInform[Convert.ToInt32(thePaymentDeposits["VM_REFERENCE"])].Rows;

                        loTable.Add(new object[]{
                            thePaymentDeposits["DEPOSIT_NUM"],
                            thePaymentDeposits["DEPOSIT_DATE"],
                            thePaymentDeposits["BANK_ID"],
                            Math.Round((Convert.ToDouble(thePaymentDeposits["sum_applied"])), PymtPrecision)
                        });
                    }
                    else
                    {
                        DataTable loTable = new DataTable("DepositosPago");

                        loTable.Columns.Add("DEPOSIT_NUM", thePaymentDeposits["DEPOSIT_NUM"].GetType());
                        loTable.Columns.Add("DEPOSIT_DATE", thePaymentDeposits["DEPOSIT_DATE"].GetType());
                        loTable.Columns.Add("BANK_ID", typeof(System.String));
                        loTable.Columns.Add("Monto", typeof(System.Double));

                        loTable.Rows.Add(new object[]{
                            thePaymentDeposits["DEPOSIT_NUM"],
                            thePaymentDeposits["DEPOSIT_DATE"],
                            thePaymentDeposits["BANK_ID"],
                            Math.Round((Convert.ToDouble(thePaymentDeposits["sum_applied"])), PymtPrecision)
                        });

                        billInform.Add(Convert.ToInt32(thePaymentDeposits["VM_REFERENCE"]), loTable);
                    }

                    oIncomingPayment.TransferSum = oIncomingPayment.TransferSum + Math.Round((Convert.ToDouble(thePaymentDeposits["sum_applied"])), PymtPrecision);

                    AddUpdDt(Convert.ToInt32(thePaymentDeposits["VM_REFERENCE"]), 0, Math.Round((Convert.ToDouble(thePaymentDeposits["sum_applied"])), PymtPrecision), InvToPay);
                    base.WriteToUi("Abonando Factura (DEPOSITO DIRECTO): " + thePaymentDeposits["VM_REFERENCE"] + " monto: " + Math.Round((Convert.ToDouble(thePaymentDeposits["sum_applied"])), PymtPrecision));

                    #endregion DATOS DEL PAGO

                    #region DATOS DE LAS FACTURAS

                    cls_helper.MyLog.Log("Agregando Lineas de pagos a facturas para este pago x deposito");

                    int c = 0;
                    cls_helper.MyLog.Log("InvToPay.RowsXDeposit: " + InvToPay.Rows.Count);
                    foreach (DataRow row in InvToPay.Rows)
                    {
                        if (c > 0)
                        {
                            oIncomingPayment.Invoices.Add();
                            oIncomingPayment.Invoices.SetCurrentLine(c);
                        }

                        oIncomingPayment.Invoices.DocEntry = Convert.ToInt32(row["DocEntry"]);
                        oIncomingPayment.Invoices.SumApplied = Convert.ToDouble(row["SumApplied"]);

                        c += 1;

                        cls_helper.MyLog.Log("DocEntry: " + row["DocEntry"].ToString() + " SumApplied: " + row["SumApplied"].ToString());
                    }

                    #endregion DATOS DE LAS FACTURAS

                    _lRetCode = oIncomingPayment.Add();

                    if (_lRetCode != 0)
                    {
                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                        loRet = "[1] Error |" + _sErrMsg;
                    }
                    else
                    {
                        string loNewKey = "";
                        _erpConn.GetNewObjectCode(out loNewKey);
                        loRet = "[0] Pago enviado |" + loNewKey;


                        #region Acatualizando Usuarios en Facturas
                        //Actualizamos los campos de Usuario en las facturas
                        this.WriteToUi("Pago Procesado actualizando campos de usuario para depositos en facturas.");

                        foreach (KeyValuePair<int, DataTable> bill in billInform)
                        {
                            Documents loInvoice = ((Documents)(this._erpConn.GetBusinessObject(BoObjectTypes.oInvoices)));
                            //invocacion del metodo de SAP para saber si un documento existe y sacar los datos
                            if (loInvoice.GetByKey(bill.Key))
                            {
                                int index = 1;
                                foreach (DataRow loData in bill.Value.Rows)
                                {
                                    object loMnt = loData["Monto"];

                                    if (index == 1)
                                    {
                                        loInvoice.UserFields.Fields.Item("U_ValTransf").Value = loMnt.ToString();
                                        loInvoice.UserFields.Fields.Item("U_Boleta1").Value = loData["DEPOSIT_NUM"];
                                        loInvoice.UserFields.Fields.Item("U_FecBoleta1").Value = loData["DEPOSIT_DATE"];
                                        loInvoice.UserFields.Fields.Item("U_BcoBoleta1").Value = loData["BANK_ID"].ToString();
                                    }
                                    else if (index == 2)
                                    {
                                        loInvoice.UserFields.Fields.Item("U_ValTransf2").Value = loMnt.ToString();
                                        loInvoice.UserFields.Fields.Item("U_Boleta2").Value = loData["DEPOSIT_NUM"];
                                        loInvoice.UserFields.Fields.Item("U_FecBoleta2").Value = loData["DEPOSIT_DATE"];
                                        loInvoice.UserFields.Fields.Item("U_BcoBoleta2").Value = loData["BANK_ID"].ToString();
                                    }
                                    else
                                    {
                                        loInvoice.UserFields.Fields.Item("U_ValTransf3").Value = loMnt.ToString();
                                        loInvoice.UserFields.Fields.Item("U_Boleta3").Value = loData["DEPOSIT_NUM"];
                                        loInvoice.UserFields.Fields.Item("U_FecBoleta3").Value = loData["DEPOSIT_DATE"];
                                        loInvoice.UserFields.Fields.Item("U_BcoBoleta3").Value = loData["BANK_ID"].ToString();
                                    }

                                    index += 1;
                                }

                                //actualizamos la factura
                                if (loInvoice.Update() != 0)
                                {
                                    _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                                    cls_helper.MyLog.Log("[1] Error al actualizar los campos de usuario para depositos en la factura " + bill.Key + "|" + _sErrMsg);
                                    this.WriteToUi("[1] Error al actualizar los campos de usuario para depositos en la factura " + bill.Key + "|" + _sErrMsg);
                                }
                            }
                        }
                        #endregion Actualizando Usuarios en Facturas
                    }

                    this.WriteToUi(string.Format("Detalles en despositos procesados. {0}", billInform.Count));

                    cls_helper.MyLog.Log(loRet);

                }
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "SendPaymentDepositInst");
                loRet = "[1] " + ex.Message;
            }

            _elapsedTime = DateAndTime.Now.Subtract(_startTime);

            this.WriteToUi(loRet + " | Tiempo Transcurrido (segundos) " + _elapsedTime.TotalSeconds);

            cls_helper.MyLog.Log(" elapsed time: " + _elapsedTime.TotalSeconds);

            return (loRet);
        }

        #endregion Area de metodos requiridos en Jaltatia
    }

}
