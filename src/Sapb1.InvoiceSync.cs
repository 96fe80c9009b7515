using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Data;
using Microsoft.VisualBasic;

namespace SAPB1Jaltatia
{
    public partial class Sapb1 : cBase.BaseImplementation
    {
        public override string SyncInvoices()
        {
            string iResult = "";

            //Sincronizando Facturas Canceladas
            SyncInvoicesCanceled();

            //Obtengo las facturas pendientes
            DataSet Ds = GetPendingInvoices();

            System.Text.StringBuilder SB = new System.Text.StringBuilder();

            try
            {
                if (Ds.Tables["t_invoice"].Rows.Count > 0)
                {
                    cls_helper.MyLog.Log("Total Invoices " + Ds.Tables[0].Rows.Count.ToString());

                    Boolean facturaAnulada = false;
                    Boolean markAsError = false;

                    foreach (DataRow R in Ds.Tables["t_invoice"].Rows)
                    {
                        iResult = "";
                        facturaAnulada = false;
                        markAsError = true;

                        cls_helper.MyLog.Log("Procesando Factura " + R["DOC_ENTRY"]);

                        //FACTURAS ANULADAS
                        if (R["CANCELED"].ToString() == "Y")
                        {
                            cls_helper.MyLog.Log("Buscando nota de credito para la Factura " + R["DOC_ENTRY"]);

                            try
                            {
                                if (Information.IsDBNull(R["target_doc_num"]))
                                {
                                    WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. Campo target_doc_num esta null|" + R["DOC_NUM"]);
                                    iResult = "[1] No se encontro la nota de credito asociada a esta factura anulada. |" + R["DOC_NUM"];
                                    SB.Length = 0;
                                    SB.Append(" UPDATE t_invoice ");
                                    SB.Append(" SET esfa_status = '-', ");
                                    SB.Append(" error_description = 'No hay nota de credito asociada a esta factura anulada. Campo target_doc_num esta null' ");
                                    SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                    SB.Append(" AND system_company_id = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                    cls_helper.MyLog.Log(SB.ToString());
                                    base.DBManager.ExecuteNonQuery(SB.ToString(), -1);

                                    WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. |" + R["DOC_NUM"]);
                                    continue;
                                }
                                else if (Information.IsDBNull(R["target_series"]))
                                {
                                    WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. Campo target_series esta null |" + R["DOC_NUM"]);
                                    iResult = "[1] No se encontro la nota de credito asociada a esta factura anulada. |" + R["DOC_NUM"];
                                    SB.Length = 0;
                                    SB.Append(" UPDATE t_invoice ");
                                    SB.Append(" SET esfa_status = '-', ");
                                    SB.Append(" error_description = 'No hay nota de credito asociada a esta factura anulada. Campo target_series esta null' ");
                                    SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                    SB.Append(" AND system_company_id = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                    cls_helper.MyLog.Log(SB.ToString());
                                    base.DBManager.ExecuteNonQuery(SB.ToString(), -1);

                                    WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. |" + R["DOC_NUM"]);
                                    continue;
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. Campo target_series esta null |" + R["DOC_NUM"]);
                                iResult = "[1] No se encontro la nota de credito asociada a esta factura anulada. |" + R["DOC_NUM"];
                                SB.Length = 0;
                                SB.Append(" UPDATE t_invoice ");
                                SB.Append(" SET esfa_status = '-', ");
                                SB.Append(" error_description = 'No hay nota de credito asociada a esta factura anulada. Campo target_series/target_doc_num esta null' ");
                                SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                SB.Append(" AND system_company_id = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                cls_helper.MyLog.Log(SB.ToString());
                                base.DBManager.ExecuteNonQuery(SB.ToString(), -1);

                                WriteToUi("[1] No se encontro la nota de credito asociada a esta factura anulada. |" + R["DOC_NUM"]);
                                continue;
                            }

                            System.Data.DataRow creditNote=GetCreditNote(R["target_doc_num"].ToString(), R["target_series"].ToString());

                            if (Information.IsNothing(creditNote))
                            {
                                iResult = "[1] No se encontro la nota de credito asociada a esta factura anulada. |" + R["DOC_NUM"];
                                SB.Length = 0;
                                SB.Append(" UPDATE t_invoice ");
                                SB.Append(" SET esfa_status = '-', ");
                                SB.Append(" error_description = 'No se encontro la nota de credito asociada a esta factura anulada.' ");
                                SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                SB.Append(" AND system_company_id = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                cls_helper.MyLog.Log(SB.ToString());
                                base.DBManager.ExecuteNonQuery(SB.ToString(), -1);

                                WriteToUi("[1] No se encontro la nota de credito asociada a esta factura anulada. |" + R["DOC_NUM"]);
                                continue;
                            }
                            else
                            {
                                facturaAnulada = true;
                            }
                        }

                        Boolean pagoConCredito = true;
                        //OBTENIENDO LOS PAGOS DE LA FACTURA
                        cls_helper.MyLog.Log("Buscando pagos para la Factura " + R["DOC_ENTRY"]);
                        DataSet dsPago = GetInvPagos(R["DOC_NUM"].ToString(), R["SERIES"].ToString());

                        if (R["OBJECT_TYPE"].ToString() == "2")
                        {
                            cls_helper.MyLog.Log("Factura credito encontrada DocEntry: " + R["DOC_ENTRY"]);
                        }
                        else if (!facturaAnulada & (dsPago.Tables["T_PAYMENT_INVOICES"].Rows.Count == 0 & dsPago.Tables["T_PAYMENT_X_DEPOSIT"].Rows.Count == 0 & dsPago.Tables["T_PAYMENT_CHECKS"].Rows.Count == 0))
                        {
                            iResult = "[9] Factura no tiene pagos asociados |" + R["DOC_NUM"];

                            cls_helper.MyLog.Log("No hay pagos asociados para la Factura " + R["DOC_ENTRY"]);
                            pagoConCredito = false;
                        }

                        //--ENVIANDO FACTURA

                        //OBTENIENDO EL DETALLE DE LA FACTURA
                        cls_helper.MyLog.Log("Buscando detalle de la Factura " + R["DOC_ENTRY"]);
                        DataSet DsRows = GetInvoiceDetail(R["DOC_ENTRY"].ToString(), R["SYSTEM_COMPANY_ID"].ToString());
                        if (DsRows.Tables[0].Rows.Count == 0)
                        {
                            cls_helper.MyLog.Log("No se encontro detalle para la Factura " + R["DOC_ENTRY"]);
                            iResult = "[1] No se encontro detalle para esta factura (" + R["DOC_ENTRY"]  + ","+ R["SYSTEM_COMPANY_ID"] + ")";
                        }
                        else
                        {
                            if (R["esfa_status"].ToString() == "7")
                            {
                                // Si es status = 7 se verifica que no se ya existe la factura en SAP, no se envia un documento repetido
                                WriteToUi("Intentando Reenvío de Factura " + R["series"]+"-"+R["doc_num"] + "....");
                                string sapDocEntry = GetSapDocEntry(R["series"].ToString(), R["doc_num"].ToString());
                                if (sapDocEntry != "")
                                {
                                    cls_helper.MyLog.Log("factura ya existente " + R["series"] + "-" + R["doc_num"]);
                                    WriteToUi("factura ya existente " + R["series"] + "-" + R["doc_num"]);
                                    iResult = "[0] Factura enviada |"+sapDocEntry;
                                    pagoConCredito = false;
                                }
                                else
                                {
                                    cls_helper.MyLog.Log("sapDocEntry is null or empty");
                                }
                            }
                            if (pagoConCredito)
                            {
                                //ENVIO ANULACION
                                if (facturaAnulada)
                                {
                                    cls_helper.MyLog.Log("Enviando a Sap la Factura cancelada" + R["DOC_ENTRY"]);
                                    iResult = SendInvoiceCanceled(R, DsRows.Tables["t_invoice_row"]);
                                }
                                else //ENVIO FACTURA NORMAL
                                {
                                    cls_helper.MyLog.Log("facturas con credito, facturaANulada = false");
                                    if (R["OBJECT_TYPE"].ToString() == "2")
                                    {
                                        cls_helper.MyLog.Log("Enviando a Sap la Factura Credito" + R["DOC_ENTRY"]);
                                        WriteToUi("Enviando a Sap la Factura Credito" + R["DOC_ENTRY"]);
                                        iResult = SendInvoiceCredit(R, DsRows.Tables["t_invoice_row"]);
                                    }
                                    else if (Information.IsDBNull(R["error_code"]))
                                    {
                                        cls_helper.MyLog.Log("Enviando a Sap la Factura " + R["DOC_ENTRY"]);
                                        //Envio la factura completa
                                        iResult = SendInvoice(R, DsRows.Tables["t_invoice_row"]);
                                    }
                                    else if (R["error_code"].ToString() == "9")
                                    {
                                        if (Information.IsDBNull(R["vm_reference"]))
                                        {
                                            cls_helper.MyLog.Log("Enviando a Sap la Factura, para luego procesar el pago" + R["DOC_ENTRY"]);
                                            iResult = SendInvoice(R, DsRows.Tables["t_invoice_row"]);
                                            if (iResult.Substring(0, 3) == "[0]")
                                            {
                                                markAsError = false;

                                                //Actualizo eSFA -t_invoice con vm-reference y status=1
                                                SB.Length = 0;
                                                SB.Append(" UPDATE t_invoice ");
                                                SB.Append(" SET esfa_status = '1', ");
                                                SB.Append(" vm_reference = '" + iResult.Split('|')[1].Trim().Replace("'", "''") + "' ");
                                                SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                                SB.Append(" AND SYSTEM_COMPANY_ID = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                                cls_helper.MyLog.Log(SB.ToString());
                                                base.DBManager.ExecuteNonQuery(SB.ToString(), -1);

                                                cls_helper.MyLog.Log("Enviando a Sap el pago de la Factura " + R["DOC_ENTRY"]);
                                                cls_helper.MyLog.Log("vm_reference creado  " + iResult.Split('|')[1].Trim());
                                                //Envio el pago
                                                iResult = CrearPagoFactura(R, Int32.Parse(iResult.Split('|')[1].Trim()));
                                                cls_helper.MyLog.Log("iResult del pago " + iResult);
                                                if (iResult.Substring(0, 3) == "[0]")
                                                {
                                                    //Actualizo eSFA- t_payment con vmreference y status 1
                                                    try
                                                    {
                                                        DataSet DsPayment = new DataSet();
                                                        if (dsPago.Tables["T_PAYMENT_INVOICES"] != null && dsPago.Tables["T_PAYMENT_INVOICES"].Rows.Count > 0)
                                                            DsPayment = GetPendingPaymentsInst(dsPago.Tables["T_PAYMENT_INVOICES"].Rows[0]["DEP_SERIE"].ToString(),
                                                                dsPago.Tables["T_PAYMENT_INVOICES"].Rows[0]["DEP_DOC_NUM"].ToString(),
                                                                R["SYSTEM_COMPANY_ID"].ToString());
                                                        else if (dsPago.Tables["T_PAYMENT_X_DEPOSIT"] != null && dsPago.Tables["T_PAYMENT_X_DEPOSIT"].Rows.Count > 0)
                                                            DsPayment = GetPendingPaymentsInst(dsPago.Tables["T_PAYMENT_X_DEPOSIT"].Rows[0]["DEP_SERIE"].ToString(),
                                                                dsPago.Tables["T_PAYMENT_X_DEPOSIT"].Rows[0]["DEP_DOC_NUM"].ToString(),
                                                                R["SYSTEM_COMPANY_ID"].ToString());
                                                        else if (dsPago.Tables["T_PAYMENT_CHECKS"] != null && dsPago.Tables["T_PAYMENT_CHECKS"].Rows.Count > 0)
                                                            DsPayment = GetPendingPaymentsInst(dsPago.Tables["T_PAYMENT_CHECKS"].Rows[0]["DEP_SERIE"].ToString(),
                                                                dsPago.Tables["T_PAYMENT_CHECKS"].Rows[0]["DEP_DOC_NUM"].ToString(),
                                                                R["SYSTEM_COMPANY_ID"].ToString());

                                                        if (DsPayment.Tables["t_payment"] != null && DsPayment.Tables["t_payment"].Rows.Count > 0)
                                                        {
                                                            SB.Length = 0;
                                                            SB.Append(" UPDATE " + System.Configuration.ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                                            SB.Append(" SET esfa_status = '1', ");
                                                            SB.Append(" vm_reference = '" + iResult.Split('|')[1].Trim().Replace("'", "''") + "' ");
                                                            SB.Append(" WHERE DOC_ENTRY = '" + DsPayment.Tables["t_payment"].Rows[0]["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                                            SB.Append(" AND SYSTEM_COMPANY_ID = '" + DsPayment.Tables["t_payment"].Rows[0]["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                                            cls_helper.MyLog.Log(SB.ToString());
                                                            base.DBManager.ExecuteNonQuery(SB.ToString(), -1);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        cls_helper.MyLog.Log("Error al actualizar el pago de la factura " + R["vm_reference"] + ", Error:" + ex.Message);
                                                    }
                                                }
                                                else
                                                    markAsError = true;
                                            }
                                            else
                                            {
                                                cls_helper.MyLog.Log("Else SendInvoices no retorno iResult");
                                                iResult = "[1] Error al enviar factura";
                                            }
                                        }
                                        else
                                        {
                                            cls_helper.MyLog.Log("Enviando a Sap el pago de la Factura " + R["DOC_ENTRY"]);

                                            iResult = CrearPagoFactura(R, Convert.ToInt32(R["vm_reference"]));
                                            try
                                            {
                                                DataSet DsPayment = new DataSet();
                                                if (dsPago.Tables["T_PAYMENT_INVOICES"] != null && dsPago.Tables["T_PAYMENT_INVOICES"].Rows.Count > 0)
                                                    DsPayment = GetPendingPaymentsInst(dsPago.Tables["T_PAYMENT_INVOICES"].Rows[0]["DEP_SERIE"].ToString(),
                                                        dsPago.Tables["T_PAYMENT_INVOICES"].Rows[0]["DEP_DOC_NUM"].ToString(),
                                                        R["SYSTEM_COMPANY_ID"].ToString());
                                                else if (dsPago.Tables["T_PAYMENT_X_DEPOSIT"] != null && dsPago.Tables["T_PAYMENT_X_DEPOSIT"].Rows.Count > 0)
                                                    DsPayment = GetPendingPaymentsInst(dsPago.Tables["T_PAYMENT_X_DEPOSIT"].Rows[0]["DEP_SERIE"].ToString(),
                                                        dsPago.Tables["T_PAYMENT_X_DEPOSIT"].Rows[0]["DEP_DOC_NUM"].ToString(),
                                                        R["SYSTEM_COMPANY_ID"].ToString());
                                                else if (dsPago.Tables["T_PAYMENT_CHECKS"] != null && dsPago.Tables["T_PAYMENT_CHECKS"].Rows.Count > 0)
                                                    DsPayment = GetPendingPaymentsInst(dsPago.Tables["T_PAYMENT_CHECKS"].Rows[0]["DEP_SERIE"].ToString(),
                                                        dsPago.Tables["T_PAYMENT_CHECKS"].Rows[0]["DEP_DOC_NUM"].ToString(),
                                                        R["SYSTEM_COMPANY_ID"].ToString());

                                                if (iResult.Substring(0, 3) == "[0]" && DsPayment.Tables["t_payment"] != null && DsPayment.Tables["t_payment"].Rows.Count > 0)
                                                {
                                                    SB.Length = 0;
                                                    SB.Append(" UPDATE " + System.Configuration.ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                                    SB.Append(" SET esfa_status = '1', ");
                                                    SB.Append(" vm_reference = '" + iResult.Split('|')[1].Trim().Replace("'", "''") + "' ");
                                                    SB.Append(" WHERE DOC_ENTRY = '" + DsPayment.Tables["t_payment"].Rows[0]["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                                    SB.Append(" AND SYSTEM_COMPANY_ID = '" + DsPayment.Tables["t_payment"].Rows[0]["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                                    cls_helper.MyLog.Log(SB.ToString());
                                                    base.DBManager.ExecuteNonQuery(SB.ToString(), -1);
                                                    iResult = "[0] Factura pagada |" + R["vm_reference"].ToString();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                cls_helper.MyLog.Log("Error al actualizar el pago de la factura " + R["vm_reference"] + ", Error:" + ex.Message);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        cls_helper.MyLog.Log("Else SyncInvoices()");
                                        iResult = string.Format("[1] Factura errada anteriormente | {0}", R["error_description"]);
                                    }
                                }
                            }
                        }

                        if (markAsError)
                        {
                            cls_helper.MyLog.Log(string.Format("iResult: {0}", iResult));
                            if (iResult.Substring(0, 3) == "[0]")
                            {
                                //Actualizo la tala eSFA -- t_invoice --  al detectar sincronizacion correcta
                                if (Information.IsDBNull(R["error_code"]) || R["error_code"].ToString() != "9")
                                {
                                    SB.Length = 0;
                                    SB.Append(" UPDATE t_invoice ");
                                    SB.Append(" SET esfa_status = '1', ");
                                    SB.Append(" vm_reference = '" + iResult.Split('|')[1].Trim().Replace("'", "''") + "' ");
                                    SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                    SB.Append(" AND SYSTEM_COMPANY_ID = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                    cls_helper.MyLog.Log(SB.ToString());
                                    base.DBManager.ExecuteNonQuery(SB.ToString(), -1);
                                    iResult = "[0] Factura sincronizada exitosamente ";
                                }
                                else if (R["error_code"].ToString() == "9")
                                {
                                    SB.Length = 0;
                                    SB.Append(" UPDATE t_invoice ");
                                    SB.Append(" SET error_code = '',esfa_status = '1' ");
                                    if (iResult.Split('|').Count() > 1)
                                        SB.Append(" ,vm_reference = '" + iResult.Split('|')[1].Trim().Replace("'", "''") + "' ");
                                    SB.Append(" ,error_description = '" + Strings.Mid(iResult.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                    SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                    SB.Append(" AND SYSTEM_COMPANY_ID = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                    cls_helper.MyLog.Log(SB.ToString());
                                    base.DBManager.ExecuteNonQuery(SB.ToString(), -1);
                                    iResult = "[0] Pago de la Factura sincronizada exitosamente.";
                                }
                            }
                            else if (iResult.Substring(0, 3) == "[2]")
                            {
                                SB.Length = 0;
                                SB.Append(" UPDATE t_invoice ");
                                SB.Append(" SET error_description = '" + Strings.Mid(iResult.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                SB.Append(" AND SYSTEM_COMPANY_ID = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                cls_helper.MyLog.Log(SB.ToString());
                                base.DBManager.ExecuteNonQuery(SB.ToString(), -1);

                                WriteToUi(iResult);
                            }
                            else if (iResult.Substring(0, 3) == "[5]")
                            {
                                SB.Length = 0;
                                SB.Append(" UPDATE t_invoice ");
                                SB.Append(" SET error_code = '9', error_description = '" + Strings.Mid(iResult.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                SB.Append(" AND SYSTEM_COMPANY_ID = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                cls_helper.MyLog.Log(SB.ToString());
                                base.DBManager.ExecuteNonQuery(SB.ToString(), -1);

                                WriteToUi(iResult);
                            }
                            else if (iResult.Substring(0, 3) == "[9]")
                            {
                                SB.Length = 0;
                                SB.Append(" UPDATE t_invoice ");
                                SB.Append(" SET error_code = '9', error_description = '" + Strings.Mid(iResult.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                SB.Append(" AND SYSTEM_COMPANY_ID = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                cls_helper.MyLog.Log(SB.ToString());
                                base.DBManager.ExecuteNonQuery(SB.ToString(), -1);

                                WriteToUi(iResult);
                            }
                            else
                            {
                                SB.Length = 0;
                                SB.Append(" UPDATE t_invoice ");
                                SB.Append(" SET esfa_status = '-', ");
                                SB.Append(" error_code = '1', ");
                                SB.Append(" error_description = '" + Strings.Mid(iResult.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                SB.Append(" WHERE DOC_ENTRY = '" + R["DOC_ENTRY"].ToString().Replace("'", "''") + "'");
                                SB.Append(" AND SYSTEM_COMPANY_ID = '" + R["SYSTEM_COMPANY_ID"].ToString().Replace("'", "''") + "'");

                                cls_helper.MyLog.Log(SB.ToString());
                                base.DBManager.ExecuteNonQuery(SB.ToString(), -1);
                                WriteToUi(iResult);
                            }
                        }
                    }
                }

                cls_helper.MyLog.Log("Sincronizacion de facturas finalizado");
                iResult = "[0] Sincronizacion de facturas finalizado";
            }
            catch (Exception ex)
            {
                iResult = "[1] " + ex.Message;
                cls_helper.MyLog.LogError(ex, "synInvoices");
            }

            return iResult;
        }
    }
}
