using System;
using cBase;
using System.Data;
using System.Configuration;
using SAPbobsCOM;

namespace SAPB1Jaltatia
{
    public partial class Sapb1 : BaseImplementation
    {

        public override string SendPayment(DataRow thePayment, DataTable thePaymentCash, DataTable thePaymentChecks, DataTable thePaymentDeposits, string glAccount, string comments, string depositBol)
        {
            string result = "";
            _startTime = System.DateTime.Now;

            //Precisión
            int precision = Convert.ToInt32(ConfigurationManager.AppSettings["PymtPrecision"]);

            try
            {  
               
                if (_erpConn.Connected)
                {

                    Payments oPayment;
                    oPayment = (Payments)_erpConn.GetBusinessObject(BoObjectTypes.oIncomingPayments);
                    oPayment.DocType = BoRcptTypes.rCustomer;


                    if (Convert.ToString(thePayment["hand_written"]) == "Y")
                        oPayment.HandWritten = BoYesNoEnum.tYES;
                    else
                        oPayment.HandWritten = BoYesNoEnum.tNO;

                    oPayment.DocDate = Convert.ToDateTime(thePayment["doc_date"]);
                    oPayment.DueDate = Convert.ToDateTime(thePayment["doc_date"]);
                    oPayment.CardCode = thePayment["card_code"].ToString().Trim();
                    oPayment.PayToCode = "FACTURACION";


                    //Efecticvo"
                    if (thePaymentCash != null)
                    {
                        if (thePaymentCash.Rows.Count > 0)
                        {
                            cls_helper.MyLog.Log("CashPayments " + thePaymentCash.Rows.Count.ToString());
                            int i = 0;



                            oPayment.CashAccount = glAccount;
                                oPayment.CashSum = 0;

                                oPayment.Remarks = thePaymentCash.Rows[0]["DEP_SERIE"] + "|" + thePaymentCash.Rows[i]["DEP_DOC_NUM"];
                                oPayment.JournalRemarks = comments;
                                oPayment.Reference1 = Microsoft.VisualBasic.Strings.Mid(depositBol, 1, 8);
                                oPayment.CounterReference = Microsoft.VisualBasic.Strings.Mid(depositBol, 1, 8);

                                for (i = 0; i <= thePaymentCash.Rows.Count - 1; i++)
                                {

                                    if (i > 0)
                                    {
                                        oPayment.Invoices.Add();
                                        oPayment.Invoices.SetCurrentLine(i);
                                    }

                                    oPayment.CashSum += Math.Round(Convert.ToDouble(thePaymentCash.Rows[i]["sum_applied"]), precision);


                                    oPayment.Invoices.DocEntry = Convert.ToInt32(thePaymentCash.Rows[i]["VM_REFERENCE"]);
                                    oPayment.Invoices.SumApplied = Math.Round(Convert.ToDouble(thePaymentCash.Rows[i]["sum_applied"]), (precision));


                                }
                        } //If thePaymentCash.Rows.Count > 0 Then
                    } //If thePaymentCash IsNot Nothing Then



                    //Cheques
                    if (thePaymentChecks != null)
                    {
                        if (thePaymentChecks.Rows.Count > 0)
                        {
                            cls_helper.MyLog.Log("CheckPayments " + thePaymentChecks.Rows.Count.ToString());
                            for (int i = 0; i <= thePaymentChecks.Rows.Count - 1; i++)
                            {
                                if (i > 0)
                                    oPayment.Checks.Add();
                                oPayment.Checks.CheckSum = Math.Round(Convert.ToDouble(thePaymentChecks.Rows[i]["sum_applied"]), precision);
                            }
                        } //If thePaymentChecks.Rows.Count > 0 Then
                    } //If thePaymentChecks IsNot Nothing Then


                    //Depósitos
                    if (thePaymentDeposits != null)
                    {
                        if (thePaymentDeposits.Rows.Count > 0)
                        {
                            cls_helper.MyLog.Log("DepositPayments " + thePaymentDeposits.Rows.Count.ToString());
                            int i = 0;
                            int cashLines = (thePaymentCash != null) ? thePaymentCash.Rows.Count : 0;
                            


                                oPayment.CashAccount = glAccount;
                                if (cashLines == 0)
                                    oPayment.CashSum = 0;

                                oPayment.Remarks = thePaymentDeposits.Rows[i]["DEP_SERIE"] + "|" + thePaymentDeposits.Rows[i]["DEP_DOC_NUM"];
                                oPayment.JournalRemarks = comments;
                                oPayment.Reference1 = Microsoft.VisualBasic.Strings.Mid(depositBol, 1, 8);
                                oPayment.CounterReference = Microsoft.VisualBasic.Strings.Mid(depositBol, 1, 8);

                                for (i = 0; i <= thePaymentDeposits.Rows.Count - 1; i++)
                                {

                                    if (cashLines + i > 0)
                                    {
                                        oPayment.Invoices.Add();
                                        oPayment.Invoices.SetCurrentLine(cashLines + i);
                                    }

                                    oPayment.CashSum += Math.Round(Convert.ToDouble(thePaymentDeposits.Rows[i]["sum_applied"]), precision);


                                    oPayment.Invoices.DocEntry = Convert.ToInt32(thePaymentDeposits.Rows[i]["VM_REFERENCE"]);
                                    oPayment.Invoices.SumApplied = Math.Round(Convert.ToDouble(thePaymentDeposits.Rows[i]["sum_applied"]), (precision));

                                }

                        } //If thePaymentDeposits.Rows.Count > 0 Then
                    } //If thePaymentDeposits IsNot Nothing Then



                    _lRetCode = oPayment.Add();

                    if (_lRetCode != 0)
                    {
                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                        result = "[1] Error |" + _sErrMsg;
                    }
                    else
                    {
                        string newEntry = "";
                        _erpConn.GetNewObjectCode(out newEntry);
                        result = "[0] Pago enviado |" + newEntry;
                    }

                    cls_helper.MyLog.Log(result);

                } //If erpConn.Connected Then
            } //try
            catch (Exception ex)
            {
                cls_helper.MyLog.LogError(ex, "sendPayment");
                result = "[1] " + ex.Message;
            }



            _elapsedTime = System.DateTime.Now.Subtract(_startTime);

            WriteToUi(result + " | Tiempo Transcurrido (segundos) " + _elapsedTime.TotalSeconds.ToString());
            cls_helper.MyLog.Log(" elapsed time: " + _elapsedTime.TotalSeconds.ToString());

            return result;
        } //public override string sendPayment()


        private int getLanguage(string lang)
        {

            switch ((lang ?? "").ToUpper())
            {
                case "LN_ENGLISH":
                    return 3;
                case "LN_SPANISH":
                    return 23;
                case "LN_SPANISH_LA":
                    return 25;
                default:
                    return 3;

            }

        } //private int getLanguage(string lang)



        private int getDbType(string dbtype)
        {
            switch ((dbtype ?? "").ToUpper())
            {
                case "DST_MSSQL2014":
                    return 8;
                case "DST_MSSQL2012":
                    return 7;
                case "DST_MSSQL2008":
                    return 6;
                case "DST_MSSQL2005":
                    return 4;
                case "DST_MSSQL2019":
                    return 15;
                default:
                    return 6;

            }

        } // private int getDbType(string dbType)



        public override String ConnectErp()
        {

            string result = "[1] NO Conectado ";

            GetConnectionInfo();
            _erpConn.LicenseServer = _licServer;
            _erpConn.CompanyDB = _dbName;
            _erpConn.UserName = _userName;
            _erpConn.Password = _userPwd;
            _erpConn.language = (BoSuppLangs)getLanguage(_language);
            _erpConn.Server = _dbServer;
            _erpConn.DbServerType = (BoDataServerTypes)getDbType(_dbTypeStr);
            _erpConn.DbUserName = _dbUserName;
            _erpConn.DbPassword = _dbUserPwd;
            try
            {
                _erpConn.Connect();

                if (_erpConn.Connected)
                {
                    result = "[0] Conectado";
                    cls_helper.MyLog.Log("CONECTADO ");
                }
                else
                {
                    _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                    result = "[1] NO Conectado " + _sErrMsg;
                    cls_helper.MyLog.Log("ERROR CONECTANDO -" + _sErrMsg);
                }

            }
            catch (Exception ex)
            {

                result = "[1] NO Conectado " + ex.Message;

            }
            finally
            {
                WriteToUi(result);
            }

            return result;

        } //public override string connectErp()

        public override String DisconnectErp()
        {
            if (_erpConn.Connected)
                _erpConn.Disconnect();

            string result = "[0] Sap Disconnected";
            WriteToUi(result);

            return result;
        } //public override string disconnectErp()


        public override bool CheckConnection()
        {
            //Verifica la conexión
            bool result = false;

            try
            {
                BusinessPartners oBusinessPartners = (BusinessPartners)_erpConn.GetBusinessObject(BoObjectTypes.oBusinessPartners);
                bool retVal = oBusinessPartners.GetByKey(ConfigurationManager.AppSettings["CustomerForTransfers"]);

                if (retVal)
                    result = true;

            }
            catch (Exception)
            {
            }

            return result;
        } //public override bool CheckConnection()


        private void GetConnectionInfo()
        {
            _dbServer = ConfigurationManager.AppSettings["DIdbServer"];
            if (ConfigurationManager.AppSettings["DIdbName"].Contains("."))
                _dbName = ConfigurationManager.AppSettings["DIdbName"].Substring(ConfigurationManager.AppSettings["DIdbName"].LastIndexOf(".") + 1);
            else
                _dbName = ConfigurationManager.AppSettings["DIdbName"];

            _dbTypeStr = ConfigurationManager.AppSettings["DIdbTypeStr"];
            _dbUserName = ConfigurationManager.AppSettings["DIdbUserName"];
            _dbUserPwd = ConfigurationManager.AppSettings["DIdbUserPwd"];
            _userName = ConfigurationManager.AppSettings["DIuserName"];
            _userPwd = ConfigurationManager.AppSettings["DIuserPwd"];
            _language = ConfigurationManager.AppSettings["DIlanguage"];
            _licServer = ConfigurationManager.AppSettings["DIlicServer"];

        }


        private static string EscapeSqlValue(string value)
        {
            if (value == null)
                return null;

            return value.Replace("'", "''");
        }


        internal long GetSapSerie(string theRouteId, string theCompanyId)
        {
            long retVal;

            string sql = "SELECT sap_series_id  " +
                            " from " + ConfigurationManager.AppSettings["eSFAInterfaceDB"] + ".dbo.t_route_interface " +
                            " where route_id = '" + EscapeSqlValue(theRouteId) + "'  " +
                            "  and system_company_id = '" + EscapeSqlValue(theCompanyId) + "' ";

            retVal = Convert.ToInt64(GetSingleValue(sql));
            return retVal;
        } //GetSapSerie



        public override bool IsErpConnected()
        {
            if (_erpConn != null)
                return _erpConn.Connected;
            else
                return false;
        } //public override bool IsErpConnected()




        public override bool SomethingToDo(string whatToSync)
        {
            bool retVal = false;


            string sql;

            if (whatToSync.Contains("INV"))
            {
                sql = "select count(*) as total " +
                        " from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_invoice " +
                        " where esfa_status in (" + ConfigurationManager.AppSettings["PendingInvoices"] + ") ";

                if (GetSingleValue(sql) != "0")
                    retVal = true;
            }

            if (whatToSync.Contains("PYM"))
            {
                sql = "select count(*) as total " +
                        " from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_payment " +
                       " where esfa_status in ('7') ";

                if (GetSingleValue(sql) != "0")
                    retVal = true;

            }


            if (whatToSync.Contains("TI"))
            {
                retVal = true;
            }


            if (whatToSync.Contains("DEP"))
            {
                sql = "select count(*) as total " +
                "from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.T_BANK_DEPOSIT " +
                "where esfa_status = '1' ";

                if (GetSingleValue(sql) != "0")
                    retVal = true;
            }


            if (whatToSync.Contains("ORD"))
            {
                //Esta con dos status para asegurarnos de que este como un reg nuevo ESFA_STATUS_LOADED = L
                sql = "select COUNT(*) " +
                        "from " + ConfigurationManager.AppSettings["eSFADB"] + ".dbo.t_sale_order " +
                        "where esfa_status in ('L','P') ";

                cls_helper.MyLog.Log("SomethingToDo|" + sql.ToString());

                if (GetSingleValue(sql) != "0")
                    retVal = true;

            }

            return retVal;
        }

        internal string GetSapProject(string cardcode)
        {

            string retVal;

            string sql;

            sql = "SELECT u_codagencia  " +
                " from " + ConfigurationManager.AppSettings["DIdbName"] + ".dbo.ocrd " +
                " where cardcode = '" + EscapeSqlValue(cardcode) + "'";

            _startTime = System.DateTime.Now;
            retVal = GetSingleValue(sql);


            _elapsedTime = System.DateTime.Now.Subtract(_startTime);


            cls_helper.MyLog.Log("getSapProject|" + _elapsedTime.TotalSeconds.ToString() + "|" + sql);

            return retVal;
        }

        internal string GetSapWhs(string theRouteId, string theCompanyId)
        {
            string retVal;

            string sql = "SELECT sede_warehouse_id  " +
                            " from " + ConfigurationManager.AppSettings["eSFAInterfaceDB"] + ".dbo.t_route_interface " +
                            " where route_id = '" + EscapeSqlValue(theRouteId) + "'  " +
                            "  and system_company_id = '" + EscapeSqlValue(theCompanyId) + "' ";
            retVal = GetSingleValue(sql);

            return retVal;
        }


    }
}
