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
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                Exception ex = exception1;
                cls_helper.MyLog.LogError(ex, "GetDepositsInst");
                set = null;
                ProjectData.ClearProjectError();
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
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                Exception ex = exception1;
                cls_helper.MyLog.LogError(ex, "GetPendingDepositsInst");
                set = null;
                ProjectData.ClearProjectError();
            }
            return set;
        }

        internal string SyncDepositsInst()
        {
            string str;
            StringBuilder builder = new StringBuilder();
            try
            {
                DataSet depositsInst = this.GetDepositsInst();
                if ((depositsInst != null) && (depositsInst.Tables["t_payment_deposits"].Rows.Count > 0))
                {
                    base.WriteToUi("Total de Depositos (SyncDepositsInst) " + depositsInst.Tables["t_payment_deposits"].Rows.Count.ToString());
                    foreach (object obj2 in depositsInst.Tables["t_payment_deposits"].Rows)
                    {
                        if (NewLateBinding.LateGet(obj2, null, "item", new object[] { "p_ESFA_STATUS" }, null, null, null).ToString() == "0")
                        {
                            str = this.SendPaymentDepositInst((DataRow)obj2, (DataRow)obj2, NewLateBinding.LateIndexGet(obj2, new object[] { "DEPOSIT_NUM" }, null).ToString());
                            cls_helper.MyLog.Log(str);
                            if (Operators.CompareString(str.Substring(0, 3), "[0]", false) == 0)
                            {
                                builder.Length = 0;
                                builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                builder.Append(" SET esfa_status = '1', ");
                                builder.Append(" vm_reference = '" + str.Split(new char[] { '|' })[1].Trim().Replace("'", "''") + "' ");
                                builder.Append(" WHERE DOC_ENTRY = '" + Convert.ToString(NewLateBinding.LateGet(obj2, null, "Item", new object[] { "P_DOC_ENTRY" }, null, null, null)).Replace("'", "''") + "'");
                                builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(NewLateBinding.LateGet(obj2, null, "Item", new object[] { "P_SYSTEM_COMPANY_ID" }, null, null, null)).Replace("'", "''") + "'");
                                cls_helper.MyLog.Log(builder.ToString());
                                this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                                str = "[0] Pago sincronizado exitosamente ";
                            }
                            else
                            {
                                builder.Length = 0;
                                builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                builder.Append(" SET esfa_status = '-', ");
                                builder.Append(" error_code = '1', ");
                                builder.Append(" error_description = '" + Strings.Mid(str.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                builder.Append(" WHERE DOC_ENTRY = '" + Convert.ToString(NewLateBinding.LateGet(obj2, null, "Item", new object[] { "P_DOC_ENTRY" }, null, null, null)).Replace("'", "''") + "'");
                                builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(NewLateBinding.LateGet(obj2, null, "Item", new object[] { "P_SYSTEM_COMPANY_ID" }, null, null, null)).Replace("'", "''") + "'");
                                cls_helper.MyLog.Log(builder.ToString());
                                this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                                str = "[1] Error en pago con deposito";
                            }
                            base.WriteToUi(str);
                        }
                    }
                }
                else
                {
                    cls_helper.MyLog.Log("No hay depósitos que realizar");
                }
                str = "[0] Sincronizacion de pagos con depositos finalizado";
            }
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                Exception ex = exception1;
                cls_helper.MyLog.LogError(ex, "SyncDepositsInst");
                str = "[1] " + ex.Message;
                ProjectData.ClearProjectError();
            }
            return str;
        }

        internal string SyncPaymentsDepInst()
        {
            string str;
            StringBuilder builder = new StringBuilder();
            try
            {
                DataSet pendingDepositsInst = this.GetPendingDepositsInst();
                if ((pendingDepositsInst != null) && (pendingDepositsInst.Tables["t_bank_deposit"].Rows.Count > 0))
                {
                    base.WriteToUi("Total de Depositos " + pendingDepositsInst.Tables["t_bank_deposit"].Rows.Count.ToString());
                    foreach (object obj2 in pendingDepositsInst.Tables["t_bank_deposit"].Rows)
                    {
                        bool allSent = true;
                        DataSet pendingPaymentsInst = this.GetPendingPaymentsInst(NewLateBinding.LateIndexGet(obj2, new object[] { "serie_id" }, null).ToString(), NewLateBinding.LateIndexGet(obj2, new object[] { "doc_num" }, null).ToString(), NewLateBinding.LateIndexGet(obj2, new object[] { "system_company_id" }, null).ToString());
                        if ((pendingPaymentsInst != null) && (pendingPaymentsInst.Tables["t_payment"].Rows.Count > 0))
                        {
                            base.WriteToUi(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("Total de pagos en depósito ", NewLateBinding.LateIndexGet(obj2, new object[] { "serie_id" }, null)), "-"), NewLateBinding.LateIndexGet(obj2, new object[] { "doc_num" }, null)), " "), pendingPaymentsInst.Tables["t_payment"].Rows.Count.ToString())));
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
                                        int num3 = paymentChecksInst.Tables["t_payment_checks"].Rows.Count - 1;
                                        int num2 = 0;
                                        while (num2 <= num3)
                                        {
                                            if (Information.IsDBNull(paymentChecksInst.Tables["t_payment_checks"].Rows[num2]["VM_REFERENCE"]))
                                            {
                                                base.WriteToUi(Conversions.ToString(Operators.ConcatenateObject("Factura no ha sido trasladada a SAP: DOC_ENTRY: ", row["DOC_ENTRY"])));
                                                notInSap = true;
                                                break;
                                            }
                                            num2++;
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
                                        int num5 = paymentDepositsInst.Tables["t_payment_deposits"].Rows.Count - 1;
                                        int num4 = 0;
                                        while (num4 <= num5)
                                        {
                                            if (Information.IsDBNull(paymentDepositsInst.Tables["t_payment_deposits"].Rows[num4]["VM_REFERENCE"]))
                                            {
                                                base.WriteToUi(Conversions.ToString(Operators.ConcatenateObject("Factura no ha sido trasladada a SAP: DOC_ENTRY: ", row["DOC_ENTRY"])));
                                                notInSap = true;
                                                break;
                                            }
                                            num4++;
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
                                        int num7 = paymentInvoicesInst.Tables["t_payment_invoices"].Rows.Count - 1;
                                        int num6 = 0;
                                        while (num6 <= num7)
                                        {
                                            if (Information.IsDBNull(paymentInvoicesInst.Tables["t_payment_invoices"].Rows[num6]["VM_REFERENCE"]))
                                            {
                                                base.WriteToUi(Conversions.ToString(Operators.ConcatenateObject("Factura no ha sido trasladada a SAP: DOC_ENTRY: ", row["DOC_ENTRY"])));
                                                notInSap = true;
                                                break;
                                            }
                                            num6++;
                                        }
                                    }
                                }
                                if (notInSap)
                                {
                                    allSent = false;
                                    continue;
                                }
                                str = this.SendPaymentInst(row, paymentInvoicesInst.Tables["t_payment_invoices"], paymentChecksInst.Tables["t_payment_checks"], paymentDepositsInst.Tables["t_payment_deposits"], NewLateBinding.LateIndexGet(obj2, new object[] { "GLAccount" }, null).ToString(), NewLateBinding.LateIndexGet(obj2, new object[] { "bank_id" }, null).ToString() + " " + NewLateBinding.LateIndexGet(obj2, new object[] { "account_num" }, null) + " " + NewLateBinding.LateIndexGet(obj2, new object[] { "receipt_num" }, null), NewLateBinding.LateIndexGet(obj2, new object[] { "receipt_num" }, null).ToString());
                                cls_helper.MyLog.Log(str);
                                if (str.Contains("[ORCT.Series]"))
                                {
                                    Thread.Sleep(500);
                                    str = this.SendPaymentInst(row, paymentInvoicesInst.Tables["t_payment_invoices"], paymentChecksInst.Tables["t_payment_checks"], paymentDepositsInst.Tables["t_payment_deposits"], NewLateBinding.LateIndexGet(obj2, new object[] { "GLAccount" }, null).ToString(), NewLateBinding.LateIndexGet(obj2, new object[] { "bank_id" }, null).ToString() + " " + NewLateBinding.LateIndexGet(obj2, new object[] { "account_num" }, null) + " " + NewLateBinding.LateIndexGet(obj2, new object[] { "receipt_num" }, null), NewLateBinding.LateIndexGet(obj2, new object[] { "receipt_num" }, null).ToString());
                                }
                                if (Operators.CompareString(str.Substring(0, 3), "[0]", false) == 0)
                                {
                                    builder.Length = 0;
                                    builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                    builder.Append(" SET esfa_status = '1', ");
                                    builder.Append(" vm_reference = '" + str.Split(new char[] { '|' })[1].Trim().Replace("'", "''") + "' ");
                                    builder.Append(" WHERE DOC_ENTRY = '" + Convert.ToString(row["DOC_ENTRY"]).Replace("'", "''") + "'");
                                    builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(row["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                                    cls_helper.MyLog.Log(builder.ToString());
                                    this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                                    str = "[0] Pago sincronizado exitosamente ";
                                }
                                else
                                {
                                    builder.Length = 0;
                                    builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment ");
                                    builder.Append(" SET esfa_status = '-', ");
                                    builder.Append(" error_code = '1', ");
                                    builder.Append(" error_description = '" + Strings.Mid(str.Substring(3).Trim().Replace("'", ""), 1, 100) + "' ");
                                    builder.Append(" WHERE DOC_ENTRY = '" + Convert.ToString(row["DOC_ENTRY"]).Replace("'", "''") + "'");
                                    builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(row["SYSTEM_COMPANY_ID"]).Replace("'", "''") + "'");
                                    cls_helper.MyLog.Log(builder.ToString());
                                    this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                                    str = "[1] Error en pago ";
                                    allSent = false;
                                }
                                base.WriteToUi(str);
                            }
                        }
                        if (!allSent)
                        {
                            continue;
                        }
                        string str2 = "";
                        if (Operators.CompareString(ConfigurationManager.AppSettings["PostDeposit"], "1", false) == 0)
                        {
                            if (Operators.ConditionalCompareObjectGreater(NewLateBinding.LateIndexGet(obj2, new object[] { "CASH_SUM" }, null), 0, false))
                            {
                                str2 = "DEP_EF|" + this.DoDepositCash((DataRow)obj2);
                            }
                            if (Operators.ConditionalCompareObjectGreater(NewLateBinding.LateIndexGet(obj2, new object[] { "CHECK_SUM" }, null), 0, false))
                            {
                                str2 += " DEP_CHK|" + this.DoDepositCheck((DataRow)obj2);
                            }
                        }
                        else
                        {
                            str2 = "SIN_DEP|NA";
                        }
                        builder.Length = 0;
                        builder.Append(" UPDATE " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_bank_deposit ");
                        builder.Append(" SET esfa_status = '2' ");
                        builder.Append(" ,comments = '" + Strings.Mid(str2, 1, 100).Replace("'", "''") + "' ");
                        builder.Append(" WHERE SERIE_ID = '" + Convert.ToString(NewLateBinding.LateIndexGet(obj2, new object[] { "SERIE_ID" }, null)).Replace("'", "''") + "'");
                        builder.Append(" AND DOC_NUM = '" + Convert.ToString(NewLateBinding.LateIndexGet(obj2, new object[] { "DOC_NUM" }, null)).Replace("'", "''") + "'");
                        builder.Append(" AND SYSTEM_COMPANY_ID = '" + Convert.ToString(NewLateBinding.LateIndexGet(obj2, new object[] { "SYSTEM_COMPANY_ID" }, null)).Replace("'", "''") + "'");
                        base.WriteToUi(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("Depósito totalmente procesado ", NewLateBinding.LateIndexGet(obj2, new object[] { "serie_id" }, null)), "-"), NewLateBinding.LateIndexGet(obj2, new object[] { "doc_num" }, null))));
                        this.DBManager.ExecuteNonQuery(builder.ToString(), -1);
                    }
                }
                else
                {
                    cls_helper.MyLog.Log("No hay depósitos que realizar");
                }
                str = "[0] Sincronizacion de pagos finalizado";
            }
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                Exception ex = exception1;
                cls_helper.MyLog.LogError(ex, "syncPayments");
                str = "[1] " + ex.Message;
                ProjectData.ClearProjectError();
            }
            return str;
        }
    }
}
