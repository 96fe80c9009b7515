using System;
using System.Data;
using System.Globalization;
using cBase;


namespace SAPB1Jaltatia {
    public partial class Sapb1: BaseImplementation {

        public override string SendInvoice(DataRow theInvoice,DataTable theInvoiceDetail) {
            string vResult = "";
            _startTime = DateTime.Now;
            try {
                if (_erpConn.Connected) {
                    string erpProjectCode = "";
                    SAPbobsCOM.Documents     vInvoice;
                    if (Convert.ToInt32(theInvoice["object_type"])==14) {
                         vInvoice = (SAPbobsCOM.Documents) _erpConn.GetBusinessObject(
                                                                    SAPbobsCOM.BoObjectTypes.oCreditNotes);
                    }
                    else {
                        vInvoice = (SAPbobsCOM.Documents) _erpConn.GetBusinessObject(
                                                                   SAPbobsCOM.BoObjectTypes.oInvoices);
                    }
                    
                    vInvoice.DocType = SAPbobsCOM.BoDocumentTypes.dDocument_Items;

                    if (Convert.ToString(theInvoice["hand_written"])=="Y") vInvoice.HandWritten = SAPbobsCOM.BoYesNoEnum.tYES;
                    else vInvoice.HandWritten = SAPbobsCOM.BoYesNoEnum.tNO;
                    
                    vInvoice.PaymentGroupCode = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CashGroupPaymetCode"]);
                    cls_helper.MyLog.Log("Convirtiendo a fecha doc_date :" +theInvoice["doc_date"].ToString() );
                    vInvoice.DocDate = DateTime.ParseExact(theInvoice["doc_date"].ToString(),
                                                           "dd/MM/yyyy",
                                                           CultureInfo.InvariantCulture,
                                                           DateTimeStyles.None);
                    cls_helper.MyLog.Log("Convirtiendo a fecha doc_due_date :" +theInvoice["doc_due_date"].ToString() );
                    vInvoice.DocDueDate = DateTime.ParseExact(theInvoice["doc_due_date"].ToString(),
                                                              "dd/MM/yyyy",
                                                              CultureInfo.InvariantCulture,
                                                              DateTimeStyles.None);
                    vInvoice.TaxDate = DateTime.ParseExact(theInvoice["doc_date"].ToString(),
                                                                         "dd/MM/yyyy",
                                                                         CultureInfo.InvariantCulture,
                                                                         DateTimeStyles.None);
                    vInvoice.UserFields.Fields.Item("U_SNNit").Value = theInvoice["NIT"];
                    vInvoice.UserFields.Fields.Item("U_SNNombre").Value = theInvoice["CARD_NAME"];
                    vInvoice.UserFields.Fields.Item("U_DoctoGenServ").Value = "N";
                    
                    var vTable = GetFelDocumentInvoice(theInvoice["doc_num"].ToString(),
                                                       Convert.ToString(theInvoice["series"]));

                    if (vTable.Tables["T_FEL"].Rows.Count > 0) {
                        try {
                            vInvoice.UserFields.Fields.Item("U_DoctoNo").Value = vTable.Tables["T_FEL"].Rows[0]["FEL_PREIMPRESO"];
                        }
                        catch (Exception) {
                            if (Convert.ToString(theInvoice["CANCELED"])=="Y") return "[1] Esta factura fue anulada";
                            return "[5] Esta factura no ha sido firmada en FEL";
                        }
                    }
                    else {
                        return "[5] Esta factura no tiene creada su documento FEL";
                    }

                    DataSet resdata =
                        GetFelResolutionData(Convert.ToString(vTable.Tables["T_FEL"].Rows[0]["SERIES"]));
                    if (resdata.Tables["FE_RES"].Rows.Count>0) {
                        vInvoice.UserFields.Fields.Item("U_FE_Establecimiento").Value = resdata.Tables["FE_RES"].Rows[0]["U_CodigoEst"];
                        vInvoice.UserFields.Fields.Item("U_FE_Status").Value = "02";
                        vInvoice.UserFields.Fields.Item("U_FE_Mensaje").Value = "Documento creado exitosamente | Respuesta XML Guatefacturas = " + vTable.Tables["T_FEL"].Rows[0]["ADENDA1"].ToString().Replace("&lt;","<").Replace("&gt;",">");
                        vInvoice.UserFields.Fields.Item("U_Direccion").Value = vTable.Tables["T_FEL"].Rows[0]["ADDRESS"];
                        vInvoice.UserFields.Fields.Item("U_Nombre").Value = vTable.Tables["T_FEL"].Rows[0]["CARD_NAME"];
                        vInvoice.UserFields.Fields.Item("U_FE_IDGFace").Value = vTable.Tables["T_FEL"].Rows[0]["FEL_AUT"];
                        vInvoice.UserFields.Fields.Item("U_DoctoSerie").Value = vTable.Tables["T_FEL"].Rows[0]["FEL_SERIE"];
                        vInvoice.UserFields.Fields.Item("U_DoctoFiscal").Value = "S";
                        vInvoice.UserFields.Fields.Item("U_FE_Res").Value = resdata.Tables["FE_RES"].Rows[0]["Code"];
                        vInvoice.NumAtCard   = vTable.Tables["T_FEL"].Rows[0]["FEL_SERIE"]+"-"+vTable.Tables["T_FEL"].Rows[0]["FEL_PREIMPRESO"];
                    }
                    
                    
                    vInvoice.UserFields.Fields.Item("U_DoctoNoAdmin").Value = theInvoice["doc_num"].ToString();
                    vInvoice.UserFields.Fields.Item("U_DoctoSerieAdmin").Value = theInvoice["series"].ToString();
                    
                    cls_helper.MyLog.Log("SendInvoice U_Garantia");
                    cls_helper.MyLog.Log(theInvoice["payment_method_id"].ToString());
                    vInvoice.UserFields.Fields.Item("U_Garantia").Value = theInvoice["payment_method_id"].ToString();
                    cls_helper.MyLog.Log("vInvoice.NumAtCard: " +  vInvoice.NumAtCard );
                    
                    cls_helper.MyLog.Log("Comentarios");
                    vInvoice.Comments =
                        theInvoice["comments"] + ", serie: " + theInvoice["series"] + ", numero: " +
                        theInvoice["doc_num"] + ", doc eSFA: "+ theInvoice["doc_entry"];
                    vInvoice.CardCode = Convert.ToString(theInvoice["card_code"]);
                    vInvoice.SalesPersonCode = Convert.ToInt32(theInvoice["slp_code"]);
                    
                    if (Convert.ToInt32(theInvoice["object_type"])==14) {
                        vInvoice.DocObjectCode = SAPbobsCOM.BoObjectTypes.oCreditNotes;
                        vInvoice.UserFields.Fields.Item("U_Reversion").Value = "ANULACION";
                        vInvoice.UserFields.Fields.Item("U_Motivo").Value = "10";
                        vInvoice.UserFields.Fields.Item("U_DoctoRefNo").Value = GetDocNum(Convert.ToString(theInvoice["VM_REFERENCE"]));
                        vInvoice.UserFields.Fields.Item("U_DoctoRef").Value = "00003";
                        vInvoice.UserFields.Fields.Item("U_FE_MP_Concepto").Value = "02";
                        vInvoice.UserFields.Fields.Item("U_FE_MP_DocVin").Value = GetDocNum(Convert.ToString(theInvoice["VM_REFERENCE"]));
                    }
                    
                    
                    vInvoice.DocTotal = Convert.ToDouble(theInvoice["doc_total"]) - Convert.ToDouble(theInvoice["disc_sum"]);

                    if (theInvoiceDetail.Rows.Count>0) {
                        for (int i = 0; i < theInvoiceDetail.Rows.Count; i++) {
                            if (i > 0) vInvoice.Lines.Add();
                            vInvoice.Lines.ItemCode    = Convert.ToString(theInvoiceDetail.Rows[i]["ITEM_CODE"]);
                            cls_helper.MyLog.Log("vInvoice.Lines.ItemCode: " + vInvoice.Lines.ItemCode);
                            vInvoice.Lines.Quantity    = Convert.ToDouble(theInvoiceDetail.Rows[i]["quantity"]);
                            cls_helper.MyLog.Log("vInvoice.Lines.Quantity: " + vInvoice.Lines.Quantity);
                            vInvoice.Lines.PriceAfterVAT = Convert.ToDouble(theInvoiceDetail.Rows[i]["BASE_QTY"]);
                            cls_helper.MyLog.Log("vInvoice.Lines.PriceAfterVAT: " + vInvoice.Lines.PriceAfterVAT);


                            var preciooriginal = Convert.ToDouble(theInvoiceDetail.Rows[i]["BASE_QTY"]) / 1.12;

                            cls_helper.MyLog.Log("precio original: " +  preciooriginal);


                            vInvoice.Lines.DiscountPercent = (100- (preciooriginal * 100)/vInvoice.Lines.UnitPrice);

                            cls_helper.MyLog.Log("Calculo de DiscountPercent: 100 -" +  preciooriginal + "* 100.0R / " + vInvoice.Lines.UnitPrice);

                            cls_helper.MyLog.Log("vInvoice.Lines.UnitPrice: " + vInvoice.Lines.UnitPrice);
                            cls_helper.MyLog.Log("vInvoice.Lines.DiscountPercent: " + vInvoice.Lines.DiscountPercent);



                            vInvoice.Lines.COGSCostingCode = GetItemCostAccountCode(Convert.ToString(theInvoiceDetail.Rows[i]["item_code"]) );
                            vInvoice.Lines.WarehouseCode   = Convert.ToString(theInvoiceDetail.Rows[i]["WHS_CODE"]) ;
                            vInvoice.Lines.UserFields.Fields.Item("U_Tipo").Value = "B";
                            vInvoice.Lines.TaxCode = System.Configuration.ConfigurationManager.AppSettings["erpTaxCode"];
                            vInvoice.Lines.WTLiable            = SAPbobsCOM.BoYesNoEnum.tYES;

                            cls_helper.MyLog.Log("vInvoice.Lines.UserFields.Fields.Item(U_PrecioBaseEsfa).Value: " + Math.Round(Convert.ToDouble(theInvoiceDetail.Rows[i]["PRICE"]),6,MidpointRounding.AwayFromZero));
                            vInvoice.Lines.UserFields.Fields.Item("U_PrecioBaseEsfa").Value = Math.Round(double.Parse(theInvoiceDetail.Rows[i]["PRICE"].ToString()),6,MidpointRounding.AwayFromZero);
                            if (erpProjectCode != "") vInvoice.Lines.ProjectCode = erpProjectCode;
                        }
                    }

                    vInvoice.DiscountPercent = 0;
                    cls_helper.MyLog.Log("vInvoice.DiscountPercent: " + vInvoice.DiscountPercent);
                    _lRetCode = vInvoice.Add();
                    if (_lRetCode != 0) {
                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                        vResult = "[1] Error |" + _sErrMsg;
                    }
                    else {
                        string newKey = "";
                        _erpConn.GetNewObjectCode(out newKey);
                        vResult = "[0] Factura enviada |" + newKey;
                    }
                    cls_helper.MyLog.Log(vResult);
                }
            }
            catch (Exception e) {
                cls_helper.MyLog.LogError(e, "sendInvoice");
                vResult = "[1] " + e.Message;
            }
            _elapsedTime = DateTime.Now.Subtract(_startTime);
            WriteToUi(vResult + " elapsed time: " + _elapsedTime.TotalSeconds.ToString() + " sec");
            cls_helper.MyLog.Log(" elapsed time: " + _elapsedTime.TotalSeconds.ToString());
            return vResult;
        }
        private String SendInvoiceCanceled(DataRow theInvoice,DataTable theInvoiceDetail) {
            string vResult = "";
            _startTime = DateTime.Now;
            try {
                if (_erpConn.Connected) {
                    string erpProjectCode = "";
                    SAPbobsCOM.Documents     vInvoice;
                    if (Convert.ToInt32(theInvoice["object_type"])==14) {
                        vInvoice = (SAPbobsCOM.Documents) _erpConn.GetBusinessObject(
                                                                    SAPbobsCOM.BoObjectTypes.oCreditNotes);
                    }
                    else {
                        vInvoice = (SAPbobsCOM.Documents) _erpConn.GetBusinessObject(
                                                                   SAPbobsCOM.BoObjectTypes.oInvoices);
                    }
                    
                    vInvoice.DocType = SAPbobsCOM.BoDocumentTypes.dDocument_Items;

                    if (Convert.ToString(theInvoice["hand_written"])=="Y") vInvoice.HandWritten = SAPbobsCOM.BoYesNoEnum.tYES;
                    else vInvoice.HandWritten = SAPbobsCOM.BoYesNoEnum.tNO;
                    vInvoice.PaymentGroupCode = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CreditGroupPaymetCode"]);
                    
                    cls_helper.MyLog.Log("Canceled Convirtiendo a fecha doc_date :" +theInvoice["doc_date"].ToString() );
                    vInvoice.DocDate = DateTime.ParseExact(theInvoice["doc_date"].ToString(),
                                                           "dd/MM/yyyy",
                                                           CultureInfo.InvariantCulture,
                                                           DateTimeStyles.None);
                    cls_helper.MyLog.Log("Canceled Convirtiendo a fecha doc_due_date :" +theInvoice["doc_due_date"].ToString() );
                    vInvoice.DocDueDate = DateTime.ParseExact(theInvoice["doc_due_date"].ToString(),
                                               "dd/MM/yyyy",
                                               CultureInfo.InvariantCulture,
                                               DateTimeStyles.None);
                    vInvoice.TaxDate = DateTime.ParseExact(theInvoice["doc_date"].ToString(),
                                                           "dd/MM/yyyy",
                                                           CultureInfo.InvariantCulture,
                                                           DateTimeStyles.None);
                    vInvoice.NumAtCard   = theInvoice["series"]+"-"+theInvoice["doc_num"];
                    vInvoice.UserFields.Fields.Item("U_SNNit").Value = theInvoice["NIT"];
                    vInvoice.UserFields.Fields.Item("U_SNNombre").Value = theInvoice["CARD_NAME"];
                    vInvoice.UserFields.Fields.Item("U_DoctoGenServ").Value = "N";
                    
                    
                    cls_helper.MyLog.Log("SendInvoiceCanceled U_Garantia");
                    cls_helper.MyLog.Log(theInvoice["payment_method_id"].ToString());
                    vInvoice.UserFields.Fields.Item("U_Garantia").Value = theInvoice["payment_method_id"].ToString();
                    
                    
                    vInvoice.UserFields.Fields.Item("U_FE_Res").Value = theInvoice["series"];
                    var vTable = GetFelDocumentInvoice(theInvoice["doc_num"].ToString(),
                                                       Convert.ToString(theInvoice["series"]));

                    if (vTable.Tables["T_FEL"].Rows.Count > 0) {
                        try {
                            vInvoice.UserFields.Fields.Item("U_DoctoNo").Value = vTable.Tables["T_FEL"].Rows[0]["FEL_PREIMPRESO"];
                        }
                        catch (Exception) {
                            if (Convert.ToString(theInvoice["CANCELED"])=="Y") return "[1] Esta factura fue anulada";
                            return "[1] Esta factura no ha sido firmada en FEL";
                        }
                    }
                    else {
                        return "[1] Esta factura no tiene creada su documento FEL";
                    }

                    DataSet resdata =
                        GetFelResolutionData(Convert.ToString(vTable.Tables["T_FEL"].Rows[0]["SERIES"]));
                    if (resdata.Tables["FE_RES"].Rows.Count>0) {
                        vInvoice.UserFields.Fields.Item("U_FE_Establecimiento").Value = resdata.Tables["FE_RES"].Rows[0]["U_CodigoEst"];
                        vInvoice.UserFields.Fields.Item("U_FE_Status").Value = "02";
                        vInvoice.UserFields.Fields.Item("U_FE_Mensaje").Value = "Documento creado exitosamente | Respuesta XML Guatefacturas = " + vTable.Tables["T_FEL"].Rows[0]["ADENDA1"].ToString().Replace("&lt;","<").Replace("&gt;",">");
                        vInvoice.UserFields.Fields.Item("U_Direccion").Value = vTable.Tables["T_FEL"].Rows[0]["ADDRESS"];
                        vInvoice.UserFields.Fields.Item("U_Nombre").Value = vTable.Tables["T_FEL"].Rows[0]["CARD_NAME"];
                        vInvoice.UserFields.Fields.Item("U_FE_IDGFace").Value = vTable.Tables["T_FEL"].Rows[0]["FEL_AUT"];
                        vInvoice.UserFields.Fields.Item("U_DoctoSerie").Value = vTable.Tables["T_FEL"].Rows[0]["FEL_SERIE"];
                        vInvoice.NumAtCard   = vTable.Tables["T_FEL"].Rows[0]["FEL_SERIE"]+"-"+vTable.Tables["T_FEL"].Rows[0]["FEL_PREIMPRESO"];
                    }
                    
                    
                    vInvoice.UserFields.Fields.Item("U_DoctoNoAdmin").Value = theInvoice["doc_num"].ToString();
                    vInvoice.UserFields.Fields.Item("U_DoctoSerieAdmin").Value = theInvoice["series"].ToString();
                    
                    vInvoice.Comments =
                        theInvoice["comments"] + ", serie: " + theInvoice["series"] + ", numero: " +
                        theInvoice["doc_num"] + ", doc eSFA: "+ theInvoice["doc_entry"];
                    vInvoice.CardCode = Convert.ToString(theInvoice["card_code"]);
                    vInvoice.SalesPersonCode = Convert.ToInt32(theInvoice["slp_code"]);
                    
                    if (Convert.ToInt32(theInvoice["object_type"])==14) {
                        vInvoice.DocObjectCode = SAPbobsCOM.BoObjectTypes.oCreditNotes;
                        vInvoice.UserFields.Fields.Item("U_Reversion").Value = "ANULACION";
                        vInvoice.UserFields.Fields.Item("U_Motivo").Value = "10";
                        vInvoice.UserFields.Fields.Item("U_DoctoRefNo").Value = GetDocNum(Convert.ToString(theInvoice["VM_REFERENCE"]));
                        vInvoice.UserFields.Fields.Item("U_DoctoRef").Value = "00003";
                        vInvoice.UserFields.Fields.Item("U_FE_MP_Concepto").Value = "02";
                        vInvoice.UserFields.Fields.Item("U_FE_MP_DocVin").Value = GetDocNum(Convert.ToString(theInvoice["VM_REFERENCE"]));
                    }

                    if (theInvoiceDetail.Rows.Count>0) {
                        for (int i = 0; i < theInvoiceDetail.Rows.Count; i++) {
                            if (i > 0) vInvoice.Lines.Add();
                            vInvoice.Lines.ItemCode    = Convert.ToString(theInvoiceDetail.Rows[i]["ITEM_CODE"]);
                            cls_helper.MyLog.Log("vInvoice.Lines.ItemCode: " + vInvoice.Lines.ItemCode);
                            vInvoice.Lines.Quantity    = Convert.ToDouble(theInvoiceDetail.Rows[i]["quantity"]);
                            cls_helper.MyLog.Log("vInvoice.Lines.Quantity: " + vInvoice.Lines.Quantity);
                            vInvoice.Lines.PriceAfterVAT = Convert.ToDouble(theInvoiceDetail.Rows[i]["BASE_QTY"]);
                            cls_helper.MyLog.Log("vInvoice.Lines.PriceAfterVAT: " + vInvoice.Lines.PriceAfterVAT);

                            var preciooriginal = Convert.ToDouble(theInvoiceDetail.Rows[i]["BASE_QTY"]) / 1.12;

                            cls_helper.MyLog.Log("precio original: " +  preciooriginal);


                            vInvoice.Lines.DiscountPercent = (100- (preciooriginal * 100)/vInvoice.Lines.UnitPrice);
                            cls_helper.MyLog.Log("Calculo de DiscountPercent: 100 -" +  preciooriginal + "* 100.0R / " + vInvoice.Lines.UnitPrice);
                            cls_helper.MyLog.Log("vInvoice.Lines.UnitPrice: " + vInvoice.Lines.UnitPrice);
                            cls_helper.MyLog.Log("vInvoice.Lines.DiscountPercent: " + vInvoice.Lines.DiscountPercent);



                            vInvoice.Lines.COGSCostingCode = GetItemCostAccountCode(Convert.ToString(theInvoiceDetail.Rows[i]["item_code"]) );
                            vInvoice.Lines.WarehouseCode   = Convert.ToString(theInvoiceDetail.Rows[i]["WHS_CODE"]) ;
                            vInvoice.Lines.UserFields.Fields.Item("U_Tipo").Value = "B";
                            vInvoice.Lines.TaxCode = System.Configuration.ConfigurationManager.AppSettings["erpTaxCode"];
                            vInvoice.Lines.WTLiable            = SAPbobsCOM.BoYesNoEnum.tYES;


                            cls_helper.MyLog.Log("vInvoice.Lines.UserFields.Fields.Item(U_PrecioBaseEsfa).Value: " + Math.Round(Convert.ToDouble(theInvoiceDetail.Rows[i]["PRICE"]),6,MidpointRounding.AwayFromZero));
                            vInvoice.Lines.UserFields.Fields.Item("U_PrecioBaseEsfa").Value = Math.Round(double.Parse(theInvoiceDetail.Rows[i]["PRICE"].ToString()),6,MidpointRounding.AwayFromZero);
                            if (erpProjectCode != "") vInvoice.Lines.ProjectCode = erpProjectCode;
                        }
                    }

                    _lRetCode = vInvoice.Add();
                    if (_lRetCode != 0) {
                        _erpConn.GetLastError(out _lErrCode, out _sErrMsg);
                        vResult = "[1] Error |" + _sErrMsg;
                    }
                    else {
                        string newKey = "";
                        _erpConn.GetNewObjectCode(out newKey);
                        vResult = "[0] Factura enviada |" + newKey;
                    }
                    cls_helper.MyLog.Log(vResult);
                }
            }
            catch (Exception e) {
                cls_helper.MyLog.LogError(e, "SendInvoiceCanceled");
                vResult = "[1] " + e.Message;
            }
            _elapsedTime = DateTime.Now.Subtract(_startTime);
            WriteToUi(vResult + " elapsed time: " + _elapsedTime.TotalSeconds.ToString() + " sec");
            cls_helper.MyLog.Log(" elapsed time: " + _elapsedTime.TotalSeconds.ToString());
            return vResult;
        }

    }  // last class
}   // last namespace
