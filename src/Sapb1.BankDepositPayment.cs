#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Microsoft.VisualBasic;

using cBase;

// ReSharper disable ConvertPropertyToExpressionBody
#endregion

namespace SAPB1Jaltatia
{
    public partial class Sapb1 : BaseImplementation
    {
        internal string SendPaymentInst(DataRow thePayment, DataTable thePaymentCash, DataTable thePaymentChecks, DataTable thePaymentDeposits, string glAccount, string comments, string depositBol)
        {
            string retorno = "";

            _startTime = DateTime.Now;

            int decimalPrec = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["PymtPrecision"]);

            Dictionary<int, decimal> cashPayed = new Dictionary<int, decimal>();
            Dictionary<int, DataTable> chequesPayed = new System.Collections.Generic.Dictionary<int, DataTable>();
            Dictionary<int, DataTable> depositosPayed = new System.Collections.Generic.Dictionary<int, DataTable>();

            try
            {
                if (_erpConn.Connected)
                {
                    SAPbobsCOM.Payments rec;

                    rec = ((SAPbobsCOM.Payments)(_erpConn.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oIncomingPayments)));
                    rec.DocType = SAPbobsCOM.BoRcptTypes.rCustomer;
                    if (Convert.ToString(thePayment["hand_written"]) == "Y") rec.HandWritten = SAPbobsCOM.BoYesNoEnum.tYES; else rec.HandWritten = SAPbobsCOM.BoYesNoEnum.tNO;

                    rec.DocDate = Convert.ToDateTime(thePayment["doc_date"]);
                    rec.DueDate = Convert.ToDateTime(thePayment["doc_date"]);

                    rec.CardCode = thePayment["card_code"].ToString().Trim();
                    rec.Series = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["PymtInvSeries"]);
                    rec.JournalRemarks = comments;
                    rec.Reference1 = Strings.Mid(depositBol, 1, 8);
                    rec.CounterReference = Strings.Mid(depositBol, 1, 8);

                    //Facturas a marcar como pagadas
                    DataTable InvToPay = InvDt();

                    //  INICIALIZACION EN CERO
                    rec.CashSum = 0;
                    rec.CashAccount = glAccount; //CashAccount necesita un valor correcto siempre

                    #region // PAGOS EN EFECTIVO

                    if (thePaymentCash != null)
                        if (thePaymentCash.Rows.Count > 0)
                        {
                            rec.Remarks = thePaymentCash.Rows[0]["DEP_SERIE"] + "|" + thePaymentCash.Rows[0]["DEP_DOC_NUM"];
                            cls_helper.MyLog.Log("CashPayments " + thePaymentCash.Rows.Count);
                            rec.CashAccount = GetAccCode(System.Configuration.ConfigurationManager.AppSettings["PymtInvCashAccount"]);
                            for (int paymnt = 0; paymnt <= thePaymentCash.Rows.Count - 1; paymnt++)
                            {

                                rec.CashSum = rec.CashSum + Math.Round(Convert.ToDouble(thePaymentCash.Rows[paymnt]["sum_applied"]), decimalPrec);
                                if (cashPayed.ContainsKey(Convert.ToInt32(thePaymentCash.Rows[paymnt]["VM_REFERENCE"])))
                                {
                                    cashPayed[Convert.ToInt32(thePaymentCash.Rows[paymnt]["VM_REFERENCE"])] = cashPayed[Convert.ToInt32(thePaymentCash.Rows[paymnt]["VM_REFERENCE"])] + Math.Round(Convert.ToDecimal(thePaymentCash.Rows[paymnt]["sum_applied"]), decimalPrec);
                                }
                                else
                                {
                                    cashPayed.Add(Convert.ToInt32(thePaymentCash.Rows[paymnt]["VM_REFERENCE"]), Math.Round(Convert.ToDecimal(thePaymentCash.Rows[paymnt]["sum_applied"]), decimalPrec));
                                }
                                AddUpdDt(Convert.ToInt32(thePaymentCash.Rows[paymnt]["VM_REFERENCE"]), 0, Math.Round(Convert.ToDouble(thePaymentCash.Rows[paymnt]["sum_applied"]), decimalPrec), InvToPay);
                                base.WriteToUi("Abonando Factura (EFECTIVO): " + thePaymentCash.Rows[paymnt]["VM_REFERENCE"] + " monto: " + Math.Round(Convert.ToDouble(thePaymentCash.Rows[paymnt]["sum_applied"]), decimalPrec));
                            }
                        }

                    #endregion

                    #region // PAGOS CON CHEQUE

                    if (thePaymentChecks != null)
                        if (thePaymentChecks.Rows.Count > 0)
                        {
                            cls_helper.MyLog.Log("CheckPayments " + thePaymentChecks.Rows.Count);
                            rec.CheckAccount = GetAccCode(System.Configuration.ConfigurationManager.AppSettings["PymtInvCheckAccount"]);
                            double cSumChecks = 0;
                            //the group of check is the same for every row
                            for (int paymnt = 0; paymnt <= thePaymentChecks.Rows.Count - 1; paymnt++)
                            {
                                if (chequesPayed.ContainsKey(Convert.ToInt32(thePaymentChecks.Rows[paymnt]["VM_REFERENCE"])))
                                {

                                    chequesPayed[Convert.ToInt32(thePaymentChecks.Rows[paymnt]["VM_REFERENCE"])].Rows.Add(
                                        new object[]{
                                            chequesPayed[Convert.ToInt32(thePaymentChecks.Rows[paymnt]["VM_REFERENCE"])].Rows.Count+1,
                                            thePaymentChecks.Rows[paymnt]["BANCK_CODE"],
                                            thePaymentChecks.Rows[paymnt]["DOC_NUM"],
                                            thePaymentChecks.Rows[paymnt]["doc_entry"],
                                            thePaymentChecks.Rows[paymnt]["receipt_num"],
                                            Math.Round(Convert.ToDouble(thePaymentChecks.Rows[paymnt]["check_sum"]), decimalPrec)} );
                                }
                                else
                                {
                                    DataTable dtChequesPayedSTG = new DataTable("ChequesPago");
                                    
                                    dtChequesPayedSTG.Columns.Add("NumeroCheque", typeof(Int32));
                                    dtChequesPayedSTG.Columns.Add("BANCK_CODE", typeof(String));
                                    dtChequesPayedSTG.Columns.Add("DOC_NUM", typeof(String));
                                    dtChequesPayedSTG.Columns.Add("doc_entry", typeof(String));
                                    dtChequesPayedSTG.Columns.Add("receipt_num", typeof(String));
                                    dtChequesPayedSTG.Columns.Add("Monto", typeof(double));

                                    dtChequesPayedSTG.Rows.Add(new object[]{
                                            1,
                                            thePaymentChecks.Rows[paymnt]["BANCK_CODE"],
                                            thePaymentChecks.Rows[paymnt]["DOC_NUM"],
                                            thePaymentChecks.Rows[paymnt]["doc_entry"],
                                            thePaymentChecks.Rows[paymnt]["receipt_num"],
                                            Math.Round(Convert.ToDouble(thePaymentChecks.Rows[paymnt]["check_sum"]), decimalPrec)} );

                                    chequesPayed.Add(Convert.ToInt32(thePaymentChecks.Rows[paymnt]["VM_REFERENCE"]), dtChequesPayedSTG);
                                }

                                if (paymnt > 0) rec.Checks.Add();

                                rec.Checks.DueDate = Convert.ToDateTime(thePaymentChecks.Rows[paymnt]["CHECK_DATE"]);
                                rec.Checks.CheckNumber = (int)Math.Round(System.Double.Parse(Convert.ToString(thePaymentChecks.Rows[paymnt]["CHECK_NUM"])));
                                rec.Checks.CountryCode = "GT";
                                rec.Checks.BankCode = Convert.ToString(thePaymentChecks.Rows[paymnt]["BANCK_CODE"]);
                                if (!Information.IsDBNull(thePaymentChecks.Rows[paymnt]["TRNSFRABLE"]))
                                    rec.Checks.Trnsfrable = thePaymentChecks.Rows[paymnt]["TRNSFRABLE"].ToString().ToLower() == "s" ? SAPbobsCOM.BoYesNoEnum.tYES : SAPbobsCOM.BoYesNoEnum.tNO;
                                else
                                {
                                    rec.Checks.Trnsfrable = SAPbobsCOM.BoYesNoEnum.tNO;
                                }
                                rec.Checks.CheckSum = System.Convert.ToDouble(thePaymentChecks.Rows[paymnt]["CHECK_SUM"]);
                                rec.Checks.UserFields.Fields.Item("U_TipoCK").Value = System.Configuration.ConfigurationManager.AppSettings["TipoChequePagoFactura"];
                                cSumChecks = cSumChecks + Math.Round(Convert.ToDouble(thePaymentChecks.Rows[paymnt]["check_sum"]), decimalPrec);

                                AddUpdDt(Convert.ToInt32(thePaymentChecks.Rows[paymnt]["VM_REFERENCE"]), 0, Math.Round(Convert.ToDouble(thePaymentChecks.Rows[paymnt]["check_sum"]), decimalPrec), InvToPay);

                                base.WriteToUi("Abonando Factura (CHEQUE): " + thePaymentChecks.Rows[paymnt]["VM_REFERENCE"] + " monto: " + Math.Round(Convert.ToDouble(thePaymentChecks.Rows[paymnt]["check_sum"]), decimalPrec));

                            }

                            cls_helper.MyLog.Log("Información cheque, BANCO:" + thePaymentChecks.Rows[0]["BANCK_CODE"] + "| Numero cheque:" + thePaymentChecks.Rows[0]["CHECK_NUM"] + "| Monto:" + cSumChecks.ToString("0.##"));

                        }

                    #endregion

                    #region // PAGOS CON DEPOSITOS Y TRANFERENCIAS

                    if (thePaymentDeposits != null)
                        if (thePaymentDeposits.Rows.Count > 0)
                        {
                            cls_helper.MyLog.Log("DepositPayments " + thePaymentDeposits.Rows.Count);
                            rec.TransferAccount = GetAccCode(System.Configuration.ConfigurationManager.AppSettings["PymtInvDepAccount"]);
                            rec.TransferDate = Convert.ToDateTime(thePaymentDeposits.Rows[0]["LINK_DATE"]);
                            //the group of deposit is the same for every row
                            for (int paymnt = 0; paymnt <= thePaymentDeposits.Rows.Count - 1; paymnt++)
                            {

                                if (depositosPayed.ContainsKey(Convert.ToInt32(thePaymentDeposits.Rows[paymnt]["VM_REFERENCE"])))
                                {
                                    depositosPayed[Convert.ToInt32(thePaymentDeposits.Rows[paymnt]["VM_REFERENCE"])].Rows.Add(
                                        new object[]{
                                            thePaymentDeposits.Rows[paymnt]["DEPOSIT_NUM"],
                                            thePaymentDeposits.Rows[paymnt]["DEPOSIT_DATE"],
                                            thePaymentDeposits.Rows[paymnt]["BANK_ID"],
                                            Math.Round(Convert.ToDouble(thePaymentDeposits.Rows[paymnt]["sum_applied"]), decimalPrec)} );
                                }
                                else
                                {
                                    DataTable dtDepositosPayedSTG = new DataTable("DepositosPago");
                                    dtDepositosPayedSTG.Columns.Add("DEPOSIT_NUM", thePaymentDeposits.Rows[paymnt]["DEPOSIT_NUM"].GetType());
                                    dtDepositosPayedSTG.Columns.Add("DEPOSIT_DATE", thePaymentDeposits.Rows[paymnt]["DEPOSIT_DATE"].GetType());
                                    dtDepositosPayedSTG.Columns.Add("BANK_ID", typeof(String));
                                    dtDepositosPayedSTG.Columns.Add("Monto", typeof(double));

                                    dtDepositosPayedSTG.Rows.Add(new object[]{
                                            thePaymentDeposits.Rows[paymnt]["DEPOSIT_NUM"],
                                            thePaymentDeposits.Rows[paymnt]["DEPOSIT_DATE"],
                                            thePaymentDeposits.Rows[paymnt]["BANK_ID"],
                                            Math.Round(Convert.ToDouble(thePaymentDeposits.Rows[paymnt]["sum_applied"]), decimalPrec)} );
                                    depositosPayed.Add(Convert.ToInt32(thePaymentDeposits.Rows[paymnt]["VM_REFERENCE"]), dtDepositosPayedSTG);
                                }



                                rec.TransferSum = rec.TransferSum + Math.Round(Convert.ToDouble(thePaymentDeposits.Rows[paymnt]["sum_applied"]), decimalPrec);

                                AddUpdDt(Convert.ToInt32(thePaymentDeposits.Rows[paymnt]["VM_REFERENCE"]), 0, Math.Round(Convert.ToDouble(thePaymentDeposits.Rows[paymnt]["sum_applied"]), decimalPrec), InvToPay);
                                base.WriteToUi("Abonando Factura (DEPOSITO): " + thePaymentDeposits.Rows[paymnt]["VM_REFERENCE"] + " monto: " + Math.Round(Convert.ToDouble(thePaymentDeposits.Rows[paymnt]["sum_applied"]), decimalPrec));
                            }
                        }

                    #endregion

                    #region // PAGOS A CUENTA PARA EL IMPORTE DE PAGOS EN EFECTIVO Y RETENCIONES SELECCIONADAS
                    //aqupi se abonan los documentos listados en el datatable
                    cls_helper.MyLog.Log("Agregando Lineas de pagos a facturas para este pago");
                    int i = 0;
                    cls_helper.MyLog.Log("InvToPay.Rows: " + Convert.ToString(InvToPay.Rows.Count));
                    foreach (DataRow dr in InvToPay.Rows)
                    {
                        if (i > 0)
                        {
                            rec.Invoices.Add();
                            rec.Invoices.SetCurrentLine(i);
                        }
                        rec.Invoices.DocEntry = Convert.ToInt32(dr["DocEntry"]);
                        rec.Invoices.SumApplied = Convert.ToDouble(dr["SumApplied"]);
                        i = i + 1;
                        cls_helper.MyLog.Log("DocEntry: " + dr["DocEntry"].ToString() + " SumApplied: " + dr["SumApplied"].ToString());
                    }
                    #endregion

                    _lRetCode = rec.Add();
                    if (_lRetCode != 0)
                    {
                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                        retorno = "[1] Error |" + _sErrMsg;
                    }
                    else
                    {
                        string newKey = "";
                        _erpConn.GetNewObjectCode(out newKey);
                        retorno = "[0] Pago enviado |" + newKey;


                        base.WriteToUi("Pago Procesado actualizando campos de usuario en facturas.");

                        foreach (var invEfe in cashPayed)
                        {
                            SAPbobsCOM.Documents theInv = ((SAPbobsCOM.Documents)(_erpConn.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oInvoices)));
                            if (theInv.GetByKey(invEfe.Key))
                            {

                                theInv.UserFields.Fields.Item("U_Efectivo").Value = invEfe.Value.ToString();
                                if (theInv.Update() != 0)
                                {
                                    _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                                    cls_helper.MyLog.Log("[1] Error al actualizar el campo U_Efectivo en la factura " + Convert.ToString(invEfe.Key) + "|valor:" + Convert.ToString(invEfe.Value) + "|" + _sErrMsg);
                                    base.WriteToUi("[1] Error al actualizar el campo U_Efectivo en la factura " + Convert.ToString(invEfe.Key) + "|valor:" + Convert.ToString(invEfe.Value) + "|" + _sErrMsg);
                                }
                            }
                        }
                        base.WriteToUi("Detalles en efectivo procesados. " + Convert.ToString(cashPayed.Count));
                      
                        foreach (var invCheq in chequesPayed)
                        {
                            SAPbobsCOM.Documents theInv = ((SAPbobsCOM.Documents)(_erpConn.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oInvoices)));
                            if (theInv.GetByKey(invCheq.Key))
                            {
                                foreach (System.Data.DataRow dr in invCheq.Value.Rows)
                                {
                                    string depositBank = GetIdBankDeposit(Convert.ToString(dr["DOC_NUM"]), Convert.ToString(dr["doc_entry"]), Convert.ToString(dr["receipt_num"]));
                                    string sapBank = GetBank(depositBank);

                                    object monto = dr["Monto"];

                                    string tipoDocBCO = Convert.ToString(dr["BANCK_CODE"]);
                                    if (Convert.ToInt32(dr["NumeroCheque"]) == 1)
                                    {
                                        if (sapBank == depositBank & tipoDocBCO == sapBank)
                                        {
                                            theInv.UserFields.Fields.Item("U_Cheque").Value = monto.ToString();
                                        }
                                        else
                                        {
                                            theInv.UserFields.Fields.Item("U_ChequeOB").Value = monto.ToString();
                                        }
                                    }
                                    else if (Convert.ToInt32(dr["NumeroCheque"]) == 2)
                                    {
                                        if (sapBank == depositBank & tipoDocBCO == sapBank)
                                        {
                                            theInv.UserFields.Fields.Item("U_Cheque2").Value = monto.ToString();
                                        }
                                        else
                                        {
                                            theInv.UserFields.Fields.Item("U_ChequeOB2").Value = monto.ToString();
                                        }
                                    }
                                    else
                                    {
                                        if (sapBank == depositBank & tipoDocBCO == sapBank)
                                        {
                                            decimal acumulado2 = Convert.ToDecimal(theInv.UserFields.Fields.Item("U_Cheque3").Value) + Convert.ToDecimal(monto);
                                            theInv.UserFields.Fields.Item("U_Cheque3").Value = acumulado2.ToString();
                                        }
                                        else
                                        {
                                            decimal acumulado2 = Convert.ToDecimal(theInv.UserFields.Fields.Item("U_ChequeOB3").Value) + Convert.ToDecimal(monto);
                                            theInv.UserFields.Fields.Item("U_ChequeOB3").Value = acumulado2.ToString();
                                        }
                                    }
                                }

                                if (theInv.Update() != 0)
                                {
                                    _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                                    cls_helper.MyLog.Log("[1] Error al actualizar el campo U_Cheque y U_ChequeOB en la factura " + Convert.ToString(invCheq.Key) + "|" + _sErrMsg);
                                    base.WriteToUi("[1] Error al actualizar el campo U_Cheque y U_ChequeOB en la factura " + Convert.ToString(invCheq.Key) + "|" + _sErrMsg);
                                }
                            }
                        }
                        base.WriteToUi("Detalles en cheques procesados. " + Convert.ToString(chequesPayed.Count));

                        foreach (var invDep in depositosPayed)
                        {
                            SAPbobsCOM.Documents theInv = ((SAPbobsCOM.Documents)(_erpConn.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oInvoices)));
                            {
                                if (theInv.GetByKey(invDep.Key))
                                {
                                    int index = 1;
                                    foreach (System.Data.DataRow dr in invDep.Value.Rows)
                                    {
                                        object monto = dr["Monto"];
                                        if (index == 1)
                                        {
                                            theInv.UserFields.Fields.Item("U_ValTransf").Value = monto.ToString();
                                            theInv.UserFields.Fields.Item("U_Boleta1").Value = dr["DEPOSIT_NUM"];
                                            theInv.UserFields.Fields.Item("U_FecBoleta1").Value = dr["DEPOSIT_DATE"];
                                            theInv.UserFields.Fields.Item("U_BcoBoleta1").Value = dr["BANK_ID"].ToString();
                                        }
                                        else if (index == 2)
                                        {
                                            theInv.UserFields.Fields.Item("U_ValTransf2").Value = monto.ToString();
                                            theInv.UserFields.Fields.Item("U_Boleta2").Value = dr["DEPOSIT_NUM"];
                                            theInv.UserFields.Fields.Item("U_FecBoleta2").Value = dr["DEPOSIT_DATE"];
                                            theInv.UserFields.Fields.Item("U_BcoBoleta2").Value = dr["BANK_ID"].ToString();
                                        }
                                        else
                                        {
                                            theInv.UserFields.Fields.Item("U_ValTransf3").Value = monto.ToString();
                                            theInv.UserFields.Fields.Item("U_Boleta3").Value = dr["DEPOSIT_NUM"];
                                            theInv.UserFields.Fields.Item("U_FecBoleta3").Value = dr["DEPOSIT_DATE"];
                                            theInv.UserFields.Fields.Item("U_BcoBoleta3").Value = dr["BANK_ID"].ToString();
                                        }
                                        index = index + 1;
                                    }

                                    if (theInv.Update() != 0)
                                    {
                                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                                        cls_helper.MyLog.Log("[1] Error al actualizar los campos de usuario para depositos en la factura " + Convert.ToString(invDep.Key) + "|" + _sErrMsg);
                                        base.WriteToUi("[1] Error al actualizar los campos de usuario para depositos en la factura " + Convert.ToString(invDep.Key) + "|" + _sErrMsg);
                                    }
                                }
                            }
                        }
                    }
                    base.WriteToUi("Detalles en despositos procesados. " + Convert.ToString(depositosPayed.Count));
                    cls_helper.MyLog.Log(retorno);
                }
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "sendPaymentInst");
                retorno = "[1] " + ex.Message;
            }

            _elapsedTime = DateTime.Now.Subtract(_startTime);


            base.WriteToUi(retorno + " | Tiempo Transcurrido (segundos) " + _elapsedTime.TotalSeconds.ToString());
            cls_helper.MyLog.Log(" elapsed time: " + _elapsedTime.TotalSeconds.ToString());

            return retorno;

        }

    }
}
