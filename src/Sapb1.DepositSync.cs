namespace SAPB1Jaltatia
{
    using cBase;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Configuration;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;

    public partial class Sapb1 : BaseImplementation
    {
        internal DataSet GetDepositsInst()
        {
            StringBuilder builder = new StringBuilder();
            DataSet set = new DataSet();
            try
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SAPLinkServer"]))
                {
                    builder.Append(" SELECT E.*, F.VM_REFERENCE, A.ESFA_STATUS as p_ESFA_STATUS, A.DOC_ENTRY AS P_DOC_ENTRY, A.SYSTEM_COMPANY_ID AS P_SYSTEM_COMPANY_ID, A.hand_written as p_hand_written, A.doc_date as p_doc_date ,A.card_code as p_card_code");
                    builder.Append(" FROM " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT A ");
                    builder.Append(" INNER JOIN " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_X_DEPOSIT E ON E.DOC_ENTRY = A.DOC_ENTRY ");
                    builder.Append(" INNER JOIN " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_INVOICE F ON E.INV_DOC_NUM = F.DOC_NUM AND E.INV_SERIE = F.SERIES ");
                    builder.Append(" INNER JOIN [" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].[" + ConfigurationManager.AppSettings["DIdbName"] + "].dbo.OINV O ON F.VM_REFERENCE = O.DocEntry ");
                    builder.Append(" WHERE A.ESFA_STATUS = 0 AND F.ESFA_STATUS = 1 AND o.DocStatus = 'O' ");
                    builder.Append(" AND E.INV_SERIE <> 'ENTREGA_ESFA'");
                    builder.Append(" UNION ALL ");
                    builder.Append(" SELECT E.*, E.INV_DOC_NUM AS VM_REFERENCE, A.ESFA_STATUS as p_ESFA_STATUS, A.DOC_ENTRY AS P_DOC_ENTRY, A.SYSTEM_COMPANY_ID AS P_SYSTEM_COMPANY_ID, A.hand_written as p_hand_written, A.doc_date as p_doc_date ,A.card_code as p_card_code");
                    builder.Append(" FROM " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT A ");
                    builder.Append(" INNER JOIN " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_X_DEPOSIT E ON E.DOC_ENTRY = A.DOC_ENTRY ");
                    builder.Append(" INNER JOIN [" + ConfigurationManager.AppSettings["SAPLinkServer"] + "].[" + ConfigurationManager.AppSettings["DIdbName"] + "].dbo.OINV O ON E.INV_DOC_NUM = O.DocEntry ");
                    builder.Append(" WHERE A.ESFA_STATUS = 0 AND O.DocStatus = 'O' ");
                    builder.Append(" AND E.INV_SERIE = 'ENTREGA_ESFA'");
                    cls_helper.MyLog.Log("GetPaymentDepositsInst2LinkS|" + builder.ToString());
                    set.Tables.Add(this.DBManager.GetDatatable(builder.ToString(), false, "t_payment_deposits", -1));
                }
                else
                {
                    builder.Append(" SELECT E.*, F.VM_REFERENCE, A.ESFA_STATUS as p_ESFA_STATUS, A.DOC_ENTRY AS P_DOC_ENTRY, A.SYSTEM_COMPANY_ID AS P_SYSTEM_COMPANY_ID, A.hand_written as p_hand_written, A.doc_date as p_doc_date ,A.card_code as p_card_code");
                    builder.Append(" FROM " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT A ");
                    builder.Append(" INNER JOIN " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_X_DEPOSIT E ON E.DOC_ENTRY = A.DOC_ENTRY ");
                    builder.Append(" INNER JOIN " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_INVOICE F ON E.INV_DOC_NUM = F.DOC_NUM AND E.INV_SERIE = F.SERIES ");
                    builder.Append(" INNER JOIN " + ConfigurationManager.AppSettings["DIdbName"] + ".dbo.OINV O ON F.VM_REFERENCE = O.DocEntry ");
                    builder.Append(" WHERE A.ESFA_STATUS = 0 AND F.ESFA_STATUS = 1 AND O.DocStatus = 'O' ");
                    builder.Append(" AND E.INV_SERIE <> 'ENTREGA_ESFA'");
                    builder.Append(" UNION ALL ");
                    builder.Append(" SELECT E.*, E.INV_DOC_NUM AS VM_REFERENCE, A.ESFA_STATUS as p_ESFA_STATUS, A.DOC_ENTRY AS P_DOC_ENTRY, A.SYSTEM_COMPANY_ID AS P_SYSTEM_COMPANY_ID, A.hand_written as p_hand_written, A.doc_date as p_doc_date ,A.card_code as p_card_code");
                    builder.Append(" FROM " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT A ");
                    builder.Append(" INNER JOIN " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_PAYMENT_X_DEPOSIT E ON E.DOC_ENTRY = A.DOC_ENTRY ");
                    builder.Append(" INNER JOIN " + ConfigurationManager.AppSettings["DIdbName"] + ".dbo.OINV O ON E.INV_DOC_NUM = O.DocEntry ");
                    builder.Append(" WHERE A.ESFA_STATUS = 0 AND O.DocStatus = 'O' ");
                    builder.Append(" AND E.INV_SERIE = 'ENTREGA_ESFA'");
                    cls_helper.MyLog.Log("GetPaymentDepositsInst2|" + builder.ToString());
                    set.Tables.Add(this.DBManager.GetDatatable(builder.ToString(), false, "t_payment_deposits", -1));
                }
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "GetDepositsInst");
                set = null;
            }
            return set;
        }

        public DataSet GetPendingDepositsInst()
        {
            StringBuilder builder = new StringBuilder();
            DataSet set = new DataSet();
            try
            {
                builder.Append(" select DISTINCT A.* , B.GLAccount, C.Vendedor_id ");
                builder.Append(" from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_BANK_DEPOSIT A, ");
                builder.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_account B, ");
                builder.Append(" " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_user C ");
                builder.Append(" where ESFA_STATUS = '0' ");
                builder.Append(" AND A.ACCOUNT_NUM = B.account_id ");
                builder.Append(" AND A.user_id = C.user_id ");
                cls_helper.MyLog.Log("GetPendingDepositsInst|" + builder.ToString());
                set.Tables.Add(this.DBManager.GetDatatable(builder.ToString(), false, "t_bank_deposit", -1));
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "GetPendingDepositsInst");
                set = null;
            }
            return set;
        }

        internal string SyncDepositsInst()
        {
            string result;
            StringBuilder builder = new StringBuilder();
            try
            {
                DataSet depositsInst = this.GetDepositsInst();
                if ((depositsInst != null) && (depositsInst.Tables["t_payment_deposits"].Rows.Count > 0))
                {
                    base.WriteToUi("Total de Depositos (SyncDepositsInst) " + depositsInst.Tables["t_payment_deposits"].Rows.Count.ToString());
                    foreach (DataRow paymentDeposit in depositsInst.Tables["t_payment_deposits"].Rows)
                    {
                        if (paymentDeposit["p_ESFA_STATUS"].ToString() == "0")
                        {
                            result = this.SendPaymentDepositInst(paymentDeposit, paymentDeposit, paymentDeposit["DEPOSIT_NUM"].ToString());
                            cls_helper.MyLog.Log(result);
                            if (result.Substring(0, 3) == "[0]")
                            {
                                builder.Length = 0;
                                builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                builder.Append(" SET esfa_status = '1', ");
                                builder.Append(" vm_reference = '" + result.Split(new char[] { '|' })[1].Trim().Replace("'", "''") + "' ");
                                builder.Append(" WHERE DOC_ENTRY = '" + Convert.ToString(paymentDeposit["P_DOC_ENTRY"]).Replace("'", "''") + "'");
                                builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(paymentDeposit["P_SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                                cls_helper.MyLog.Log(builder.ToString());
                                this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                                result = "[0] Pago sincronizado exitosamente ";
                            }
                            else
                            {
                                builder.Length = 0;
                                builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                builder.Append(" SET esfa_status = '-', ");
                                builder.Append(" error_code = '1', ");
                                builder.Append(" error_description = '" + Strings.Mid(result.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                builder.Append(" WHERE DOC_ENTRY = '" + Convert.ToString(paymentDeposit["P_DOC_ENTRY"]).Replace("'", "''") + "'");
                                builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(paymentDeposit["P_SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                                cls_helper.MyLog.Log(builder.ToString());
                                this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                                result = "[1] Error en pago con deposito";
                            }
                            base.WriteToUi(result);
                        }
                    }
                }
                else
                {
                    cls_helper.MyLog.Log("No hay depósitos que realizar");
                }
                result = "[0] Sincronizacion de pagos con depositos finalizado";
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "SyncDepositsInst");
                result = "[1] " + ex.Message;
            }
            return result;
        }

        internal string SyncPaymentsDepInst()
        {
            string result;
            StringBuilder builder = new StringBuilder();
            try
            {
                DataSet pendingDepositsInst = this.GetPendingDepositsInst();
                if ((pendingDepositsInst != null) && (pendingDepositsInst.Tables["t_bank_deposit"].Rows.Count > 0))
                {
                    base.WriteToUi("Total de Depositos " + pendingDepositsInst.Tables["t_bank_deposit"].Rows.Count.ToString());
                    foreach (DataRow deposit in pendingDepositsInst.Tables["t_bank_deposit"].Rows)
                    {
                        bool allSent = true;
                        DataSet pendingPaymentsInst = this.GetPendingPaymentsInst(deposit["serie_id"].ToString(), deposit["doc_num"].ToString(), deposit["system_company_id"].ToString());
                        if ((pendingPaymentsInst != null) && (pendingPaymentsInst.Tables["t_payment"].Rows.Count > 0))
                        {
                            base.WriteToUi("Total de pagos en depósito " + deposit["serie_id"] + "-" + deposit["doc_num"] + " " + pendingPaymentsInst.Tables["t_payment"].Rows.Count.ToString());
                            foreach (DataRow row in pendingPaymentsInst.Tables["t_payment"].Rows)
                            {
                                DataSet paymentInvoicesInst = this.GetPaymentInvoicesInst(Conversions.ToString(row["DOC_ENTRY"]), Conversions.ToString(row["SYSTEM_COMPANY_ID"]));
                                DataSet paymentChecksInst = this.GetPaymentChecksInst(Conversions.ToString(row["DOC_ENTRY"]), Conversions.ToString(row["SYSTEM_COMPANY_ID"]));
                                DataSet paymentDepositsInst = this.GetPaymentDepositsInst(Conversions.ToString(row["doc_entry"]), Conversions.ToString(row["system_company_id"]));
                                bool notInSap = false;
                                if (paymentChecksInst.Tables["t_payment_checks"] != null)
                                {
                                    if (paymentChecksInst.Tables["t_payment_checks"].Rows.Count > 0)
                                    {
                                        int lastRow = paymentChecksInst.Tables["t_payment_checks"].Rows.Count - 1;
                                        int i = 0;
                                        while (i <= lastRow)
                                        {
                                            if (Information.IsDBNull(paymentChecksInst.Tables["t_payment_checks"].Rows[i]["VM_REFERENCE"]))
                                            {
                                                base.WriteToUi("Factura no ha sido trasladada a SAP: DOC_ENTRY: " + row["DOC_ENTRY"]);
                                                notInSap = true;
                                                break;
                                            }
                                            i++;
                                        }
                                    }
                                }
                                if (notInSap)
                                {
                                    allSent = false;
                                    continue;
                                }
                                if (paymentDepositsInst.Tables["t_payment_deposits"] != null)
                                {
                                    if (paymentDepositsInst.Tables["t_payment_deposits"].Rows.Count > 0)
                                    {
                                        int lastRow = paymentDepositsInst.Tables["t_payment_deposits"].Rows.Count - 1;
                                        int i = 0;
                                        while (i <= lastRow)
                                        {
                                            if (Information.IsDBNull(paymentDepositsInst.Tables["t_payment_deposits"].Rows[i]["VM_REFERENCE"]))
                                            {
                                                base.WriteToUi("Factura no ha sido trasladada a SAP: DOC_ENTRY: " + row["DOC_ENTRY"]);
                                                notInSap = true;
                                                break;
                                            }
                                            i++;
                                        }
                                    }
                                }
                                if (notInSap)
                                {
                                    allSent = false;
                                    continue;
                                }
                                if (paymentInvoicesInst.Tables["t_payment_invoices"] != null)
                                {
                                    if (paymentInvoicesInst.Tables["t_payment_invoices"].Rows.Count > 0)
                                    {
                                        int lastRow = paymentInvoicesInst.Tables["t_payment_invoices"].Rows.Count - 1;
                                        int i = 0;
                                        while (i <= lastRow)
                                        {
                                            if (Information.IsDBNull(paymentInvoicesInst.Tables["t_payment_invoices"].Rows[i]["VM_REFERENCE"]))
                                            {
                                                base.WriteToUi("Factura no ha sido trasladada a SAP: DOC_ENTRY: " + row["DOC_ENTRY"]);
                                                notInSap = true;
                                                break;
                                            }
                                            i++;
                                        }
                                    }
                                }
                                if (notInSap)
                                {
                                    allSent = false;
                                    continue;
                                }
                                result = this.SendPaymentInst(row, paymentInvoicesInst.Tables["t_payment_invoices"], paymentChecksInst.Tables["t_payment_checks"], paymentDepositsInst.Tables["t_payment_deposits"], deposit["GLAccount"].ToString(), deposit["bank_id"].ToString() + " " + deposit["account_num"] + " " + deposit["receipt_num"], deposit["receipt_num"].ToString());
                                cls_helper.MyLog.Log(result);
                                if (result.Contains("[ORCT.Series]"))
                                {
                                    Thread.Sleep(500);
                                    result = this.SendPaymentInst(row, paymentInvoicesInst.Tables["t_payment_invoices"], paymentChecksInst.Tables["t_payment_checks"], paymentDepositsInst.Tables["t_payment_deposits"], deposit["GLAccount"].ToString(), deposit["bank_id"].ToString() + " " + deposit["account_num"] + " " + deposit["receipt_num"], deposit["receipt_num"].ToString());
                                }
                                if (result.Substring(0, 3) == "[0]")
                                {
                                    builder.Length = 0;
                                    builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                    builder.Append(" SET esfa_status = '1', ");
                                    builder.Append(" vm_reference = '" + result.Split(new char[] { '|' })[1].Trim().Replace("'", "''") + "' ");
                                    builder.Append(" WHERE DOC_ENTRY = '" + Convert.ToString(row["DOC_ENTRY"]).Replace("'", "''") + "'");
                                    builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(row["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                                    cls_helper.MyLog.Log(builder.ToString());
                                    this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                                    result = "[0] Pago sincronizado exitosamente ";
                                }
                                else
                                {
                                    builder.Length = 0;
                                    builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                    builder.Append(" SET esfa_status = '-', ");
                                    builder.Append(" error_code = '1', ");
                                    builder.Append(" error_description = '" + Strings.Mid(result.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                    builder.Append(" WHERE DOC_ENTRY = '" + Convert.ToString(row["DOC_ENTRY"]).Replace("'", "''") + "'");
                                    builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(row["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                                    cls_helper.MyLog.Log(builder.ToString());
                                    this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                                    result = "[1] Error en pago ";
                                    allSent = false;
                                }
                                base.WriteToUi(result);
                            }
                        }
                        if (!allSent)
                        {
                            continue;
                        }
                        string comments = "";
                        if (ConfigurationManager.AppSettings["PostDeposit"] == "1")
                        {
                            if (Convert.ToDecimal(deposit["CASH_SUM"]) > 0)
                            {
                                comments = "DEP_EF|" + this.DoDepositCash(deposit);
                            }
                            if (Convert.ToDecimal(deposit["CHECK_SUM"]) > 0)
                            {
                                comments += " DEP_CHK|" + this.DoDepositCheck(deposit);
                            }
                        }
                        else
                        {
                            comments = "SIN_DEP|NA";
                        }
                        builder.Length = 0;
                        builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_bank_deposit ");
                        builder.Append(" SET esfa_status = '2' ");
                        builder.Append(" ,comments = '" + Strings.Mid(comments, 1, 100).Replace("'", "''") + "' ");
                        builder.Append(" WHERE SERIE_ID = '" + Convert.ToString(deposit["SERIE_ID"]).Replace("'", "''") + "'");
                        builder.Append(" AND DOC_NUM = '" + Convert.ToString(deposit["DOC_NUM"]).Replace("'", "''") + "'");
                        builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(deposit["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                        base.WriteToUi("Depósito totalmente procesado " + deposit["serie_id"] + "-" + deposit["doc_num"]);
                        this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                    }
                }
                else
                {
                    cls_helper.MyLog.Log("No hay depósitos que realizar");
                }
                result = "[0] Sincronizacion de pagos finalizado";
            }
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "syncPayments");
                result = "[1] " + ex.Message;
            }
            return result;
        }
    }
}
