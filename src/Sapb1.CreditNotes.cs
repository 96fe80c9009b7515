using System;
using System.Data;
using System.Configuration;
using System.Globalization;
using System.Text;
using SAPbobsCOM;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.VisualBasic;

namespace SAPB1Jaltatia
{
    public partial class Sapb1 : cBase.BaseImplementation
    {
        private readonly SAPbobsCOM.Company _erpConn;
        private string _sErrMsg;
        private int _lErrCode;
        private int _lRetCode;
        private string _dbServer;
        private string _dbName;
        private string _dbTypeStr;
        private string _dbUserName;
        private string _dbUserPwd;
        private string _userName;
        private string _userPwd;
        private string _language;
        private string _licServer;
        public string SessionId = "";
        private DateTime _startTime;
        private TimeSpan _elapsedTime;

        public Sapb1()
        {
            _erpConn = new SAPbobsCOM.Company();
        }

        public override string SyncCreditNotes()
        {
            var retval = "";
            DataSet dsPenCreditNotes = new DataSet();
            StringBuilder sbSql = new StringBuilder();

            dsPenCreditNotes = GetPendingCreditNotes();

            try
            {
                foreach (DataRow dt in dsPenCreditNotes.Tables["t_credit_note"].Rows)
                {
                    if (Convert.ToString(dt["canceled"]) == "Y")
                    {
                        sbSql.Length = 0;
                        sbSql.Append(" UPDATE t_credit_note ");
                        sbSql.Append(" SET esfa_status = '-', ");
                        sbSql.Append(" error_description = 'Nota de credito cancelada.' ");
                        sbSql.Append(" WHERE doc_entry = '" + Convert.ToString(dt["DOC_ENTRY"]).Replace("'", "''") + "'");
                        sbSql.Append(" AND system_company_id = '" + Convert.ToString(dt["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                        cls_helper.MyLog.Log(sbSql.ToString());
                        DBManager.ExecuteNonQuery(sbSql.ToString(), -1);
                        continue;
                    }

                    var dsCreditNoteDetail = GetCreditNoteDetail(dt["DOC_ENTRY"].ToString(), dt["SYSTEM_COMPANY_ID"].ToString());

                    if (dsCreditNoteDetail.Tables[0].Rows.Count == 0)
                        retval = "[1] No se encontro detalle para esta nota de credito (" + dt["DOC_ENTRY"] + "," + dt["SYSTEM_COMPANY_ID"] + ")";
                    else
                        retval = SendCreditNotes(dt, dsCreditNoteDetail?.Tables["t_credit_note_row"]);

                    if (retval.Substring(0, 3) == "[0]")
                    {
                        sbSql.Length = 0;
                        sbSql.Append(" UPDATE t_credit_note ");
                        sbSql.Append(" SET esfa_status = '1', ");
                        sbSql.Append(" vm_reference = '" + retval.Split('|')[1].Trim() + "' ");
                        sbSql.Append(" WHERE doc_entry = '" + Convert.ToString(dt["DOC_ENTRY"]).Replace("'", "''") + "'");
                        sbSql.Append(" AND system_company_id = '" + Convert.ToString(dt["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                        cls_helper.MyLog.Log(sbSql.ToString());
                        DBManager.ExecuteNonQuery(sbSql.ToString(), -1);
                        retval = "[0] Nota de credito sincronizada exitosamente ";
                    }
                    else if (retval.Substring(0, 3) == "[2]")
                    {
                        sbSql.Length = 0;
                        sbSql.Append(" UPDATE t_credit_note ");
                        sbSql.Append(" SET error_description = '" + Strings.Mid(retval.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                        sbSql.Append(" WHERE doc_entry = '" + Convert.ToString(dt["DOC_ENTRY"]).Replace("'", "''") + "'");
                        sbSql.Append(" AND system_company_id = '" + Convert.ToString(dt["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                        cls_helper.MyLog.Log(sbSql.ToString());
                        DBManager.ExecuteNonQuery(sbSql.ToString(), -1);
                        WriteToUi(retval);
                    }
                    else
                    {
                        sbSql.Length = 0;
                        sbSql.Append(" UPDATE t_credit_note ");
                        sbSql.Append(" SET esfa_status = '-', ");
                        sbSql.Append(" error_description = '" + Strings.Mid(retval.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                        sbSql.Append(" WHERE doc_entry = '" + Convert.ToString(dt["DOC_ENTRY"]).Replace("'", "''") + "'");
                        sbSql.Append(" AND system_company_id = '" + Convert.ToString(dt["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                        cls_helper.MyLog.Log(sbSql.ToString());
                        DBManager.ExecuteNonQuery(sbSql.ToString(), -1);
                        WriteToUi(retval);
                    }
                }
                cls_helper.MyLog.Log("Sincronizacion de notas de credito finalizado");
                retval = "[0] Sincronizacion de notas de credito finalizado";
            }
            catch (Exception ex)
            {
                retval = "[1] " + ex.Message;
                cls_helper.MyLog.LogError(ex, "SyncCreditNotes");
            }
            return retval;
        }

        public override string SendCreditNotes(DataRow theDt, DataTable theDtDetail)
        {
            var retVal = "";
            _startTime = DateAndTime.Now;
            
            try
            {
                if (_erpConn.Connected == true)
                {
                    //-- 0. Validar que exista la factura para crear la nota de credito y obtener su numero interno y id de BD
                    var dtInvoice = GetInvoice(theDt["base_doc_num"].ToString(), theDt["base_series"].ToString());
                    if (dtInvoice.Tables["T_INVOICE"].Rows[0]["ESFA_STATUS"].ToString() != "1")
                    {
                        return "[2] La Factura para esta nota de credito no ha sido enviada a SAP.";
                    }

                    //-- 1. Get Credit Note entity
                    SAPbobsCOM.Documents creditNote = (Documents)_erpConn.GetBusinessObject(BoObjectTypes.oCreditNotes);
                    creditNote.DocType = BoDocumentTypes.dDocument_Items;
                    if (Convert.ToString(theDt["hand_written"]) == "Y")
                        creditNote.HandWritten = SAPbobsCOM.BoYesNoEnum.tYES;
                    else
                    {
                        creditNote.HandWritten = SAPbobsCOM.BoYesNoEnum.tNO;
                    }

                    //-- 2. Cabecera de la nota de credito
                    creditNote.OriginalRefNo = dtInvoice.Tables["T_INVOICE"].Rows[0]["VM_REFERENCE"].ToString();
                    creditNote.OriginalRefDate = Convert.ToDateTime(dtInvoice.Tables["T_INVOICE"].Rows[0]["DOC_DATE"]);
                    creditNote.DocDate = Convert.ToDateTime(theDt["doc_date"]);
                    creditNote.DocDueDate = Convert.ToDateTime(theDt["doc_due_date"]);
                    creditNote.TaxDate = Convert.ToDateTime(theDt["doc_date"]);

                    //NIT y  NOMBRE de la factura
                    creditNote.UserFields.Fields.Item("U_SNNit").Value = dtInvoice.Tables["T_INVOICE"].Rows[0]["NIT"];
                    creditNote.UserFields.Fields.Item("U_SNNombre").Value = dtInvoice.Tables["T_INVOICE"].Rows[0]["CARD_NAME"];


                    creditNote.UserFields.Fields.Item("U_DoctoGenServ").Value = "N";

                    //-- Obtener informacion de documento FEL
                    DataSet dsFel = GetFelDocumentInvoice(theDt["doc_num"].ToString(), theDt["series"].ToString());
                    if (dsFel.Tables["T_FEL"].Rows.Count > 0)
                    {
                        try
                        {
                            creditNote.UserFields.Fields.Item("U_DoctoNo").Value = dsFel.Tables["T_FEL"].Rows[0]["FEL_PREIMPRESO"];
                        }
                        catch (Exception ex)
                        {
                            return "[2] Esta nota de credito no ha sido firmada en FEL";
                        }
                    }
                    else
                    {
                        return "[1] Esta nota de credito no tiene creada su documento FEL";
                    }

                    //-- Obtener informacion de resolucion FEL y customizar campos
                    DataSet dsFelResolution = GetFelResolutionData(dsFel.Tables["T_FEL"].Rows[0]["SERIES"].ToString());
                    if (dsFelResolution.Tables["FE_RES"].Rows.Count > 0)
                    {
                        creditNote.UserFields.Fields.Item("U_FE_Establecimiento").Value = dsFelResolution.Tables["FE_RES"].Rows[0]["U_CodigoEst"];
                        creditNote.UserFields.Fields.Item("U_DoctoNoAdmin").Value = dsFelResolution.Tables["FE_RES"].Rows[0]["U_Siguiente"].ToString();
                        creditNote.UserFields.Fields.Item("U_DoctoSerieAdmin").Value = dsFelResolution.Tables["FE_RES"].Rows[0]["U_Serie"];
                        creditNote.UserFields.Fields.Item("U_FE_Status").Value = "02";
                        creditNote.UserFields.Fields.Item("U_FE_Mensaje").Value = "Documento creado exitosamente | Respuesta XML Guatefacturas = " + dsFel.Tables["T_FEL"].Rows[0]["ADENDA1"].ToString().Replace("&lt;", "<").Replace("&gt;", ">");
                        creditNote.UserFields.Fields.Item("U_Direccion").Value = dsFel.Tables["T_FEL"].Rows[0]["ADDRESS"];
                        creditNote.UserFields.Fields.Item("U_Nombre").Value = dsFel.Tables["T_FEL"].Rows[0]["CARD_NAME"];
                        creditNote.UserFields.Fields.Item("U_FE_IDGFace").Value = dsFel.Tables["T_FEL"].Rows[0]["FEL_AUT"];
                        creditNote.UserFields.Fields.Item("U_DoctoSerie").Value = dsFel.Tables["T_FEL"].Rows[0]["FEL_SERIE"];
                        creditNote.UserFields.Fields.Item("U_DoctoFiscal").Value = "S";
                        creditNote.UserFields.Fields.Item("U_FE_Res").Value = dsFelResolution.Tables["FE_RES"].Rows[0]["Code"];
                        creditNote.UserFields.Fields.Item("U_NCSerie").Value =  dsFelResolution.Tables["FE_RES"].Rows[0]["U_Serie"];

                        creditNote.NumAtCard = dsFel.Tables["T_FEL"].Rows[0]["FEL_SERIE"] + "-" + dsFel.Tables["T_FEL"].Rows[0]["FEL_PREIMPRESO"];
                        cls_helper.MyLog.Log("creditNote.NumAtCard: " + creditNote.NumAtCard);
                        cls_helper.MyLog.Log("creditNote.UserFields.Fields.Item(U_NCSerie).Value " + creditNote.UserFields.Fields.Item("U_NCSerie").Value);
                    }

                    creditNote.Comments = theDt["comments"] + ", serie: " + theDt["series"] + ", numero: " + theDt["doc_num"] + ", doc eSFA: " + theDt["doc_entry"]; //--nota de credito hh serie, numero y doc eSFA
                    creditNote.CardCode = theDt["card_code"].ToString();
                    creditNote.SalesPersonCode = Convert.ToInt32(GetSlpCodeByUser(theDt["slp_code"].ToString()));
                    creditNote.DocObjectCode = BoObjectTypes.oCreditNotes;
                    creditNote.UserFields.Fields.Item("U_Reversion").Value = "ANULACION";
                    creditNote.UserFields.Fields.Item("U_Motivo").Value = "10";//-- default para ventas
                    creditNote.UserFields.Fields.Item("U_DoctoRefNo").Value = GetDocNum(dtInvoice.Tables["T_INVOICE"].Rows[0]["VM_REFERENCE"].ToString());
                    creditNote.UserFields.Fields.Item("U_DoctoRef").Value = "00003";//-- default para ventas

                    creditNote.UserFields.Fields.Item("U_FE_MP_Concepto").Value = "02";
                    creditNote.UserFields.Fields.Item("U_FE_MP_DocVin").Value = GetDocNum(dtInvoice.Tables["T_INVOICE"].Rows[0]["VM_REFERENCE"].ToString());

                    //-- 3. Obtener informacion del detalle para crear nota de credito
                    DataSet dsInvoiceDetail = GetInvoiceDetail(dtInvoice.Tables["T_INVOICE"].Rows[0]["DOC_ENTRY"].ToString(), dtInvoice.Tables["T_INVOICE"].Rows[0]["SYSTEM_COMPANY_ID"].ToString());
                    if (dsInvoiceDetail.Tables[0].Rows.Count > 0)
                    {


                        for (int i = 0; i < dsInvoiceDetail.Tables[0].Rows.Count; i++)
                        {
                            if (i > 0)
                                creditNote.Lines.Add();
                            

                            creditNote.Lines.BaseType = (int)SAPbobsCOM.BoObjectTypes.oInvoices;
                            creditNote.Lines.BaseEntry = Convert.ToInt32(dtInvoice.Tables["T_INVOICE"].Rows[0]["VM_REFERENCE"]);
                            creditNote.Lines.BaseLine = i;

                            //-- Campo utilizado unicamente para saber que es un lote a procesar
                            creditNote.Lines.UserFields.Fields.Item("U_Tipo").Value = "B";
                        }

                    }

                    _lRetCode = creditNote.Add();

                    //-- Procesar errores si los hay
                    if (_lRetCode != 0)
                    {
                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                        retVal = "[1] Error |" + _sErrMsg;
                    }
                    else
                    {
                        string newKey = "";
                        _erpConn.GetNewObjectCode(out newKey);

                        retVal = "[0] Nota de credito enviada |" + newKey;
                    }

                    cls_helper.MyLog.Log(retVal);
                }
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "sendCreditNotes");
                retVal = "[1] " + ex.Message;
            }
            _elapsedTime = DateAndTime.Now.Subtract(_startTime);
            WriteToUi(retVal + " elapsed time: " + _elapsedTime.TotalSeconds.ToString() + " sec");
            cls_helper.MyLog.Log(" elapsed time: " + _elapsedTime.TotalSeconds.ToString());
            return retVal;
        }

        internal DataSet GetPendingCreditNotes()
        {
            StringBuilder sbSql = new StringBuilder();
            DataSet retDS = new DataSet();

            try
            {
                sbSql.Append(" SELECT * ");
                sbSql.Append(" FROM t_credit_note");
                sbSql.Append(" WHERE esfa_status = '0'");
              
                cls_helper.MyLog.Log("GetPendingCreditNotes|" + sbSql.ToString());
                retDS.Tables.Add(DBManager.GetDatatable(sbSql.ToString(), false, "t_credit_note", -1));
            }
            catch (Exception ex)
            {
                retDS = null;
            }

            return retDS;
        }

        internal DataSet GetCreditNoteDetail(string theDocEntry, string theCompany)
        {
            StringBuilder sbSQL = new StringBuilder();
            DataSet retDS = new DataSet();

            try
            {
                sbSQL.Append("SELECT * ");
                sbSQL.Append("  FROM t_credit_note_row ");
                sbSQL.Append("  WHERE doc_entry = '" + (theDocEntry ?? "").Replace("'", "''") + "'");
                sbSQL.Append("  AND system_company_id = '" + (theCompany ?? "").Replace("'", "''") + "'");
                retDS.Tables.Add(DBManager.GetDatatable(sbSQL.ToString(), false, "t_credit_note_row", -1));
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "GetCreditNoteDetail");
                retDS = null;
            }

            return retDS;
        }

        internal DataSet GetPureSOdetail(string theDocEntry, string theCompany)
        {
            StringBuilder sbSQL = new StringBuilder();
            DataSet retDS = new DataSet();

            try
            {
                sbSQL.Append("SELECT item_code, price, quantity ");
                sbSQL.Append("  FROM t_sale_order_row ");
                sbSQL.Append("  WHERE doc_entry = '" + (theDocEntry ?? "").Replace("'", "''") + "'");
                sbSQL.Append("  AND system_company_id = '" + (theCompany ?? "").Replace("'", "''") + "'");
                cls_helper.MyLog.Log("GetPureSOdetail|" + sbSQL.ToString());
                retDS.Tables.Add(DBManager.GetDatatable(sbSQL.ToString(), false, "t_sale_order_row", -1));
            }
            catch (Exception ex)
            {
                retDS = null;
            }

            return retDS;
        }

        internal DataRow GetCreditNote(string theDocNum, string theSeries)
        {
            StringBuilder sbSQL = new StringBuilder();
            DataSet retDS = new DataSet();

            try
            {
                
                sbSQL.Append("SELECT * ");
                sbSQL.Append("  FROM t_credit_note ");
                sbSQL.Append("  WHERE series = '" + (theSeries ?? "").Replace("'", "''") + "'");
                sbSQL.Append("  AND doc_num = " + long.Parse(theDocNum, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); 
                retDS.Tables.Add(DBManager.GetDatatable(sbSQL.ToString(), false, "t_credit_note", -1));
                
                cls_helper.MyLog.Log(sbSQL.ToString());

                if (retDS.Tables[0].Rows.Count > 0)
                    return retDS.Tables[0].Rows[0];
            }
            catch (Exception ex)
            {
                retDS = null;
            }

            return null;
        }

        internal DataSet GetInvoiceDetail(string theDocEntry, string theCompany)
        {
            StringBuilder sbSQL = new StringBuilder();
            DataSet retDS = new DataSet();

            try
            {
                sbSQL.Append("SELECT LINE_NUM ");
                sbSQL.Append(" ,SYSTEM_COMPANY_ID ");
                sbSQL.Append(" ,DOC_ENTRY ");
                sbSQL.Append(" ,TARGET_TYPE ");
                sbSQL.Append(" ,TARGET_ENTRY ");
                sbSQL.Append(" ,BASE_REF ");
                sbSQL.Append(" ,BASE_TYPE ");
                sbSQL.Append(" ,BASE_ENTRY ");
                sbSQL.Append(" ,BASE_LINE ");
                sbSQL.Append(" ,LINE_STATUS ");
                sbSQL.Append(" ,ITEM_CODE ");
                sbSQL.Append(" ,DESCRIPTION ");
                sbSQL.Append(" ,QUANTITY ");
                sbSQL.Append(" ,#DATE_TO_STRING#(SHIP_DATE,#DATE_TO_STRING_FORMAT#) as SHIP_DATE ");
                sbSQL.Append(" ,OPEN_QTY ");
                sbSQL.Append(" ,PRICE ");
                sbSQL.Append(" ,CURRENCY ");
                sbSQL.Append(" ,RATE ");
                sbSQL.Append(" ,DISC_PRCNT ");
                sbSQL.Append(" ,LINE_TOTAL ");
                sbSQL.Append(" ,TOTAL_FRGN ");
                sbSQL.Append(" ,OPEN_SUM ");
                sbSQL.Append(" ,OPEN_SUM_FC ");
                sbSQL.Append(" ,WHS_CODE ");
                sbSQL.Append(" ,SLP_CODE ");
                sbSQL.Append(" ,COMMISSION ");
                sbSQL.Append(" ,TAX_STATUS ");
                sbSQL.Append(" ,VAT_PRCNT ");
                sbSQL.Append(" ,TAX_TYPE ");
                sbSQL.Append(" ,TAX_CODE ");
                sbSQL.Append(" ,VAT_SUM ");
                sbSQL.Append(" ,VAT_SUM_FRGN ");
                sbSQL.Append(" ,BASE_QTY ");
                sbSQL.Append(" ,BASE_OPEN_QTY ");
                sbSQL.Append(" ,FAMILY_ID ");
                sbSQL.Append(" ,FAMILY_DSC ");
                sbSQL.Append(" ,BRAND_ID ");
                sbSQL.Append(" ,BRAND_DSC ");
                sbSQL.Append(" ,FLAVOR_ID ");
                sbSQL.Append(" ,FLAVOR_DSC ");
                sbSQL.Append(" ,PROMOTIONAL ");
                sbSQL.Append(" ,SELLING_UM ");
                sbSQL.Append(" ,ACCT_CODE ");
                sbSQL.Append(" ,STOCK_UM ");
                sbSQL.Append(" ,SELLING_QTY ");
                sbSQL.Append("  FROM T_INVOICE_ROW ");
                sbSQL.Append("  WHERE DOC_ENTRY = '" + (theDocEntry ?? "").Replace("'", "''") + "'");
                sbSQL.Append("  AND SYSTEM_COMPANY_ID = '" + (theCompany ?? "").Replace("'", "''") + "'");

                cls_helper.MyLog.Log("GetInvoiceDetailSql: " + sbSQL.ToString());

                retDS.Tables.Add(DBManager.GetDatatable(sbSQL.ToString(), false, "t_invoice_row", -1));
            }
            catch (Exception ex)
            {
                retDS = null;
                cls_helper.MyLog.Log("GetInvoiceDetailSqlEXC: " + ex.Message.ToString());
            }

            return retDS;
        }

        internal DataSet GetPendingInvoices()
        {
            StringBuilder sbSQL = new StringBuilder();
            DataSet retDS = new DataSet();

            try
            {
                //-- Todas las facturas que no se han sincronizado
                sbSQL.Append(" SELECT a.doc_entry, ");
                sbSQL.Append(" a.system_company_id, ");
                sbSQL.Append(" a.doc_num, ");
                sbSQL.Append(" a.doc_type, ");
                sbSQL.Append(" a.canceled, ");
                sbSQL.Append(" a.hand_written, ");
                sbSQL.Append(" a.printed, ");
                sbSQL.Append(" a.object_type, ");
                sbSQL.Append(" #DATE_TO_STRING#(a.doc_date,#DATE_TO_STRING_FORMAT#) as doc_date, ");
                sbSQL.Append(" #DATE_TO_STRING#(a.doc_due_date,#DATE_TO_STRING_FORMAT#) as doc_due_date, ");
                sbSQL.Append(" a.card_code, ");
                sbSQL.Append(" a.card_name, ");
                sbSQL.Append(" a.address, ");
                sbSQL.Append(" a.vat_sum, ");
                sbSQL.Append(" a.vat_sum_fc, ");
                sbSQL.Append(" a.disc_percent, ");
                sbSQL.Append(" a.disc_sum, ");
                sbSQL.Append(" a.disc_sum_fc, ");
                sbSQL.Append(" a.doc_curr, ");
                sbSQL.Append(" a.doc_rate, ");
                sbSQL.Append(" a.doc_total, ");
                sbSQL.Append(" a.doc_total_fc, ");
                sbSQL.Append(" a.paid_to_date, ");
                sbSQL.Append(" a.paid_fc, ");
                sbSQL.Append(" a.ref1, ");
                sbSQL.Append(" a.ref2, ");
                sbSQL.Append(" a.comments, ");
                sbSQL.Append(" a.doc_time, ");
                sbSQL.Append(" b.vendedor_id as slp_code, ");
                sbSQL.Append(" a.confirmed, ");
                sbSQL.Append(" #DATE_TO_STRING#(a.create_date,#DATE_TO_STRING_FORMAT#) as create_date, ");
                sbSQL.Append(" a.series, ");
                sbSQL.Append(" a.serie_type, ");
                sbSQL.Append(" #DATE_TO_STRING#(a.tax_date,#DATE_TO_STRING_FORMAT#) as tax_date, ");
                sbSQL.Append(" a.address2, ");
                sbSQL.Append(" a.paid_sum, ");
                sbSQL.Append(" a.paid_sum_fc, ");
                sbSQL.Append(" #DATE_TO_STRING#(a.update_date,#DATE_TO_STRING_FORMAT#) as update_date, ");
                sbSQL.Append(" #DATE_TO_STRING#(a.closing_date,#DATE_TO_STRING_FORMAT#) as closing_date , ");
                sbSQL.Append(" #DATE_TO_STRING#(a.vat_date,#DATE_TO_STRING_FORMAT#) as vat_date, ");
                sbSQL.Append(" #DATE_TO_STRING#(a.cancel_date,#DATE_TO_STRING_FORMAT#) as cancel_date, ");
                sbSQL.Append(" a.doc_status, ");
                sbSQL.Append(" a.sync, ");
                sbSQL.Append(" a.esfa_status, ");
                sbSQL.Append(" a.error_code, ");
                sbSQL.Append(" a.error_description, ");
                sbSQL.Append(" a.vm_reference, ");
                sbSQL.Append(" a.route_id, ");
                sbSQL.Append(" a.doc_entry_hh,\t ");
                sbSQL.Append(" a.target_doc_num,\t ");
                sbSQL.Append(" a.target_series,\t ");
                sbSQL.Append(" a.payment_method_id,\t ");
                sbSQL.Append(" a.nit\t ");
                sbSQL.Append(" FROM t_invoice a,");
                sbSQL.Append(" t_user b");
                sbSQL.Append(" WHERE a.esfa_status in (" + ConfigurationManager.AppSettings["PendingInvoices"] + ")");
                sbSQL.Append(" AND a.object_type in (" + ConfigurationManager.AppSettings["InvObjType"] + ")");
                sbSQL.Append(" AND a.slp_code = b.user_id order by a.SERIES, a.doc_num");

                cls_helper.MyLog.Log("GetPendingInvoices|" + sbSQL.ToString());
                retDS.Tables.Add(DBManager.GetDatatable(sbSQL.ToString(), false, "t_invoice", -1));
            }
            catch (Exception ex)
            {
                retDS = null;
            }

            return retDS;
        }

        internal DataSet GetPendingPureSalesOrders()
        {
            StringBuilder sbSQL = new StringBuilder();
            DataSet retDS = new DataSet();

            try
            {
                //-- Ordenes de venta nuevas (L) o pendientes (P)
                sbSQL.Append(" SELECT a.doc_entry, ");
                sbSQL.Append(" a.system_company_id, ");
                sbSQL.Append(" a.doc_num, ");
                sbSQL.Append(" a.series, ");
                sbSQL.Append(" a.doc_type, ");
                sbSQL.Append(" a.doc_date, ");
                sbSQL.Append(" a.doc_due_date, ");
                sbSQL.Append(" a.card_code, ");
                sbSQL.Append(" a.comments, ");
                sbSQL.Append(" a.ref1, ");
                sbSQL.Append(" a.doc_rate, ");
                sbSQL.Append(" a.doc_status, ");
                sbSQL.Append(" b.vendedor_id as slp_code ");
                sbSQL.Append(" FROM t_sale_order a,");
                sbSQL.Append(" t_user b");
                sbSQL.Append(" WHERE a.esfa_status in ('L','P')");
                sbSQL.Append(" AND a.slp_code = b.user_id order by a.series, a.doc_num");

                cls_helper.MyLog.Log("GetPendingPureSalesOrders|" + sbSQL.ToString());
                retDS.Tables.Add(DBManager.GetDatatable(sbSQL.ToString(), false, "T_SALE_ORDER", -1));
            }
            catch (Exception ex)
            {
                retDS = null;
            }

            return retDS;
        }
    }
}
