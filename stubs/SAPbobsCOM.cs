// Stand-in for SAPbobsCOM, SAP Business One's DI API (a COM server with SAP behind it; not available here).
// A plain stand-in, not a rebuilt SAP: only the types and members src/ uses. Connect() opens a MariaDB
// connection to the company database; Add() of an invoice writes it into OINV with the next DocEntry there,
// Add() of another object gives the next key of its type; GetByKey finds what was added in this process or
// what OINV/OCRD hold, with the user fields that its last Update() kept; user field values refuse DBNull as the
// DI API does;
// deposits get the next AbsEntry; UDO records live in memory.
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace SAPbobsCOM
{
    public enum BoObjectTypes
    {
        oBusinessPartners = 2,
        oInvoices = 13,
        oCreditNotes = 14,
        oOrders = 17,
        oIncomingPayments = 24,
        oStockTransfer = 67,
        oInventoryTransferRequest = 1250000001
    }

    public enum InvBaseDocTypeEnum { InventoryTransferRequest = 1250000001 }
    public enum BoDocumentTypes { dDocument_Items = 0 }
    public enum BoYesNoEnum { tNO = 0, tYES = 1 }
    public enum BoRcptTypes { rCustomer = 0 }
    public enum BoDepositTypeEnum { dtCash = 2 }
    public enum BoSuppLangs { }
    public enum BoDataServerTypes { }
    public enum ServiceTypes { DepositsService }
    public enum DepositsServiceDataInterfaces { dsDeposit }
    public enum GeneralServiceDataInterfaces { gsGeneralDataParams = 3 }

    public class Company
    {
        private static readonly Dictionary<int, int> LastKeys = new Dictionary<int, int>();
        private static readonly Dictionary<string, Dictionary<string, object>> UpdatedFields = new Dictionary<string, Dictionary<string, object>>();
        private MySqlConnection _connection;
        private int _lastErrorCode;
        private string _lastErrorMessage = "";
        private string _newObjectCode = "";

        public string Server { get; set; }
        public string CompanyDB { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }
        public string LicenseServer { get; set; }
        public BoSuppLangs language { get; set; }
        public BoDataServerTypes DbServerType { get; set; }

        public bool Connected
        {
            get { return _connection != null && _connection.State == System.Data.ConnectionState.Open; }
        }

        public int Connect()
        {
            try
            {
                _connection = new MySqlConnection(new MySqlConnectionStringBuilder
                {
                    Server = Server, Database = CompanyDB, UserID = DbUserName, Password = DbPassword
                }.ConnectionString);
                _connection.Open();
                _lastErrorCode = 0;
            }
            catch (Exception ex)
            {
                _connection = null;
                _lastErrorCode = -1;
                _lastErrorMessage = ex.Message;
            }
            return _lastErrorCode;
        }

        public void Disconnect()
        {
            _connection.Close();
        }

        public void GetLastError(out int errCode, out string errMsg)
        {
            errCode = _lastErrorCode;
            errMsg = _lastErrorMessage;
        }

        public void GetNewObjectCode(out string code)
        {
            code = _newObjectCode;
        }

        public object GetBusinessObject(BoObjectTypes type)
        {
            switch (type)
            {
                case BoObjectTypes.oBusinessPartners: return new BusinessPartners(this);
                case BoObjectTypes.oIncomingPayments: return new Payments(this);
                case BoObjectTypes.oStockTransfer:
                case BoObjectTypes.oInventoryTransferRequest: return new StockTransfer(this) { DocObjectCode = type };
                default: return new Documents(this) { DocObjectCode = type };
            }
        }

        public CompanyService GetCompanyService()
        {
            return new CompanyService();
        }

        internal int Add(BoObjectTypes type)
        {
            lock (LastKeys)
            {
                LastKeys.TryGetValue((int)type, out int key);
                LastKeys[(int)type] = ++key;
                _newObjectCode = key.ToString();
            }
            return 0;
        }

        // An invoice goes into OINV, open, under the next DocEntry there (its DocNum too).
        internal int AddInvoice(object series, object docNum)
        {
            using (MySqlCommand command = new MySqlCommand("SELECT COALESCE(MAX(DocEntry), 0) + 1 FROM OINV", _connection))
            {
                int key = Convert.ToInt32(command.ExecuteScalar());
                command.CommandText = "INSERT INTO OINV (DocEntry, DocNum, DocStatus, U_DoctoSerieAdmin, U_DoctoNoAdmin)" +
                                      " VALUES (@key, @key, 'O', @series, @docNum)";
                command.Parameters.AddWithValue("@key", key);
                command.Parameters.AddWithValue("@series", series ?? DBNull.Value);
                command.Parameters.AddWithValue("@docNum", docNum ?? DBNull.Value);
                command.ExecuteNonQuery();
                _newObjectCode = key.ToString();
            }
            return 0;
        }

        // Keys 1 to the last one given are the ones Add() gave in this process.
        internal bool Added(BoObjectTypes type, int key)
        {
            lock (LastKeys)
                return LastKeys.TryGetValue((int)type, out int last) && key > 0 && key <= last;
        }

        // A document's user fields as its Update() left them, read back by GetByKey.
        internal void KeepFields(BoObjectTypes type, int key, Fields fields)
        {
            lock (UpdatedFields)
                UpdatedFields[type + "|" + key] = fields.Values();
        }

        internal void LoadFields(BoObjectTypes type, int key, Fields fields)
        {
            lock (UpdatedFields)
                if (UpdatedFields.TryGetValue(type + "|" + key, out Dictionary<string, object> values))
                    foreach (KeyValuePair<string, object> value in values) fields.Item(value.Key).Value = value.Value;
        }

        internal bool Found(string sql, object key)
        {
            using (MySqlCommand command = new MySqlCommand(sql, _connection))
            {
                command.Parameters.AddWithValue("@key", key);
                return command.ExecuteScalar() != null;
            }
        }
    }

    public class Field
    {
        private object _value;

        public object Value
        {
            get { return _value; }
            set
            {
                if (value is DBNull) throw new InvalidCastException("Value of a user field can't be DBNull");
                _value = value;
            }
        }
    }

    public class Fields
    {
        private readonly Dictionary<string, Field> _fields = new Dictionary<string, Field>(StringComparer.OrdinalIgnoreCase);

        public Field Item(object index)
        {
            string name = Convert.ToString(index);
            if (!_fields.TryGetValue(name, out Field field)) _fields[name] = field = new Field();
            return field;
        }

        internal Dictionary<string, object> Values()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Field> field in _fields) values[field.Key] = field.Value.Value;
            return values;
        }
    }

    public class UserFields
    {
        public Fields Fields { get; } = new Fields();
    }

    public class Document_Lines
    {
        public string ItemCode { get; set; }
        public double Quantity { get; set; }
        public double Price { get; set; }
        public double PriceAfterVAT { get; set; }
        public double UnitPrice { get; set; }
        public double DiscountPercent { get; set; }
        public string COGSCostingCode { get; set; }
        public string CostingCode { get; set; }
        public string WarehouseCode { get; set; }
        public string TaxCode { get; set; }
        public BoYesNoEnum WTLiable { get; set; }
        public string ProjectCode { get; set; }
        public int BaseType { get; set; }
        public int BaseEntry { get; set; }
        public int BaseLine { get; set; }
        public UserFields UserFields { get; } = new UserFields();

        public void Add() { }
    }

    public class Documents
    {
        private readonly Company _company;
        private int _key;

        internal Documents(Company company)
        {
            _company = company;
        }

        public BoObjectTypes DocObjectCode { get; set; }
        public BoDocumentTypes DocType { get; set; }
        public BoYesNoEnum HandWritten { get; set; }
        public int PaymentGroupCode { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DocDueDate { get; set; }
        public DateTime TaxDate { get; set; }
        public string NumAtCard { get; set; }
        public string Comments { get; set; }
        public string CardCode { get; set; }
        public int SalesPersonCode { get; set; }
        public double DocTotal { get; set; }
        public double DiscountPercent { get; set; }
        public string OriginalRefNo { get; set; }
        public DateTime OriginalRefDate { get; set; }
        public UserFields UserFields { get; } = new UserFields();
        public Document_Lines Lines { get; } = new Document_Lines();

        public int Add()
        {
            if (DocObjectCode == BoObjectTypes.oInvoices)
                return _company.AddInvoice(UserFields.Fields.Item("U_DoctoSerieAdmin").Value, UserFields.Fields.Item("U_DoctoNoAdmin").Value);
            return _company.Add(DocObjectCode);
        }

        public int Update()
        {
            _company.KeepFields(DocObjectCode, _key, UserFields.Fields);
            return 0;
        }

        public bool GetByKey(int docEntry)
        {
            if (!_company.Added(DocObjectCode, docEntry) && !_company.Found("SELECT DocEntry FROM OINV WHERE DocEntry = @key", docEntry))
                return false;
            _key = docEntry;
            _company.LoadFields(DocObjectCode, docEntry, UserFields.Fields);
            return true;
        }
    }

    public class BusinessPartners
    {
        private readonly Company _company;

        internal BusinessPartners(Company company)
        {
            _company = company;
        }

        public bool GetByKey(string cardCode)
        {
            return _company.Found("SELECT CardCode FROM OCRD WHERE CardCode = @key", cardCode);
        }
    }

    public class Payments_Checks
    {
        public DateTime DueDate { get; set; }
        public int CheckNumber { get; set; }
        public string CountryCode { get; set; }
        public string BankCode { get; set; }
        public BoYesNoEnum Trnsfrable { get; set; }
        public double CheckSum { get; set; }
        public UserFields UserFields { get; } = new UserFields();

        public void Add() { }
    }

    public class Payments_Invoices
    {
        public int DocEntry { get; set; }
        public double SumApplied { get; set; }

        public void Add() { }

        public void SetCurrentLine(int line) { }
    }

    public class Payments
    {
        private readonly Company _company;

        internal Payments(Company company)
        {
            _company = company;
        }

        public BoRcptTypes DocType { get; set; }
        public BoYesNoEnum HandWritten { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DueDate { get; set; }
        public string CardCode { get; set; }
        public string PayToCode { get; set; }
        public int Series { get; set; }
        public string JournalRemarks { get; set; }
        public string Remarks { get; set; }
        public string Reference1 { get; set; }
        public string CounterReference { get; set; }
        public double CashSum { get; set; }
        public string CashAccount { get; set; }
        public string CheckAccount { get; set; }
        public string TransferAccount { get; set; }
        public DateTime TransferDate { get; set; }
        public double TransferSum { get; set; }
        public Payments_Checks Checks { get; } = new Payments_Checks();
        public Payments_Invoices Invoices { get; } = new Payments_Invoices();

        public int Add()
        {
            return _company.Add(BoObjectTypes.oIncomingPayments);
        }
    }

    public class StockTransfer_Lines
    {
        public string ItemCode { get; set; }
        public double Quantity { get; set; }
        public string FromWarehouseCode { get; set; }
        public string WarehouseCode { get; set; }
        public int BaseEntry { get; set; }
        public int BaseLine { get; set; }
        public InvBaseDocTypeEnum BaseType { get; set; }

        public void Add() { }
    }

    public class StockTransfer
    {
        private readonly Company _company;

        internal StockTransfer(Company company)
        {
            _company = company;
        }

        public BoObjectTypes DocObjectCode { get; set; }
        public string CardCode { get; set; }
        public string Comments { get; set; }
        public DateTime DocDate { get; set; }
        public string FromWarehouse { get; set; }
        public string ToWarehouse { get; set; }
        public int Series { get; set; }
        public int SalesPersonCode { get; set; }
        public UserFields UserFields { get; } = new UserFields();
        public StockTransfer_Lines Lines { get; } = new StockTransfer_Lines();

        public int Add()
        {
            return _company.Add(DocObjectCode);
        }
    }

    public class CompanyService
    {
        public object GetBusinessService(ServiceTypes type)
        {
            return new DepositsService();
        }

        public GeneralService GetGeneralService(string name)
        {
            return new GeneralService(name);
        }
    }

    public class Deposit
    {
        public BoDepositTypeEnum DepositType { get; set; }
        public string DepositCurrency { get; set; }
        public string AllocationAccount { get; set; }
        public string DepositAccount { get; set; }
        public double TotalLC { get; set; }
        public string JournalRemarks { get; set; }
        public string BankReference { get; set; }
        public string Bank { get; set; }
        public string BankAccountNum { get; set; }
        public DateTime DepositDate { get; set; }
    }

    public class DepositParams
    {
        public int AbsEntry { get; set; }
    }

    public class DepositsService
    {
        private static int _lastAbsEntry;

        public object GetDataInterface(DepositsServiceDataInterfaces type)
        {
            return new Deposit();
        }

        public DepositParams AddDeposit(Deposit deposit)
        {
            return new DepositParams { AbsEntry = System.Threading.Interlocked.Increment(ref _lastAbsEntry) };
        }
    }

    public class GeneralDataParams
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public void SetProperty(string name, object value)
        {
            Properties[name] = value;
        }
    }

    public class GeneralData : GeneralDataParams
    {
        private readonly Dictionary<string, GeneralDataCollection> _children = new Dictionary<string, GeneralDataCollection>();

        public GeneralDataCollection Child(string name)
        {
            if (!_children.TryGetValue(name, out GeneralDataCollection child)) _children[name] = child = new GeneralDataCollection();
            return child;
        }
    }

    public class GeneralDataCollection
    {
        private readonly List<GeneralData> _lines = new List<GeneralData>();

        // A line of a UDO record is made when it is first named.
        public GeneralData Item(object index)
        {
            int i = Convert.ToInt32(index);
            while (_lines.Count <= i) _lines.Add(new GeneralData());
            return _lines[i];
        }
    }

    public class GeneralService
    {
        private static readonly Dictionary<string, GeneralData> Records = new Dictionary<string, GeneralData>();
        private readonly string _name;

        internal GeneralService(string name)
        {
            _name = name;
        }

        public object GetDataInterface(GeneralServiceDataInterfaces type)
        {
            return new GeneralDataParams();
        }

        public GeneralData GetByParams(GeneralDataParams parameters)
        {
            string key = _name + "|" + Convert.ToString(parameters.Properties["DocEntry"]);
            lock (Records)
            {
                if (!Records.TryGetValue(key, out GeneralData data)) Records[key] = data = new GeneralData();
                data.SetProperty("DocEntry", parameters.Properties["DocEntry"]);
                return data;
            }
        }

        public void Close(GeneralDataParams parameters)
        {
            GetByParams(parameters).SetProperty("Status", "C");
        }

        public void Update(GeneralData data) { }
    }
}
