-- Voucher print (ACCPrints.RecVouPrint): the procedure named in M_PRINT_SETUP.SP_NAME and the setup rows.
SET search_path = acc2026, public;

-- One row per voucher line (one per bill adjustment of the line when it has several), rows of a voucher together;
-- the company is the one whose year schema this is. Dates and numbers the template shows as text come as text.
CREATE FUNCTION GET_VOU_PRINT(multi_ids text)
RETURNS TABLE (ID integer, SR_NO integer, VOU_DATE text, VOU_CHR text, VOU_NO text, TRANS_TYPE text, PAY_TYPE text,
    ACC_NAME text, AREA_NAME text, CITY_NAME text, NARRATION text, REMARKS text, AMOUNT numeric, NET_AMOUNT numeric,
    IS_BILL_ADJ boolean, TOT_ADD numeric, TOT_LESS numeric, BILL_DATE text, BILL_NO text, BILL_AMT numeric,
    TOT_DAYS smallint, ADD_PER numeric, ADD_AMT numeric, TOT_AMT numeric, BILL_ADJ_AMT numeric, TOT_BILL_ADJ_AMT numeric,
    ADJ_AMT numeric, TOT_AMT_IN_WORDS text, COMPANY_FYEAR text, COMPANY_NAME text, COMPANY_ADDR text, COMPANY_GST_NO text,
    COMPANY_GST_CODE text, COMPANY_PAN_NO text, COMPANY_PHONE_NO text, COMPANY_EMAIL_ADDR text, COMPANY_LOGO text)
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    SELECT V.ID, VD.SR_NO, to_char(V.VOU_DATE, 'DD-MM-YYYY'), COALESCE(V.VOU_CHR, ''), V.VOU_NO::text,
        COALESCE(SL.STD_VALUE, V.TRANS_TYPE), CASE WHEN V.PAY_TYPE THEN 'Cash' ELSE 'Bank' END,
        A.ACC_NAME, ARE.AREA_NAME, CT.CITY_NAME, VD.NARRATION, V.REMARKS, VD.AMOUNT, V.NET_AMOUNT,
        V.IS_BILL_ADJ, V.TOT_ADD, V.TOT_LESS, to_char(BA.BILL_DATE, 'DD-MM-YYYY'), BA.BILL_NO, COALESCE(BA.BILL_AMT, 0),
        COALESCE(BA.TOT_DAYS, 0), COALESCE(BA.ADD_PER, 0), COALESCE(BA.ADD_AMT, 0), COALESCE(BA.TOT_AMT, 0),
        COALESCE(SUM(BA.ADJ_AMT) OVER (PARTITION BY VD.ID), 0), COALESCE(SUM(BA.ADJ_AMT) OVER (PARTITION BY V.ID), 0),
        COALESCE(BA.ADJ_AMT, 0), NULL::text, CMP.YEAR_NAME, CMP.CMP_NAME,
        concat_ws(', ', NULLIF(CMP.ADDR_1, ''), NULLIF(CMP.ADDR_2, ''),
            NULLIF(concat_ws(' - ', NULLIF(CMP.CITY_NAME, ''), NULLIF(CMP.PINCODE, '')), ''), NULLIF(CMP.STATE_NAME, '')),
        CMP.GST_NO, CMP.GST_CODE, CMP.PAN_NO, CMP.PHONE_NO, CMP.EMAIL_ADDR, CMP.LOGO
    FROM T_VOUCHER V
    JOIN T_VOUCHER_DET VD ON VD.VOUCHER_ID = V.ID
    LEFT JOIN M_ACCOUNT A ON A.ID = (CASE WHEN VD.CR_ID = V.ACC_ID THEN VD.DR_ID ELSE VD.CR_ID END)
    LEFT JOIN M_AREA ARE ON ARE.ID = A.AREA_ID
    LEFT JOIN M_CITY CT ON CT.ID = A.CITY_ID
    LEFT JOIN M_STD_LIST SL ON SL.LIST_NAME = 'ACC_ENTRY_TYPE' AND SL.STD_CODE = V.TRANS_TYPE
    LEFT JOIN T_VOUCHER_BILL_ADJ BA ON V.IS_BILL_ADJ AND BA.VOU_DET_ID = VD.ID
    LEFT JOIN (SELECT Y.YEAR_NAME, C.* FROM belre.M_YEAR Y JOIN belre.M_COMPANY C ON C.ID = Y.CMP_ID
               WHERE Y.YEAR_DB = current_schema() LIMIT 1) CMP ON true
    WHERE V.ID IN (SELECT S.VALUE FROM StrSplit(multi_ids, ',') S)
    ORDER BY V.VOU_DATE, V.VOU_CHR, V.VOU_NO, V.ID, VD.SR_NO, VD.ID, BA.ID
$$;

-- Setup of the receipt and payment pages (MENU_NAME = page name; TAX_TYPE 1 = receipt with bill adjustment).
INSERT INTO M_PRINT_SETUP (MENU_NAME, BOOK_ID, TAX_TYPE, SP_NAME, XLS_FILE_NAME, DIRECT_PRINT, NO_OF_COPY) VALUES
('receiptcash', 0, 0, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('receiptcash', 0, 1, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('receiptbank', 0, 0, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('receiptbank', 0, 1, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('paymentcash', 0, 0, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1),
('paymentbank', 0, 0, 'GET_VOU_PRINT', 'VouPrint.xlsx', true, 1);
