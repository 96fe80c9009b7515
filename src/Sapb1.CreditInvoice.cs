using System;
using System.Data;
using System.Globalization;
using cBase;
using SAPbobsCOM;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Configuration;

namespace SAPB1Jaltatia{
public partial class Sapb1 : BaseImplementation
{
	///	<summary>
	///	Método para enviar una factura y sus líneas de detalle as SAP B1 como
	/// nota de crédito
	///	</summary>
	///	<param name="theInvoice">DataRow de documento </param>
	///	<param name="theInvoiceDetail">DataTable con las líneas del detalle para documento </param>
	public string SendInvoiceCredit(DataRow theInvoice, DataTable theInvoiceDetail)
	{
		var retVal = "";
		_startTime = DateAndTime.Now;
		
		try
		{

			if (_erpConn.Connected)
			{
				string projectNum = "";
				Documents vInvoice;
				if (Convert.ToInt32(theInvoice["object_type"]) == 14)
					vInvoice = (Documents)_erpConn.GetBusinessObject(BoObjectTypes.oCreditNotes);
				else {
					vInvoice = (Documents)_erpConn.GetBusinessObject(BoObjectTypes.oInvoices);
				}

				vInvoice.DocType = BoDocumentTypes.dDocument_Items;

				if (Convert.ToString(theInvoice["hand_written"]) == "Y")
					vInvoice.HandWritten = BoYesNoEnum.tYES;
				else {
					vInvoice.HandWritten = BoYesNoEnum.tNO;
				}
				
				int PaymentGroupCode = int.Parse(GetCustomerPaymentGroupCode(theInvoice["CARD_CODE"].ToString()));
				vInvoice.PaymentGroupCode = PaymentGroupCode;
				cls_helper.MyLog.Log("vInvoice.PaymentGroupCode :" + vInvoice.PaymentGroupCode);

				cls_helper.MyLog.Log("Convirtiendo a fecha doc_date :" + theInvoice["doc_date"].ToString());
				vInvoice.DocDate = DateTime.ParseExact(theInvoice["doc_date"].ToString(),"dd/MM/yyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);

				cls_helper.MyLog.Log("Convirtiendo a fecha doc_due_date :" + theInvoice["doc_due_date"].ToString());
				vInvoice.DocDueDate = DateTime.ParseExact(theInvoice["doc_due_date"].ToString(), "dd/MM/yyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);

                switch (PaymentGroupCode)
                {
                    case 24:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(0);
                        break; 
                    case 21:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(1080);
                        break;
                    case 8:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(120);
                        break;
                    case 3:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(15);
                        break;
                    case 9:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(150);
                        break;
                    case 10:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(180);
                        break;
                    case 11:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(210);
                        break;
                    case 12:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(240);

                        break;
                    case 13:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(270);
                        break;
                    case 4:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(30);
                        break;
                    case 14:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(300);

                        break;
                    case 15:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(330);

                        break;
                    case 16:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(360);

                        break;
                    case 5:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(45);
                        break;
                    case 6:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(60);
                        break;
                    case 20:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(720);
                        break;
                    case 22:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(75);
                        break;
                    case 2:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(8);
                        break;
                    case 7:
                        vInvoice.DocDueDate = vInvoice.DocDueDate.AddDays(90);
                        break;
                }
                cls_helper.MyLog.Log("vInvoice.DocDueDate :" + vInvoice.DocDueDate);

				vInvoice.TaxDate = DateTime.ParseExact(theInvoice["doc_date"].ToString(), "dd/MM/yyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
				cls_helper.MyLog.Log("vInvoice.TaxDate :" + vInvoice.TaxDate);
				vInvoice.UserFields.Fields.Item("U_SNNit").Value = theInvoice["NIT"];
				vInvoice.UserFields.Fields.Item("U_SNNombre").Value = theInvoice["CARD_NAME"];
				vInvoice.UserFields.Fields.Item("U_DoctoGenServ").Value = "N";
				cls_helper.MyLog.Log("SendInvoiceCredit U_Garantia");
				cls_helper.MyLog.Log(theInvoice["payment_method_id"].ToString());

				vInvoice.UserFields.Fields.Item("U_Garantia").Value = theInvoice["payment_method_id"].ToString();
				DataSet ds = GetFelDocumentInvoice(theInvoice["doc_num"].ToString(), Convert.ToString(theInvoice["series"]));

                if (ds.Tables["T_FEL"].Rows.Count > 0)
                {
                    try
                    {
                        vInvoice.UserFields.Fields.Item("U_DoctoNo").Value = ds.Tables["T_FEL"].Rows[0]["FEL_PREIMPRESO"];
                    }
                    catch (Exception ex)
                    {
                        if (Convert.ToString(theInvoice["CANCELED"]) == "Y")
                        {
                            return "[1] Esta factura fue anulada";
                        }
                        else
                        {
                            return "[1] Esta factura no ha sido firmada en FEL";
                        }
                    }
                }
                else
                {
                    return "[1] Esta factura no tiene creada su documento FEL";
                }

                DataSet dsFE = GetFelResolutionData(Convert.ToString(ds.Tables["T_FEL"].Rows[0]["SERIES"]));
                if (dsFE.Tables["FE_RES"].Rows.Count > 0)
                {
                    vInvoice.UserFields.Fields.Item("U_FE_Establecimiento").Value = dsFE.Tables["FE_RES"].Rows[0]["U_CodigoEst"];
                    vInvoice.UserFields.Fields.Item("U_FE_Status").Value = "02";          
                    vInvoice.UserFields.Fields.Item("U_FE_Mensaje").Value = "Documento creado exitosamente | Respuesta XML Guatefacturas = " + ds.Tables["T_FEL"].Rows[0]["ADENDA1"].ToString().Replace("&lt;", "<").Replace("&gt;", ">");
                    vInvoice.UserFields.Fields.Item("U_Direccion").Value = ds.Tables["T_FEL"].Rows[0]["ADDRESS"];
                    vInvoice.UserFields.Fields.Item("U_Nombre").Value = ds.Tables["T_FEL"].Rows[0]["CARD_NAME"];
                    vInvoice.UserFields.Fields.Item("U_FE_IDGFace").Value = ds.Tables["T_FEL"].Rows[0]["FEL_AUT"];                         
                    vInvoice.UserFields.Fields.Item("U_DoctoSerie").Value = ds.Tables["T_FEL"].Rows[0]["FEL_SERIE"];  
                    vInvoice.UserFields.Fields.Item("U_DoctoFiscal").Value = "S";
                    vInvoice.UserFields.Fields.Item("U_FE_Res").Value = dsFE.Tables["FE_RES"].Rows[0]["Code"];

                    vInvoice.NumAtCard = ds.Tables["T_FEL"].Rows[0]["FEL_SERIE"] + "-" + ds.Tables["T_FEL"].Rows[0]["FEL_PREIMPRESO"];
                }
                vInvoice.UserFields.Fields.Item("U_DoctoNoAdmin").Value = theInvoice["doc_num"].ToString();
                vInvoice.UserFields.Fields.Item("U_DoctoSerieAdmin").Value = theInvoice["series"].ToString();
                cls_helper.MyLog.Log("vInvoice.NumAtCard: " + vInvoice.NumAtCard);

                cls_helper.MyLog.Log("Comentarios");

                vInvoice.Comments = theInvoice["comments"] + ", serie: " +
                       theInvoice["series"] + ", numero: " + theInvoice["doc_num"] + ", doc eSFA: " + theInvoice["doc_entry"];

                vInvoice.CardCode = Convert.ToString(theInvoice["card_code"]);
                vInvoice.SalesPersonCode = Convert.ToInt32(theInvoice["slp_code"]);

                if (Convert.ToInt32(theInvoice["object_type"]) == 14)
                {
                    vInvoice.DocObjectCode = BoObjectTypes.oCreditNotes;
                    vInvoice.UserFields.Fields.Item("U_Reversion").Value = "ANULACION";
                    vInvoice.UserFields.Fields.Item("U_Motivo").Value = "10";
                    vInvoice.UserFields.Fields.Item("U_DoctoRefNo").Value = GetDocNum(theInvoice["VM_REFERENCE"].ToString());
                    vInvoice.UserFields.Fields.Item("U_DoctoRef").Value = "00003";
                    vInvoice.UserFields.Fields.Item("U_FE_MP_Concepto").Value = "02";
                    vInvoice.UserFields.Fields.Item("U_FE_MP_DocVin").Value = GetDocNum(theInvoice["VM_REFERENCE"].ToString());
                }


                if (theInvoiceDetail.Rows.Count > 0)
                {
                    for (int i = 0; i < theInvoiceDetail.Rows.Count; i++)
                    {
                        if (i > 0)
                            vInvoice.Lines.Add();

                        vInvoice.Lines.ItemCode = Convert.ToString(theInvoiceDetail.Rows[i]["ITEM_CODE"]);
                        cls_helper.MyLog.Log("vInvoice.Lines.ItemCode: " + vInvoice.Lines.ItemCode);


                        vInvoice.Lines.WarehouseCode = Convert.ToString(theInvoiceDetail.Rows[i]["WHS_CODE"]);
                        cls_helper.MyLog.Log("vInvoice.Lines.WarehouseCode: " + vInvoice.Lines.WarehouseCode);

                        vInvoice.Lines.Quantity = Convert.ToDouble(theInvoiceDetail.Rows[i]["quantity"]);
                        cls_helper.MyLog.Log("vInvoice.Lines.Quantity: " + vInvoice.Lines.Quantity);

                        vInvoice.Lines.COGSCostingCode = GetItemCostAccountCode(Convert.ToString(theInvoiceDetail.Rows[i]["item_code"]));
                        cls_helper.MyLog.Log(" vInvoice.Lines.COGSCostingCode: " + vInvoice.Lines.COGSCostingCode);
                        

                        vInvoice.Lines.PriceAfterVAT = Convert.ToDouble(theInvoiceDetail.Rows[i]["BASE_QTY"]);
                        cls_helper.MyLog.Log("vInvoice.Lines.PriceAfterVAT: " + vInvoice.Lines.PriceAfterVAT);

                        // This is used to re-calculate the DiscountPercent to feed SAP Business One
                        var originalPrice = Convert.ToDouble(theInvoiceDetail.Rows[i]["BASE_QTY"]) / 1.12;
                        
                        cls_helper.MyLog.Log("precio original: " + originalPrice);

                        vInvoice.Lines.DiscountPercent = 100.0 - originalPrice * 100.0 / vInvoice.Lines.UnitPrice;
                        cls_helper.MyLog.Log("Calculo de DiscountPercent: 100 -" + originalPrice + "* 100.0R / " + vInvoice.Lines.UnitPrice);
                        cls_helper.MyLog.Log("vInvoice.Lines.UnitPrice: " + vInvoice.Lines.UnitPrice);
                        cls_helper.MyLog.Log("vInvoice.Lines.DiscountPercent: " + vInvoice.Lines.DiscountPercent);

                        vInvoice.Lines.UserFields.Fields.Item("U_Tipo").Value = "B";

                        vInvoice.Lines.TaxCode = ConfigurationManager.AppSettings["erpTaxCode"];
                        vInvoice.Lines.WTLiable = BoYesNoEnum.tYES;

						cls_helper.MyLog.Log("vInvoice.Lines.UserFields.Fields.Item(U_PrecioBaseEsfa).Value: " + Math.Round(Double.Parse(theInvoiceDetail.Rows[i]["PRICE"].ToString()), 6, MidpointRounding.AwayFromZero));
                        vInvoice.Lines.UserFields.Fields.Item("U_PrecioBaseEsfa").Value = System.Math.Round(Double.Parse(theInvoiceDetail.Rows[i]["PRICE"].ToString()), 6, MidpointRounding.AwayFromZero);
                        if (projectNum != "")
                            vInvoice.Lines.ProjectCode = projectNum;
                    }
                }

				_lRetCode = vInvoice.Add();

				if (_lRetCode != 0)
				{
					_erpConn.GetLastError(out _lErrCode, out _sErrMsg);
					retVal = "[1] Error |" + _sErrMsg;

				}

				else
				{
					string newKey = "";
					_erpConn.GetNewObjectCode(out newKey);
                    if (Convert.ToInt32(theInvoice["object_type"]) != 14)
                        retVal = "[0] Factura Credito enviada |" + newKey;
                    else
                        retVal = "[0] Nota de credito enviada |" + newKey;
				}
                cls_helper.MyLog.Log(retVal);
            }
		}
		catch (Exception ex)
		{
            cls_helper.MyLog.LogError(ex, "sendInvoiceCredit");
            retVal = "[1] " + ex.Message;
        }

        _elapsedTime = DateAndTime.Now.Subtract(_startTime);
        WriteToUi(retVal + " elapsed time: " + _elapsedTime.TotalSeconds + " sec");
        cls_helper.MyLog.Log(" elapsed time: " + _elapsedTime.TotalSeconds);

        return retVal;
    }
}
}
