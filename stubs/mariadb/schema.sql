-- Stands in for the eSFA database and SAP B1's company database on SQL Server:
-- the tables with just the columns that src/ reads or writes. Created on each start where missing; the rows stay.
SET sql_mode='MSSQL';

USE esfa;
CREATE TABLE IF NOT EXISTS t_invoice (
    doc_entry INT, system_company_id INT, doc_num INT, doc_type VARCHAR(20), canceled CHAR(1), hand_written CHAR(1),
    printed CHAR(1), object_type VARCHAR(5), doc_date DATETIME, doc_due_date DATETIME, card_code VARCHAR(30),
    card_name VARCHAR(100), address VARCHAR(200), vat_sum DECIMAL(19,6), vat_sum_fc DECIMAL(19,6),
    disc_percent DECIMAL(19,6), disc_sum DECIMAL(19,6), disc_sum_fc DECIMAL(19,6), doc_curr VARCHAR(5),
    doc_rate DECIMAL(19,6), doc_total DECIMAL(19,6), doc_total_fc DECIMAL(19,6), paid_to_date DECIMAL(19,6),
    paid_fc DECIMAL(19,6), ref1 VARCHAR(50), ref2 VARCHAR(50), comments VARCHAR(250), doc_time INT,
    slp_code VARCHAR(30), confirmed CHAR(1), create_date DATETIME, series VARCHAR(20), serie_type VARCHAR(10),
    tax_date DATETIME, address2 VARCHAR(200), paid_sum DECIMAL(19,6), paid_sum_fc DECIMAL(19,6), update_date DATETIME,
    closing_date DATETIME, vat_date DATETIME, cancel_date DATETIME, doc_status CHAR(1), sync CHAR(1),
    esfa_status VARCHAR(2), error_code VARCHAR(5), error_description VARCHAR(255), vm_reference VARCHAR(30),
    route_id VARCHAR(30), doc_entry_hh INT, target_doc_num INT, target_series VARCHAR(20),
    payment_method_id VARCHAR(20), nit VARCHAR(30));

CREATE TABLE IF NOT EXISTS t_invoice_row (
    line_num INT, system_company_id INT, doc_entry INT, target_type INT, target_entry INT, base_ref VARCHAR(30),
    base_type INT, base_entry INT, base_line INT, line_status CHAR(1), item_code VARCHAR(30),
    description VARCHAR(100), quantity DECIMAL(19,6), ship_date DATETIME, open_qty DECIMAL(19,6),
    price DECIMAL(19,6), currency VARCHAR(5), rate DECIMAL(19,6), disc_prcnt DECIMAL(19,6),
    line_total DECIMAL(19,6), total_frgn DECIMAL(19,6), open_sum DECIMAL(19,6), open_sum_fc DECIMAL(19,6),
    whs_code VARCHAR(20), slp_code VARCHAR(30), commission DECIMAL(19,6), tax_status CHAR(1),
    vat_prcnt DECIMAL(19,6), tax_type CHAR(1), tax_code VARCHAR(10), vat_sum DECIMAL(19,6),
    vat_sum_frgn DECIMAL(19,6), base_qty DECIMAL(19,6), base_open_qty DECIMAL(19,6), family_id VARCHAR(20),
    family_dsc VARCHAR(100), brand_id VARCHAR(20), brand_dsc VARCHAR(100), flavor_id VARCHAR(20),
    flavor_dsc VARCHAR(100), promotional CHAR(1), selling_um VARCHAR(20), acct_code VARCHAR(30),
    stock_um VARCHAR(20), selling_qty DECIMAL(19,6));

CREATE TABLE IF NOT EXISTS t_credit_note (
    doc_entry INT, system_company_id INT, doc_num INT, series VARCHAR(20), canceled CHAR(1), hand_written CHAR(1),
    doc_date DATETIME, doc_due_date DATETIME, card_code VARCHAR(30), comments VARCHAR(250), slp_code VARCHAR(30),
    base_doc_num INT, base_series VARCHAR(20), esfa_status VARCHAR(2), vm_reference VARCHAR(30),
    error_description VARCHAR(255));

CREATE TABLE IF NOT EXISTS t_credit_note_row (doc_entry INT, system_company_id INT, line_num INT);

CREATE TABLE IF NOT EXISTS T_FEL (
    series VARCHAR(20), doc_num INT, fel_preimpreso VARCHAR(30), fel_serie VARCHAR(30), fel_aut VARCHAR(60),
    adenda1 TEXT, address VARCHAR(200), card_name VARCHAR(100));

CREATE TABLE IF NOT EXISTS t_user (user_id VARCHAR(30), vendedor_id VARCHAR(30));
CREATE TABLE IF NOT EXISTS t_customer (customer_id VARCHAR(30), groupNum VARCHAR(10));
CREATE TABLE IF NOT EXISTS t_route (route_id VARCHAR(30), sale_employee_id VARCHAR(30));
CREATE TABLE IF NOT EXISTS T_USER_X_T_SYSTEM_COMPANY (user_id VARCHAR(30), role_id VARCHAR(30));

CREATE TABLE IF NOT EXISTS t_payment (
    doc_entry INT, system_company_id INT, hand_written CHAR(1), doc_date DATETIME, card_code VARCHAR(30),
    slp_code VARCHAR(30), esfa_status VARCHAR(2), vm_reference VARCHAR(30), error_code VARCHAR(5),
    error_description VARCHAR(255));

CREATE TABLE IF NOT EXISTS t_payment_invoices (
    doc_entry INT, system_company_id INT, inv_doc_num INT, inv_serie VARCHAR(20), dep_doc_num INT,
    dep_serie VARCHAR(20), sum_applied DECIMAL(19,6));

CREATE TABLE IF NOT EXISTS t_payment_checks (
    doc_entry INT, system_company_id INT, inv_doc_num INT, inv_serie VARCHAR(20), dep_doc_num INT,
    dep_serie VARCHAR(20), doc_num INT, receipt_num VARCHAR(30), banck_code VARCHAR(20), check_num VARCHAR(20),
    check_date DATETIME, check_sum DECIMAL(19,6), trnsfrable CHAR(1));

CREATE TABLE IF NOT EXISTS t_payment_x_deposit (
    doc_entry INT, system_company_id INT, inv_doc_num INT, inv_serie VARCHAR(20), dep_doc_num INT,
    dep_serie VARCHAR(20), deposit_num VARCHAR(30), deposit_date DATETIME, bank_id VARCHAR(20),
    sum_applied DECIMAL(19,6), deposit_sum DECIMAL(19,6), link_date DATETIME);

CREATE TABLE IF NOT EXISTS T_BANK_DEPOSIT (
    doc_entry INT, system_company_id INT, serie_id VARCHAR(20), doc_num INT, user_id VARCHAR(30),
    account_num VARCHAR(30), bank_id VARCHAR(20), receipt_num VARCHAR(30), cash_sum DECIMAL(19,6),
    check_sum DECIMAL(19,6), date_ DATETIME, esfa_status VARCHAR(2), comments VARCHAR(250));

CREATE TABLE IF NOT EXISTS t_bank_deposit_row (doc_entry INT, bank_id VARCHAR(20));
CREATE TABLE IF NOT EXISTS t_account (account_id VARCHAR(30), GLAccount VARCHAR(30));

CREATE TABLE IF NOT EXISTS t_sale_order (
    doc_entry INT, system_company_id INT, doc_num INT, series VARCHAR(20), doc_type VARCHAR(20), doc_date DATETIME,
    doc_due_date DATETIME, card_code VARCHAR(30), comments VARCHAR(250), ref1 VARCHAR(50), doc_rate DECIMAL(19,6),
    doc_status VARCHAR(5), slp_code VARCHAR(30), esfa_status VARCHAR(2), vm_reference VARCHAR(30),
    error_code VARCHAR(5), error_description VARCHAR(255));

CREATE TABLE IF NOT EXISTS t_sale_order_row (
    doc_entry INT, system_company_id INT, item_code VARCHAR(30), price DECIMAL(19,6), quantity DECIMAL(19,6));

USE sapdb;
CREATE TABLE IF NOT EXISTS OINV (DocEntry INT, DocNum INT, DocStatus CHAR(1), U_DoctoSerieAdmin VARCHAR(20), U_DoctoNoAdmin VARCHAR(20));
CREATE TABLE IF NOT EXISTS OACT (AcctCode VARCHAR(30), Segment_0 VARCHAR(30), Segment_1 VARCHAR(30));
CREATE TABLE IF NOT EXISTS OITM (ItemCode VARCHAR(30), U_UnidadNegocio VARCHAR(30));
CREATE TABLE IF NOT EXISTS ODSC (BankCode VARCHAR(20));
CREATE TABLE IF NOT EXISTS DSC1 (BankCode VARCHAR(20));
CREATE TABLE IF NOT EXISTS [@FE_RES] (Code VARCHAR(30), U_Serie VARCHAR(20), U_CodigoEst VARCHAR(10), U_Siguiente INT);
CREATE TABLE IF NOT EXISTS OWTQ (DocEntry INT, DocStatus CHAR(1));
CREATE TABLE IF NOT EXISTS OCRD (CardCode VARCHAR(30), u_codagencia VARCHAR(30));
