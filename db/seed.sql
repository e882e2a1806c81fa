-- belreTec seed: the lists and codes the pages rely on, one company and year, the root account heads, a Cash account, settings and the TRANS_ID counter.
SET search_path = acc2026, public;

INSERT INTO belre.M_COMPANY (ID, CMP_NAME, ADDR_1, ADDR_2, CITY_NAME, PINCODE, STATE_NAME, GST_NO, GST_CODE, PAN_NO, PHONE_NO, EMAIL_ADDR)
VALUES (1, 'belreTec Demo Company', '1, Demo House', 'Navrangpura', 'Ahmedabad', '380009', 'Gujarat', '24AAAAA0000A1Z5', '24', 'AAAAA0000A',
        '079-00000000', 'info@example.com');

INSERT INTO belre.M_YEAR (ID, CMP_ID, YEAR_NAME, S_DATE, E_DATE, YEAR_DB)
VALUES (1, 1, '2026-2027', '2026-04-01', '2027-03-31', 'acc2026');

INSERT INTO M_STD_LIST (LIST_NAME, STD_ID, STD_CODE, STD_VALUE, GROUP_OF, COMMON_USE) VALUES
('ACC_AS', 1, 'DEBTOR', 'Debtor', 'PARTY', NULL),
('ACC_AS', 2, 'CREDITOR', 'Creditor', 'PARTY', NULL),
('ACC_AS', 3, 'CASH', 'Cash', 'BOOK', NULL),
('ACC_AS', 4, 'BANK', 'Bank', 'BOOK', NULL),
('ACC_AS', 5, 'LOANS', 'Loans', NULL, NULL),
('ACC_AS', 6, 'MEMBERS', 'Employee', NULL, NULL),
('ACC_AS', 7, 'SALES', 'Sales', 'BOOK', NULL),
('ACC_AS', 8, 'PURCHASE', 'Purchase', 'BOOK', NULL),
('ACC_AS', 9, 'SAVINGS', 'Savings', NULL, NULL),
('ACC_AS', 10, 'AGENT', 'Agent', 'PARTY', NULL),
('ACC_AS', 11, 'TRANSPORTER', 'Transporter', 'PARTY', NULL),
('ACC_AS', 14, 'TAX', 'Tax', NULL, NULL),
('ACC_AS', 15, 'DRIVER', 'Driver', 'PARTY', NULL),
('ACC_AS', 16, 'PUR_RET', 'Purchase Return', 'BOOK', NULL),
('ACC_AS', 17, 'SAL_RET', 'Sales Return', 'BOOK', NULL),
('ACC_AS', 18, 'DR_NOTE', 'Debit Note', 'BOOK', NULL),
('ACC_AS', 19, 'CR_NOTE', 'Credit Note', 'BOOK', NULL),
('AMT_TYPE', 1, 'CR', 'Cr.', NULL, NULL),
('AMT_TYPE', 2, 'DR', 'Dr.', NULL, NULL),
('TAX_TYPE', 1, 'GST', 'GST', NULL, NULL),
('TAX_TYPE', 2, 'IGST', 'IGST', NULL, NULL),
('DESIGNATION', 1, 'MGR', 'Manager', NULL, NULL),
('DESIGNATION', 2, 'SUP', 'Supervisor', NULL, NULL),
('DESIGNATION', 3, 'ACC', 'Accountant', NULL, NULL),
('DESIGNATION', 4, 'CLK', 'Clerk', NULL, NULL),
('DESIGNATION', 5, 'OPR', 'Operator', NULL, NULL),
('DESIGNATION', 6, 'SOPR', 'Senior Operator', NULL, NULL),
('DEPT_TYPE', 1, 'PROD', 'Production', NULL, NULL),
('DEPT_TYPE', 2, 'OFFICE', 'Office', NULL, NULL),
('ADDR_TYPE', 1, 'HOME', 'Home', NULL, NULL),
('ADDR_TYPE', 2, 'OFFICE', 'Office', NULL, NULL),
('RELATION_TYPE', 1, 'FATHER', 'Father', NULL, NULL),
('RELATION_TYPE', 2, 'MOTHER', 'Mother', NULL, NULL),
('RELATION_TYPE', 3, 'SPOUSE', 'Spouse', NULL, NULL),
('RELATION_TYPE', 4, 'CHILD', 'Child', NULL, NULL),
('OCCUPATION', 1, 'SERVICE', 'Service', NULL, NULL),
('OCCUPATION', 2, 'BUSINESS', 'Business', NULL, NULL),
('OCCUPATION', 3, 'STUDENT', 'Student', NULL, NULL),
('ACC_ENTRY_TYPE', 1, 'JRN', 'Journal', NULL, NULL),
('ACC_ENTRY_TYPE', 2, 'PAYB', 'Bank Payment', NULL, NULL),
('ACC_ENTRY_TYPE', 3, 'PAYC', 'Cash Payment', NULL, NULL),
('ACC_ENTRY_TYPE', 4, 'RECB', 'Bank Receipt', NULL, NULL),
('ACC_ENTRY_TYPE', 5, 'RECC', 'Cash Receipt', NULL, NULL),
('AC_HEAD_OF', 1, 'BS', 'Balance Sheet', NULL, 'BL,BA'),
('AC_HEAD_OF', 2, 'PNL', 'Profit & Loss', NULL, 'PI,PE'),
('AC_HEAD_OF', 3, 'TRD', 'Trading', NULL, 'TS,TP'),
('TRIAL_BAL_VIEW', 1, 'DETAIL', 'Detail', NULL, NULL),
('TRIAL_BAL_VIEW', 2, 'CLOSING', 'Closing', NULL, NULL),
('CASHBOOK_TYPE', 1, 'CASH', 'Cash', NULL, NULL);

INSERT INTO M_COUNTRY (ID, COUNTRY_NAME) VALUES (1, 'India');
INSERT INTO M_STATE (ID, STATE_NAME, COUNTRY_ID, GST_CODE) VALUES (1, 'Gujarat', 1, '24'), (2, 'Maharashtra', 1, '27');
INSERT INTO M_CITY (ID, CITY_NAME, STATE_ID) VALUES (1, 'Ahmedabad', 1), (2, 'Surat', 1), (3, 'Mumbai', 2);
INSERT INTO M_AREA (ID, AREA_NAME, CITY_ID) VALUES (1, 'Navrangpura', 1), (2, 'Maninagar', 1), (3, 'Adajan', 2), (4, 'Andheri', 3);

-- Root heads carry HEAD_TYPE; within a pair the lower SORT_NO is the report's first caption.
INSERT INTO M_ACC_HEAD (ID, HEAD_NAME, P_HEAD_ID, SORT_NO, EXPANDED, IS_ACTIVE, HEAD_TYPE, ADDR, TAX, BANK) VALUES
(1, 'Liabilities', 0, 1, true, true, 'BL', false, false, false),
(2, 'Assets', 0, 2, true, true, 'BA', false, false, false),
(3, 'Incomes', 0, 1, true, true, 'PI', false, false, false),
(4, 'Expenses', 0, 2, true, true, 'PE', false, false, false),
(5, 'Sales', 0, 1, true, true, 'TS', false, false, false),
(6, 'Purchase', 0, 2, true, true, 'TP', false, false, false),
(7, 'Capital Account', 1, 3, true, true, NULL, false, false, false),
(8, 'Current Assets', 2, 3, true, true, NULL, false, false, false),
(9, 'Cash-in-Hand', 8, 4, true, true, NULL, false, false, false);

INSERT INTO M_ACCOUNT (ID, ACC_CODE, ACC_NAME, ACC_HEAD_ID) VALUES (1, 1, 'Cash', 9);
INSERT INTO M_ACC_TYPE (ID, ACC_TYPE_IDs, OPEN_AMT, OPEN_TYPE_ID) VALUES (1, '3', 0, 2);

INSERT INTO M_APP_SETTINGS (PAGE_NAME, NAME, VALUE, FROM_VAL, TO_VAL) VALUES
('cashdaybook', 'DEF_ACC_ID', '1', NULL, NULL),
('receiptcash', 'REC_LATE_1', '12', '31', '90'),
('receiptcash', 'REC_LATE_2', '18', '91', '9999'),
('receiptbank', 'REC_LATE_1', '12', '31', '90'),
('receiptbank', 'REC_LATE_2', '18', '91', '9999');

INSERT INTO M_COUNTER (NAME, LAST_ID) VALUES ('TRANS_ID', 0);

-- Setup of the receipt and payment pages (MENU_NAME = page name; TAX_TYPE 1 = receipt with bill adjustment).
INSERT INTO M_PRINT_SETUP (MENU_NAME, BOOK_ID, TAX_TYPE, SP_NAME, XLS_FILE_NAME, DIRECT_PRINT, NO_OF_COPY) VALUES
('receiptcash', 0, 0, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('receiptcash', 0, 1, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('receiptbank', 0, 0, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('receiptbank', 0, 1, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('paymentcash', 0, 0, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('paymentbank', 0, 0, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1);
