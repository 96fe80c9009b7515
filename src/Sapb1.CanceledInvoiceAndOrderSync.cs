using System;
using System.Text;
using System.Data;
using cBase;
using cls_helper;
using Microsoft.VisualBasic;

namespace SAPB1Jaltatia
{
    public partial class Sapb1 : BaseImplementation
    {
        public string SyncInvoicesCanceled()
        {
            string result = "";
            DataSet dsInvoices = this.GetPendingInvoices();
            StringBuilder query = new StringBuilder();
            try
            {
                if (dsInvoices.Tables["t_invoice"].Rows.Count > 0)
                {
                    MyLog.Log("Total Invoices " +dsInvoices.Tables[0].Rows.Count.ToString());
                    bool creditNoteFound = false;
                    foreach (DataRow dr in dsInvoices.Tables["t_invoice"].Rows)
                    {
                        creditNoteFound = false;
                        MyLog.Log("Procesando Factura " +dr["DOC_ENTRY"]);

                        if (dr["CANCELED"].ToString() == "Y")
                        {
                            MyLog.Log("Buscando nota de credito para la Factura " +dr["DOC_ENTRY"]);

                            try
                            {
                                if (Information.IsDBNull(dr["target_doc_num"]))
                                {
                                    this.WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. Campo target_doc_num esta null|" +dr["DOC_NUM"]);
                                    result = "[1] No se encontro la nota de credito asociada a esta factura anulada. |" +dr["DOC_NUM"];
                                    query.Length = 0;
                                    query.Append(" UPDATE t_invoice ");
                                    query.Append(" SET esfa_status = '-', ");
                                    query.Append(" error_description = 'No hay nota de credito asociada a esta factura anulada. Campo target_doc_num esta null' ");
                                    query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                                    query.Append(" AND system_company_id = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                                    MyLog.Log( query.ToString());
                                    this.DBManager.ExecuteNonQuery( query.ToString(),-1);
                                    this.WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. |" +dr["DOC_NUM"]);
                                    continue;
                                }
                                else if (Information.IsDBNull(dr["target_series"]))
                                {
                                    this.WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. Campo target_series esta null |" +dr["DOC_NUM"]);
                                    result = "[1] No se encontro la nota de credito asociada a esta factura anulada. |" +dr["DOC_NUM"];
                                    query.Length = 0;
                                    query.Append(" UPDATE t_invoice ");
                                    query.Append(" SET esfa_status = '-', ");
                                    query.Append(" error_description = 'No hay nota de credito asociada a esta factura anulada. Campo target_series esta null' ");
                                    query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                                    query.Append(" AND system_company_id = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                                    MyLog.Log( query.ToString());
                                    this.DBManager.ExecuteNonQuery( query.ToString(),-1);
                                    this.WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. |" +dr["DOC_NUM"]);
                                    continue;
                                }
                                
                            }
                            catch (Exception)
                            {
                                this.WriteToUi("[1] No hay nota de credito asociada a esta factura anulada. Campo target_series esta null |" +dr["DOC_NUM"]);
                                result = "[1] No se encontro la nota de credito asociada a esta factura anulada. |" +dr["DOC_NUM"];
                                query.Length = 0;
                                        query.Append(" UPDATE t_invoice ");
                                        query.Append(" SET esfa_status = '-', ");
                                        query.Append(" error_description = 'No hay nota de credito asociada a esta factura anulada. Campo target_series/target_doc_num esta null' ");
                                        query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                                        query.Append(" AND system_company_id = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                                        MyLog.Log( query.ToString());
                                        this.DBManager.ExecuteNonQuery( query.ToString(),-1);
                                this.WriteToUi("[1] No se encontro la nota de credito asociada a esta factura anulada. |" +dr["DOC_NUM"]);
                                continue;
                            }

                            DataRow CreditNote = this.GetCreditNote(dr["target_doc_num"].ToString(),dr["target_series"].ToString());

                            if (Information.IsNothing( CreditNote))
                            {
                                result = "[1] No se encontro la nota de credito asociada a esta factura anulada. |" +dr["DOC_NUM"];
                                query.Length = 0;
                                query.Append(" UPDATE t_invoice ");
                                query.Append(" SET esfa_status = '-', ");
                                query.Append(" error_description = 'No se encontro la nota de credito asociada a esta factura anulada.' ");
                                query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                                query.Append(" AND system_company_id = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                                MyLog.Log( query.ToString());
                                this.DBManager.ExecuteNonQuery( query.ToString(),-1);
                                this.WriteToUi("[1] No se encontro la nota de credito asociada a esta factura anulada. |" +dr["DOC_NUM"]);
                                continue;
                            }
                            else
                                creditNoteFound = true;
                        }
                        else
                            continue;

                        bool grabar = true;

                        MyLog.Log("Buscando pagos para la Factura " +dr["DOC_ENTRY"]);
                        DataSet dsPayments = this.GetInvPagos(dr["DOC_NUM"].ToString(),dr["SERIES"].ToString());

                        if (dr["OBJECT_TYPE"].ToString() == "2")
                            MyLog.Log("Factura credito encontrada DocEntry: " +dr["DOC_ENTRY"]);
                        else if (!creditNoteFound & ((dsPayments.Tables["T_PAYMENT_INVOICES"].Rows.Count == 0) & (dsPayments.Tables["T_PAYMENT_X_DEPOSIT"].Rows.Count == 0) & (dsPayments.Tables["T_PAYMENT_CHECKS"].Rows.Count == 0)))
                        {
                            result = "[2] Factura no tiene pagos asociados |" +dr["DOC_NUM"];
                            MyLog.Log("No hay pagos asociados para la Factura " +dr["DOC_ENTRY"]);
                            grabar = false;
                        }

                        MyLog.Log("Buscando detalle de la Factura Cancelada " +dr["DOC_ENTRY"]);
                        DataSet dsInvoice = this.GetInvoiceDetail(dr["DOC_ENTRY"].ToString(),dr["SYSTEM_COMPANY_ID"].ToString());

                        if (dsInvoice.Tables[0].Rows.Count == 0)
                        {
                            result = "[1] No se encontro detalle para esta factura (" +dr["DOC_ENTRY"]+","+dr["SYSTEM_COMPANY_ID"]+")";
                            MyLog.Log("No se encontro detalle para la Factura " +dr["DOC_ENTRY"]);
                        }
                        else
                        {
                            if (dr["esfa_status"].Equals("7"))
                            {
                                this.WriteToUi("Intentando Reenvío de Factura " +dr["series"]+"-"+dr["doc_num"]+"....");
                                var docentry = GetSapDocEntry(dr["series"].ToString(), dr["doc_num"].ToString());

                                if (docentry != "")
                                {
                                    MyLog.Log("factura ya existente " +dr["series"]+"-"+dr["doc_num"]);
                                    this.WriteToUi("factura ya existente " +dr["series"]+"-"+dr["doc_num"]);
                                    result = "[0] Factura enviada |" + docentry;
                                    grabar = false;
                                }
                            }

                            if (grabar)
                            {
                                if (creditNoteFound)
                                {
                                    MyLog.Log("Enviando a Sap la Factura cancelada" +dr["DOC_ENTRY"]);
                                    result = this.SendInvoiceCanceled(dr,dsInvoice.Tables["t_invoice_row"]);
                                }
                            }
                        }

                        if (result.Substring(0,3) == "[0]")
                        {
                            if (Information.IsDBNull(dr["error_code"]) || !dr["error_code"].Equals("9"))
                            {
                                query.Length = 0;
                                query.Append(" UPDATE t_invoice ");
                                query.Append(" SET esfa_status = '1', ");
                                query.Append(" vm_reference = '" +QuoteSqlValue(result.Split('|')[1].Trim())+"' ");
                                query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                                query.Append(" AND SYSTEM_COMPANY_ID = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                                MyLog.Log( query.ToString());
                                this.DBManager.ExecuteNonQuery(query.ToString(),-1);
                                result = "[0] Factura sincronizada exitosamente ";
                            }
                            else if (dr["error_code"].Equals("9"))
                            {
                                query.Length = 0;
                                query.Append(" UPDATE t_invoice ");
                                query.Append(" SET error_code = '',esfa_status = '1' ");
                                query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                                query.Append(" AND SYSTEM_COMPANY_ID = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                                MyLog.Log( query.ToString());
                                this.DBManager.ExecuteNonQuery( query.ToString(),-1);
                                result = "[0] Pago de la Factura sincronizada exitosamente.";
                            }
                        }
                        else if (result.Substring(0,3) == "[2]")
                        {
                            query.Length = 0;
                            query.Append(" UPDATE t_invoice ");
                            query.Append(" SET error_description = '" +Strings.Mid( result.Substring(3).Trim().Replace("'",""),1,100)+"' ");
                            query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                            query.Append(" AND SYSTEM_COMPANY_ID = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                            MyLog.Log( query.ToString());
                            this.DBManager.ExecuteNonQuery(query.ToString(),-1);
                            this.WriteToUi(result);
                        }
                        else if (result.Substring(0,3) == "[9]")
                        {
                            query.Length = 0;
                            query.Append(" UPDATE t_invoice ");
                            query.Append(" SET error_code = '9', error_description = '" +Strings.Mid( result.Substring(3).Trim().Replace("'",""),1,100)+"' ");
                            query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                            query.Append(" AND SYSTEM_COMPANY_ID = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                            MyLog.Log( query.ToString());
                            this.DBManager.ExecuteNonQuery(query.ToString(),-1);
                            this.WriteToUi(result);
                        }
                        else
                        {
                            query.Length = 0;
                            query.Append(" UPDATE t_invoice ");
                            query.Append(" SET esfa_status = '-', ");
                            query.Append(" error_code = '1', ");
                            query.Append(" error_description = '" +Strings.Mid( result.Substring(3).Trim().Replace("'",""),1,100)+"' ");
                            query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                            query.Append(" AND SYSTEM_COMPANY_ID = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                            MyLog.Log( query.ToString());
                            this.DBManager.ExecuteNonQuery(query.ToString(),-1);
                            this.WriteToUi(result);
                        }
                    }
                }

                MyLog.Log("Sincronizacion de facturas finalizado");
                result = "[0] Sincronizacion de facturas finalizado";
                SyncCreditNotes();
            }
            catch (Exception e)
            {
                result = "[1] " +e.Message;
                MyLog.LogError( e,"synInvoices");
            }

            return result;
        }

        public override string SyncSalesOrders()
        {
            string result;
            DataSet dsSalesOrders = this.GetPendingPureSalesOrders();
            StringBuilder query = new StringBuilder();

            try
            {
                if (dsSalesOrders.Tables["T_SALE_ORDER"].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsSalesOrders.Tables["T_SALE_ORDER"].Rows)
                    {
                        DataSet dsSO = this.GetPureSOdetail(dr["DOC_ENTRY"].ToString(),dr["SYSTEM_COMPANY_ID"].ToString());

                        if (dsSO.Tables["T_SALE_ORDER_ROW"].Rows.Count == 0)
                            result = "[1] No se encontro detalle para esta orden de venta (" + dr["DOC_ENTRY"]+"," + dr["SYSTEM_COMPANY_ID"]+")";
                        else
                            result = this.SendSalesOrder(dr,dsSO.Tables["t_sale_order_row"]);

                        MyLog.Log(result);

                        if (result.Substring(0,3) == "[0]")
                        {
                            query.Length = 0;
                            query.Append(" UPDATE t_sale_order ");
                            query.Append(" SET esfa_status = '1', ");
                            query.Append(" vm_reference = '" +QuoteSqlValue(result.Split('|')[1].Trim())+"' ");
                            query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                            query.Append(" AND SYSTEM_COMPANY_ID = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                            MyLog.Log( query.ToString());
                            this.DBManager.ExecuteNonQuery(query.ToString(),-1);
                            result = "[0] Orden sincronizada exitosamente ";
                        }
                        else
                        {
                            query.Length = 0;
                            query.Append(" UPDATE t_sale_order ");
                            query.Append(" SET esfa_status = '-', ");
                            query.Append(" error_code = '1', ");
                            query.Append(" error_description = '" +Strings.Mid( result.Substring(3).Trim().Replace("'",""),1,100)+"' ");
                            query.Append(" WHERE DOC_ENTRY = '" +QuoteSqlValue(dr["DOC_ENTRY"])+"'");
                            query.Append(" AND SYSTEM_COMPANY_ID = '" +QuoteSqlValue(dr["SYSTEM_COMPANY_ID"])+"'");
                            MyLog.Log( query.ToString());
                            this.DBManager.ExecuteNonQuery(query.ToString(),-1);
                        }

                        this.WriteToUi(result);
                    }
                }
                MyLog.Log("Sincronizacion de ordenes de venta finalizada");
                result = "[0] Sincronizacion de ordenes de venta finalizada";
            }
            catch (Exception e)
            {
                result = "[1] " +e.Message;

                MyLog.LogError( e,"syncPureSalesOrders");
            }

            return result;
        }

        public override string SyncPayments()
        {
            string msg = SyncPaymentsDepInst();
            SyncDepositsInst();
            return msg;
        }

        private static string QuoteSqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
