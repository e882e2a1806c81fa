-- belreTec report procedures: set-returning functions the report pages call by name with named arguments (PostgreSQL 15).
SET search_path = acc2026, public;

-- Posting convention (design.md): a journal row credits its DR_ID account and debits its CR_ID account.
-- Openings: M_ACC_TYPE.OPEN_AMT on its OPEN_TYPE_ID side (1 Cr., else Dr.) plus the journal before the period.

-- Per account: the opening at p_from netted to one side, and the credits and debits from p_from to p_to.
CREATE FUNCTION RPT_ACC_AMT(p_from date, p_to date)
RETURNS TABLE (ACC_ID smallint, OP_CR_AMT numeric, OP_DR_AMT numeric, CR_AMT numeric, DR_AMT numeric)
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    WITH MV (ACC_ID, OP_AMT, CR_AMT, DR_AMT) AS (
        SELECT AT.ID, CASE WHEN AT.OPEN_TYPE_ID = 1 THEN -ABS(AT.OPEN_AMT) ELSE ABS(AT.OPEN_AMT) END, 0, 0
        FROM M_ACC_TYPE AT WHERE AT.OPEN_AMT <> 0
        UNION ALL
        SELECT J.DR_ID, CASE WHEN J.VOU_DATE < p_from THEN -J.AMOUNT ELSE 0 END,
               CASE WHEN J.VOU_DATE < p_from THEN 0 ELSE J.AMOUNT END, 0
        FROM T_JOURNAL J WHERE J.VOU_DATE <= p_to
        UNION ALL
        SELECT J.CR_ID, CASE WHEN J.VOU_DATE < p_from THEN J.AMOUNT ELSE 0 END,
               0, CASE WHEN J.VOU_DATE < p_from THEN 0 ELSE J.AMOUNT END
        FROM T_JOURNAL J WHERE J.VOU_DATE <= p_to
    )
    SELECT ACC_ID, GREATEST(-SUM(OP_AMT), 0), GREATEST(SUM(OP_AMT), 0), SUM(CR_AMT), SUM(DR_AMT)
    FROM MV GROUP BY ACC_ID
$$;

-- The head tree from the roots (P_HEAD_ID 0), each head with the HEAD_TYPE it has or inherits. A head whose type
-- differs from its parent's starts a statement section: LVL, PATH (SORT_NO, ID pairs, for depth-first order) and
-- TOP_P_ID restart there. SHOWN: every head above it in its section is EXPANDED. IDS: all ancestors and itself.
CREATE FUNCTION RPT_HEAD_TREE()
RETURNS TABLE (ID smallint, HEAD_NAME text, P_HEAD_ID smallint, SORT_NO smallint, EXPANDED boolean, HEAD_TYPE text,
               LVL integer, TOP_P_ID smallint, PATH integer[], IDS integer[], SHOWN boolean)
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    WITH RECURSIVE HT AS (
        SELECT H.ID, H.HEAD_NAME, 0::smallint AS P_HEAD_ID, H.SORT_NO, H.EXPANDED,
               NULLIF(UPPER(BTRIM(H.HEAD_TYPE)), '') AS HEAD_TYPE, 0 AS LVL, 0::smallint AS TOP_P_ID,
               ARRAY[H.SORT_NO::integer, H.ID::integer] AS PATH, ARRAY[H.ID::integer] AS IDS, true AS SHOWN
        FROM M_ACC_HEAD H
        WHERE COALESCE(H.P_HEAD_ID, 0) = 0 OR H.P_HEAD_ID = H.ID
           OR NOT EXISTS (SELECT 1 FROM M_ACC_HEAD P WHERE P.ID = H.P_HEAD_ID)
        UNION ALL
        SELECT C.ID, C.HEAD_NAME, C.P_HEAD_ID, C.SORT_NO, C.EXPANDED, X.HEAD_TYPE,
               CASE WHEN X.NEW_TOP THEN 0 ELSE P.LVL + 1 END,
               (CASE WHEN X.NEW_TOP THEN 0 ELSE P.ID END)::smallint,
               CASE WHEN X.NEW_TOP THEN ARRAY[C.SORT_NO::integer, C.ID::integer] ELSE P.PATH || ARRAY[C.SORT_NO::integer, C.ID::integer] END,
               P.IDS || C.ID::integer,
               X.NEW_TOP OR (P.SHOWN AND P.EXPANDED)
        FROM M_ACC_HEAD C
        JOIN HT P ON C.P_HEAD_ID = P.ID AND C.ID <> P.ID AND NOT C.ID = ANY (P.IDS)
        CROSS JOIN LATERAL (SELECT COALESCE(NULLIF(UPPER(BTRIM(C.HEAD_TYPE)), ''), P.HEAD_TYPE) AS HEAD_TYPE) T
        CROSS JOIN LATERAL (SELECT T.HEAD_TYPE, T.HEAD_TYPE IS DISTINCT FROM P.HEAD_TYPE AS NEW_TOP) X
    )
    SELECT ID, HEAD_NAME, P_HEAD_ID, SORT_NO, EXPANDED, HEAD_TYPE, LVL, TOP_P_ID, PATH, IDS, SHOWN FROM HT
$$;

-- Balances of the accounts under heads of the given types, positive on the type's natural side
-- (credit for BL, PI, TS; debit for BA, PE, TP); the opening only when p_with_open.
CREATE FUNCTION RPT_ACC_BAL(p_types text[], p_from date, p_to date, p_with_open boolean)
RETURNS TABLE (ACC_ID smallint, ACC_NAME text, HEAD_ID smallint, HEAD_TYPE text, AMOUNT numeric)
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    SELECT A.ID, A.ACC_NAME::text, H.ID, H.HEAD_TYPE,
           (CASE WHEN H.HEAD_TYPE IN ('BL', 'PI', 'TS') THEN 1 ELSE -1 END)
           * (B.CR_AMT - B.DR_AMT + CASE WHEN p_with_open THEN B.OP_CR_AMT - B.OP_DR_AMT ELSE 0 END)
    FROM RPT_ACC_AMT(p_from, p_to) B
    JOIN M_ACCOUNT A ON A.ID = B.ACC_ID
    JOIN RPT_HEAD_TREE() H ON H.ID = A.ACC_HEAD_ID
    WHERE H.HEAD_TYPE = ANY (p_types)
$$;

-- Link to the voucher's own entry page.
CREATE FUNCTION RPT_VOU_LINK(p_type text, p_id integer)
RETURNS text
LANGUAGE sql IMMUTABLE AS
$$
    SELECT CASE p_type WHEN 'JRN' THEN '/journal' WHEN 'RECC' THEN '/receiptcash' WHEN 'RECB' THEN '/receiptbank'
                       WHEN 'PAYC' THEN '/paymentcash' WHEN 'PAYB' THEN '/paymentbank' END || '?EntryID=' || p_id
$$;

-- Sum of the balances of one type's accounts on its natural side.
CREATE FUNCTION RPT_TYPE_TOTAL(p_type text, p_from date, p_to date, p_with_open boolean)
RETURNS numeric
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    SELECT COALESCE(SUM(AMOUNT), 0) FROM RPT_ACC_BAL(ARRAY[p_type], p_from, p_to, p_with_open)
$$;

-- A statement row (M_PNLModel).
CREATE TYPE PNL_ROW AS
(
    COMP_ID smallint,
    VIEW_OF text,
    SR smallint,
    LVL_SPACE smallint,
    ACC_NAME text,
    AMOUNT numeric,
    P_HEAD_ID smallint,
    HEAD_TYPE text,
    ACC_HEAD_ID smallint,
    EXPANDED boolean,
    ACC_ID smallint,
    H_A char(1),
    HEAD_SORT_NO smallint,
    ACC_SORT_NO smallint
);

-- The sides of a statement, one after the other in p_types order, in display order and numbered (SR skips 999).
-- Each side walks its heads depth-first by SORT_NO: a head row ('H', LVL_SPACE = depth, P_HEAD_ID = parent head,
-- 0 at the top, EXPANDED as stored) with its total, then, when the head is EXPANDED, its sub-heads and then its
-- accounts ('A', P_HEAD_ID = the head, EXPANDED true). Sub-heads and accounts at nil are left out. An optional lead
-- row (p_lead_*, e.g. the gross result brought into the profit and loss account) opens its side.
CREATE FUNCTION RPT_STATEMENT(p_comp_id integer, p_view_of text, p_types text[], p_from date, p_to date,
                              p_with_open boolean, p_lead_name text DEFAULT NULL, p_lead_type text DEFAULT NULL,
                              p_lead_amt numeric DEFAULT 0)
RETURNS SETOF PNL_ROW
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    WITH H AS (SELECT * FROM RPT_HEAD_TREE() WHERE HEAD_TYPE = ANY (p_types)),
    B AS (SELECT B.*, H.IDS FROM RPT_ACC_BAL(p_types, p_from, p_to, p_with_open) B JOIN H ON H.ID = B.HEAD_ID),
    HT AS (
        SELECT H.*,
               (SELECT COALESCE(SUM(B.AMOUNT), 0) FROM B WHERE B.HEAD_TYPE = H.HEAD_TYPE AND H.ID = ANY (B.IDS)) AS AMOUNT,
               EXISTS (SELECT 1 FROM B WHERE B.HEAD_TYPE = H.HEAD_TYPE AND H.ID = ANY (B.IDS) AND B.AMOUNT <> 0) AS USED
        FROM H WHERE H.SHOWN
    ),
    R (ORD_TYPE, ORD, LVL_SPACE, ACC_NAME, AMOUNT, P_HEAD_ID, HEAD_TYPE, ACC_HEAD_ID, EXPANDED, ACC_ID, H_A,
       HEAD_SORT_NO, ACC_SORT_NO) AS (
        SELECT ARRAY_POSITION(p_types, p_lead_type), ARRAY[0], 0, p_lead_name, p_lead_amt, 0, p_lead_type, 0, false, 0,
               'H', 0, 0
        WHERE p_lead_name IS NOT NULL AND p_lead_amt <> 0
        UNION ALL
        SELECT ARRAY_POSITION(p_types, HT.HEAD_TYPE), HT.PATH, HT.LVL, HT.HEAD_NAME, HT.AMOUNT, HT.TOP_P_ID, HT.HEAD_TYPE,
               HT.ID, HT.EXPANDED, 0, 'H', HT.SORT_NO, 0
        FROM HT WHERE HT.LVL = 0 OR HT.USED
        UNION ALL
        SELECT ARRAY_POSITION(p_types, HT.HEAD_TYPE),
               HT.PATH || ARRAY[100000, ROW_NUMBER() OVER (PARTITION BY HT.ID ORDER BY B.ACC_NAME, B.ACC_ID)::integer],
               HT.LVL + 1, B.ACC_NAME, B.AMOUNT, HT.ID, HT.HEAD_TYPE, HT.ID, true, B.ACC_ID, 'A', HT.SORT_NO,
               ROW_NUMBER() OVER (PARTITION BY HT.ID ORDER BY B.ACC_NAME, B.ACC_ID)
        FROM B JOIN HT ON HT.ID = B.HEAD_ID
        WHERE HT.EXPANDED AND B.AMOUNT <> 0
    )
    SELECT p_comp_id::smallint, p_view_of, (CASE WHEN N >= 999 THEN N + 1 ELSE N END)::smallint, LVL_SPACE::smallint,
           ACC_NAME, AMOUNT, P_HEAD_ID::smallint, HEAD_TYPE, ACC_HEAD_ID::smallint, EXPANDED, ACC_ID::smallint,
           H_A::char(1), HEAD_SORT_NO::smallint, ACC_SORT_NO::smallint
    FROM (SELECT R.*, ROW_NUMBER() OVER (ORDER BY ORD_TYPE, ORD) AS N FROM R) X
    ORDER BY N
$$;

-- Issue 11 -------------------------------------------------------------------------------------------------------

-- /trialbalance (M_TRL_BAL): one row per account with an opening or a movement, with its head and parent head
-- (a root head is its own parent); no head or total rows, the page sums every row.
CREATE FUNCTION GET_TRIAL_BAL(fromDate text, toDate text, nCompanyID integer DEFAULT 0)
RETURNS TABLE (SR smallint, GAP text, HEAD_TYPE text, P_HEAD text, HEAD text, ACC_NAME text, OP_CR_AMT numeric,
               OP_DR_AMT numeric, CR_AMT numeric, DR_AMT numeric, CUR_CR_AMT numeric, CUR_DR_AMT numeric,
               P_HEAD_ID smallint, HEAD_ID smallint, ACC_ID smallint, HA char(1))
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    SELECT 2::smallint, ''::text, H.HEAD_TYPE, COALESCE(PH.HEAD_NAME, H.HEAD_NAME), H.HEAD_NAME, A.ACC_NAME::text,
           B.OP_CR_AMT, B.OP_DR_AMT, B.CR_AMT, B.DR_AMT,
           GREATEST(B.OP_CR_AMT + B.CR_AMT - B.OP_DR_AMT - B.DR_AMT, 0),
           GREATEST(B.OP_DR_AMT + B.DR_AMT - B.OP_CR_AMT - B.CR_AMT, 0),
           COALESCE(PH.ID, H.ID, 0)::smallint, COALESCE(H.ID, 0)::smallint, A.ID, 'A'::char(1)
    FROM RPT_ACC_AMT(GET_TRIAL_BAL.fromDate::date, GET_TRIAL_BAL.toDate::date) B
    JOIN M_ACCOUNT A ON A.ID = B.ACC_ID
    LEFT JOIN RPT_HEAD_TREE() H ON H.ID = A.ACC_HEAD_ID
    LEFT JOIN M_ACC_HEAD PH ON PH.ID = H.P_HEAD_ID
    WHERE B.OP_CR_AMT <> 0 OR B.OP_DR_AMT <> 0 OR B.CR_AMT <> 0 OR B.DR_AMT <> 0
    ORDER BY H.HEAD_TYPE, H.PATH, A.ACC_NAME, A.ID
$$;

-- A Tarij row (M_TARIJ); a type, because the page's argument ACC_HEAD_ID is also a result column.
CREATE TYPE TARIJ_ROW AS
(
    SR_NO smallint,
    ACC_HEAD_ID smallint,
    ACC_ID smallint,
    HEAD_NAME text,
    ACC_CODE text,
    ACC_NAME text,
    OP_CR_AMT numeric,
    OP_DR_AMT numeric,
    CR_AMT numeric,
    DR_AMT numeric,
    CUR_CR_AMT numeric,
    CUR_DR_AMT numeric
);

-- /tarij: one row per account with an opening or a movement under head ACC_HEAD_ID and its sub-heads (0: all
-- heads), ordered by head then account, HEAD_NAME the account's own head.
CREATE FUNCTION GET_TARIJ(FROM_DATE text, TO_DATE text, ACC_HEAD_ID integer DEFAULT 0)
RETURNS SETOF TARIJ_ROW
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    SELECT (ROW_NUMBER() OVER (ORDER BY H.HEAD_TYPE, H.PATH, A.ACC_NAME, A.ID))::smallint, A.ACC_HEAD_ID, A.ID,
           H.HEAD_NAME, A.ACC_CODE::text, A.ACC_NAME::text, B.OP_CR_AMT, B.OP_DR_AMT, B.CR_AMT, B.DR_AMT,
           GREATEST(B.OP_CR_AMT + B.CR_AMT - B.OP_DR_AMT - B.DR_AMT, 0),
           GREATEST(B.OP_DR_AMT + B.DR_AMT - B.OP_CR_AMT - B.CR_AMT, 0)
    FROM RPT_ACC_AMT(GET_TARIJ.FROM_DATE::date, GET_TARIJ.TO_DATE::date) B
    JOIN M_ACCOUNT A ON A.ID = B.ACC_ID
    LEFT JOIN RPT_HEAD_TREE() H ON H.ID = A.ACC_HEAD_ID
    WHERE (B.OP_CR_AMT <> 0 OR B.OP_DR_AMT <> 0 OR B.CR_AMT <> 0 OR B.DR_AMT <> 0)
      AND (COALESCE(GET_TARIJ.ACC_HEAD_ID, 0) = 0 OR GET_TARIJ.ACC_HEAD_ID = ANY (H.IDS))
    ORDER BY 1
$$;

-- Issue 12 -------------------------------------------------------------------------------------------------------

-- /ledger (M_LEDGER): per account, the opening row first, then each journal line of the period in date order, with
-- the other account, the voucher's type name, number, narration, cheque details and link. Accounts: COA_ID (comma
-- list); when it is empty the books in PUR_ID; when both are empty every account with an opening or a line. With
-- both lists given, only lines against a book in PUR_ID. CR_AMT: lines where the account is DR_ID; DR_AMT: CR_ID.
CREATE FUNCTION GET_LEDGER(S_DATE text, E_DATE text, COA_ID text DEFAULT '', PUR_ID text DEFAULT '')
RETURNS TABLE (MAIN_ID smallint, MAIN_ACC text, TRANS_TYPE text, TRANS_NAME text, VOU_DATE date, VOU_CHR text,
               VOU_NO integer, ACC_CODE text, ACC_NAME text, VOU_REF_NO text, VOU_LINK text, AVG_RATE numeric,
               TOT_QTY2 numeric, DR_AMT numeric, CR_AMT numeric, BAL_AMT numeric, BAL_TYPE text, REMARKS text,
               NARRATION text, CHQ_DETAILS text, VOUCHER_ID integer)
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    WITH P AS (SELECT GET_LEDGER.S_DATE::date AS S_DATE, GET_LEDGER.E_DATE::date AS E_DATE),
    CL AS (SELECT DISTINCT BTRIM(X)::smallint AS ID FROM STRING_TO_TABLE(COALESCE(GET_LEDGER.COA_ID, ''), ',') X WHERE BTRIM(X) <> ''),
    PL AS (SELECT DISTINCT BTRIM(X)::smallint AS ID FROM STRING_TO_TABLE(COALESCE(GET_LEDGER.PUR_ID, ''), ',') X WHERE BTRIM(X) <> ''),
    AMT AS (SELECT B.* FROM P, RPT_ACC_AMT(P.S_DATE, P.E_DATE) B),
    SEL AS (
        SELECT ID FROM CL
        UNION SELECT ID FROM PL WHERE NOT EXISTS (SELECT 1 FROM CL)
        UNION SELECT ACC_ID FROM AMT WHERE NOT EXISTS (SELECT 1 FROM CL) AND NOT EXISTS (SELECT 1 FROM PL)
    ),
    L AS (
        SELECT S.ID AS MAIN_ID, J.*, CASE WHEN J.DR_ID = S.ID THEN J.CR_ID ELSE J.DR_ID END AS OTH_ID,
               CASE WHEN J.DR_ID = S.ID THEN J.AMOUNT ELSE 0 END AS L_CR, CASE WHEN J.CR_ID = S.ID THEN J.AMOUNT ELSE 0 END AS L_DR
        FROM SEL S CROSS JOIN P JOIN T_JOURNAL J ON (J.DR_ID = S.ID OR J.CR_ID = S.ID)
        WHERE J.VOU_DATE BETWEEN P.S_DATE AND P.E_DATE
    ),
    R AS (
        SELECT S.ID AS MAIN_ID, 0 AS ORD, NULL::text AS TRANS_TYPE, NULL::text AS TRANS_NAME, P.S_DATE AS VOU_DATE,
               NULL::text AS VOU_CHR, 0 AS VOU_NO, NULL::text AS ACC_CODE, 'Opening Balance' AS ACC_NAME,
               NULL::text AS VOU_REF_NO, NULL::text AS VOU_LINK, COALESCE(B.OP_DR_AMT, 0) AS DR_AMT,
               COALESCE(B.OP_CR_AMT, 0) AS CR_AMT, NULL::text AS REMARKS, NULL::text AS NARRATION,
               NULL::text AS CHQ_DETAILS, 0 AS VOUCHER_ID, 0 AS SR_NO, 0 AS ID
        FROM SEL S CROSS JOIN P LEFT JOIN AMT B ON B.ACC_ID = S.ID
        UNION ALL
        SELECT L.MAIN_ID, 1, L.VOU_TYPE::text, SL.STD_VALUE, L.VOU_DATE, L.VOU_CHR, L.VOU_NO, OA.ACC_CODE::text,
               OA.ACC_NAME::text, L.VOU_REF_NO, RPT_VOU_LINK(L.VOU_TYPE, L.LINK_ID), L.L_DR, L.L_CR, L.REMARKS, L.NARRATION,
               NULLIF(CONCAT_WS(', ', NULLIF(L.CHQ_NO, ''), TO_CHAR(L.CHQ_DATE, 'DD-MM-YYYY'), NULLIF(L.CHQ_BANK, '')), ''),
               L.LINK_ID, L.SR_NO, L.ID
        FROM L
        LEFT JOIN M_ACCOUNT OA ON OA.ID = L.OTH_ID
        LEFT JOIN M_STD_LIST SL ON SL.LIST_NAME = 'ACC_ENTRY_TYPE' AND SL.STD_CODE = L.VOU_TYPE
        WHERE NOT EXISTS (SELECT 1 FROM CL) OR NOT EXISTS (SELECT 1 FROM PL) OR L.OTH_ID IN (SELECT ID FROM PL)
    )
    SELECT X.MAIN_ID, MA.ACC_NAME::text, X.TRANS_TYPE, X.TRANS_NAME, X.VOU_DATE, X.VOU_CHR, X.VOU_NO, X.ACC_CODE,
           X.ACC_NAME, X.VOU_REF_NO, X.VOU_LINK, 0::numeric, 0::numeric, X.DR_AMT, X.CR_AMT,
           ABS(X.BAL), CASE WHEN X.BAL >= 0 THEN 'Cr.' ELSE 'Dr.' END, X.REMARKS, X.NARRATION, X.CHQ_DETAILS, X.VOUCHER_ID
    FROM (SELECT R.*, SUM(R.CR_AMT - R.DR_AMT) OVER (PARTITION BY R.MAIN_ID ORDER BY R.ORD, R.VOU_DATE,
                 COALESCE(R.VOU_CHR, ''), R.VOU_NO, R.SR_NO, R.ID) AS BAL FROM R) X
    JOIN M_ACCOUNT MA ON MA.ID = X.MAIN_ID
    ORDER BY MA.ACC_NAME, X.MAIN_ID, X.ORD, X.VOU_DATE, COALESCE(X.VOU_CHR, ''), X.VOU_NO, X.SR_NO, X.ID
$$;

-- /cashdaybook (V_DAY_BOOK) for cash account ACC_ID: the opening once, on FROM_DATE (side L, P_ACC_NAME empty so it
-- sorts first), then receipts (lines where the cash is CR_ID) on side L and payments (cash is DR_ID) on side R.
-- ACC_NAME: the other account; P_ACC_NAME: its parent account (M_ACCOUNT.P_ACC_ID), '' when none. SUMMARY: one row
-- per day, side and account; else one row per line. TOT_AMT: CASH_AMT + OTHER_AMT, and under a parent account the
-- total of that parent's rows of the day and side (the page shows it once, on the parent's heading). OTHER_AMT
-- (non-cash) is 0: LEDGER_TYPE 1 is the cash book.
CREATE FUNCTION GET_DAY_BOOK(ACC_ID integer, FROM_DATE text, TO_DATE text, SUMMARY boolean DEFAULT false,
                             LEDGER_TYPE integer DEFAULT 1)
RETURNS TABLE (VOU_DATE date, VOU_TYPE text, VOU_NO text, P_ACC_NAME text, ACC_NAME text, NARRATION text,
               CASH_AMT numeric, OTHER_AMT numeric, TOT_AMT numeric, SIDE char(1), VOU_LINK text)
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    WITH P AS (SELECT GET_DAY_BOOK.ACC_ID::smallint AS CASH_ID, GET_DAY_BOOK.FROM_DATE::date AS F_DATE,
                      GET_DAY_BOOK.TO_DATE::date AS T_DATE, COALESCE(GET_DAY_BOOK.SUMMARY, false) AS SUMMARY),
    L AS (
        SELECT J.VOU_DATE, CASE WHEN J.CR_ID = P.CASH_ID THEN 'L' ELSE 'R' END AS SIDE,
               CASE WHEN J.CR_ID = P.CASH_ID THEN J.DR_ID ELSE J.CR_ID END AS OTH_ID, J.AMOUNT, J.VOU_TYPE, J.VOU_CHR,
               J.VOU_NO, J.NARRATION, J.LINK_ID, J.SR_NO, J.ID
        FROM P JOIN T_JOURNAL J ON (J.CR_ID = P.CASH_ID OR J.DR_ID = P.CASH_ID) AND J.CR_ID <> J.DR_ID
        WHERE J.VOU_DATE BETWEEN P.F_DATE AND P.T_DATE
    ),
    D AS (
        SELECT L.VOU_DATE, L.SIDE, L.OTH_ID, SL.STD_VALUE AS VOU_TYPE, COALESCE(L.VOU_CHR || '/', '') || L.VOU_NO AS VOU_NO,
               L.NARRATION, L.AMOUNT, RPT_VOU_LINK(L.VOU_TYPE, L.LINK_ID) AS VOU_LINK, L.VOU_CHR, L.VOU_NO AS NO, L.SR_NO, L.ID
        FROM L CROSS JOIN P
        LEFT JOIN M_STD_LIST SL ON SL.LIST_NAME = 'ACC_ENTRY_TYPE' AND SL.STD_CODE = L.VOU_TYPE
        WHERE NOT P.SUMMARY
        UNION ALL
        SELECT L.VOU_DATE, L.SIDE, L.OTH_ID, NULL, NULL, NULL, SUM(L.AMOUNT), NULL, NULL, 0, 0, 0
        FROM L CROSS JOIN P
        WHERE P.SUMMARY
        GROUP BY L.VOU_DATE, L.SIDE, L.OTH_ID
    ),
    R AS (
        SELECT D.*, A.ACC_NAME::text AS ACC_NAME, COALESCE(PA.ACC_NAME::text, '') AS P_ACC_NAME
        FROM D LEFT JOIN M_ACCOUNT A ON A.ID = D.OTH_ID LEFT JOIN M_ACCOUNT PA ON PA.ID = A.P_ACC_ID AND A.P_ACC_ID <> 0
    )
    SELECT VOU_DATE, VOU_TYPE, VOU_NO, P_ACC_NAME, ACC_NAME, NARRATION, CASH_AMT, 0::numeric, TOT_AMT, SIDE::char(1), VOU_LINK
    FROM (
        SELECT 0::bigint AS N, P.F_DATE AS VOU_DATE, NULL::text AS VOU_TYPE, NULL::text AS VOU_NO, '' AS P_ACC_NAME,
               'OPENING BALANCE' AS ACC_NAME, NULL::text AS NARRATION, COALESCE(B.OP_DR_AMT - B.OP_CR_AMT, 0) AS CASH_AMT,
               COALESCE(B.OP_DR_AMT - B.OP_CR_AMT, 0) AS TOT_AMT, 'L' AS SIDE, NULL::text AS VOU_LINK
        FROM P LEFT JOIN RPT_ACC_AMT(P.F_DATE, P.F_DATE) B ON B.ACC_ID = P.CASH_ID
        UNION ALL
        SELECT ROW_NUMBER() OVER (ORDER BY R.VOU_DATE, R.SIDE, R.P_ACC_NAME, COALESCE(R.VOU_CHR, ''), R.NO, R.ACC_NAME, R.SR_NO, R.ID),
               R.VOU_DATE, R.VOU_TYPE, R.VOU_NO, R.P_ACC_NAME, R.ACC_NAME, R.NARRATION, R.AMOUNT,
               CASE WHEN R.P_ACC_NAME = '' THEN R.AMOUNT ELSE SUM(R.AMOUNT) OVER (PARTITION BY R.VOU_DATE, R.SIDE, R.P_ACC_NAME) END,
               R.SIDE, R.VOU_LINK
        FROM R
    ) X
    ORDER BY N
$$;

-- /accregister (M_VOUCHER): one row per voucher line of type eTypeCode ('' all), dated FDATE to TDATE, with prefix
-- cSrchChr when given and numbers nSrchFrom to nSrchTo when nSrchFrom > 0 (to the end when nSrchTo is 0), in
-- voucher order. CR_ACC_NAME: the line's DR_ID account (the screen's credit side); DR_ACC_NAME: its CR_ID account.
CREATE FUNCTION GET_VOUCHERS(FDATE text, TDATE text, eTypeCode text DEFAULT '', cSrchChr text DEFAULT NULL,
                             nSrchFrom integer DEFAULT 0, nSrchTo integer DEFAULT 0)
RETURNS TABLE (TRANS_TYPE text, TRANS_NAME text, VOU_CHR text, VOU_NO integer, VOU_DATE date, SR_NO integer,
               CR_ACC_NAME text, DR_ACC_NAME text, VOU_REF_NO text, NET_AMOUNT numeric, NARRATION text, REMARKS text,
               REF_ACC_NAME text, VOU_LINK text, VOUCHER_ID integer)
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    SELECT V.TRANS_TYPE::text, SL.STD_VALUE, V.VOU_CHR, V.VOU_NO, V.VOU_DATE, VD.SR_NO::integer, CA.ACC_NAME::text,
           DA.ACC_NAME::text, NULL::text, VD.AMOUNT, VD.NARRATION, V.REMARKS, RA.ACC_NAME::text,
           RPT_VOU_LINK(V.TRANS_TYPE, V.ID), V.ID
    FROM T_VOUCHER V
    JOIN T_VOUCHER_DET VD ON VD.VOUCHER_ID = V.ID
    LEFT JOIN M_ACCOUNT CA ON CA.ID = VD.DR_ID
    LEFT JOIN M_ACCOUNT DA ON DA.ID = VD.CR_ID
    LEFT JOIN M_ACCOUNT RA ON RA.ID = COALESCE(NULLIF(VD.REF_ACC_ID, 0), V.REF_ACC_ID)
    LEFT JOIN M_STD_LIST SL ON SL.LIST_NAME = 'ACC_ENTRY_TYPE' AND SL.STD_CODE = V.TRANS_TYPE
    WHERE (COALESCE(GET_VOUCHERS.eTypeCode, '') = '' OR V.TRANS_TYPE = GET_VOUCHERS.eTypeCode)
      AND V.VOU_DATE BETWEEN GET_VOUCHERS.FDATE::date AND GET_VOUCHERS.TDATE::date
      AND (COALESCE(GET_VOUCHERS.cSrchChr, '') = '' OR COALESCE(V.VOU_CHR, '') = GET_VOUCHERS.cSrchChr)
      AND (COALESCE(GET_VOUCHERS.nSrchFrom, 0) <= 0 OR (V.VOU_NO >= GET_VOUCHERS.nSrchFrom
           AND (COALESCE(GET_VOUCHERS.nSrchTo, 0) <= 0 OR V.VOU_NO <= GET_VOUCHERS.nSrchTo)))
    ORDER BY V.VOU_DATE, COALESCE(V.VOU_CHR, ''), V.VOU_NO, V.ID, VD.SR_NO, VD.ID
$$;

-- Issue 13 -------------------------------------------------------------------------------------------------------
-- Statement amounts are the accounts' balances at the end date (opening included; on the trading page only when
-- WITH_OPEN). Each statement closes with a bold SR 999 row on the side it balances.

-- /balancesheet: liabilities (BL), then assets (BA); SR 999 the net result of the PI, PE, TS and TP accounts, a
-- profit on the liabilities side, a loss on the assets side.
CREATE FUNCTION GET_BS(SDATE text, EDATE text, CMPID integer DEFAULT 0, MODE integer DEFAULT 1)
RETURNS SETOF PNL_ROW
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    WITH P AS (SELECT GET_BS.SDATE::date AS F, GET_BS.EDATE::date AS T, COALESCE(GET_BS.CMPID, 0) AS CMP),
    N AS (SELECT RPT_TYPE_TOTAL('PI', F, T, true) + RPT_TYPE_TOTAL('TS', F, T, true)
               - RPT_TYPE_TOTAL('PE', F, T, true) - RPT_TYPE_TOTAL('TP', F, T, true) AS NET FROM P)
    SELECT * FROM (
        SELECT S.* FROM P, RPT_STATEMENT(P.CMP, 'BS', ARRAY['BL', 'BA'], P.F, P.T, true) S
        UNION ALL
        SELECT P.CMP::smallint, 'BS', 999::smallint, 0::smallint,
               CASE WHEN N.NET >= 0 THEN 'Net Profit' ELSE 'Net Loss' END, ABS(N.NET), 0::smallint,
               CASE WHEN N.NET >= 0 THEN 'BL' ELSE 'BA' END, 0::smallint, false, 0::smallint, 'H'::char(1), 0::smallint, 0::smallint
        FROM P, N
    ) R
    ORDER BY R.SR = 999, R.SR
$$;

-- /profitloss: expenses (PE), then incomes (PI). The trading account's gross result opens the side it falls on
-- (profit with the incomes); SR 999 the net result, a profit on the expenses side, a loss on the incomes side.
CREATE FUNCTION GET_PNL(F_DATE text, T_DATE text, nCompanyID integer DEFAULT 0, Flag integer DEFAULT 1)
RETURNS SETOF PNL_ROW
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    WITH P AS (SELECT GET_PNL.F_DATE::date AS F, GET_PNL.T_DATE::date AS T, COALESCE(GET_PNL.nCompanyID, 0) AS CMP),
    G AS (SELECT RPT_TYPE_TOTAL('TS', F, T, true) - RPT_TYPE_TOTAL('TP', F, T, true) AS GROSS FROM P),
    N AS (SELECT G.GROSS + RPT_TYPE_TOTAL('PI', F, T, true) - RPT_TYPE_TOTAL('PE', F, T, true) AS NET FROM P, G)
    SELECT * FROM (
        SELECT S.* FROM P, G, RPT_STATEMENT(P.CMP, 'PNL', ARRAY['PE', 'PI'], P.F, P.T, true,
                   CASE WHEN G.GROSS >= 0 THEN 'Gross Profit' ELSE 'Gross Loss' END,
                   CASE WHEN G.GROSS >= 0 THEN 'PI' ELSE 'PE' END, ABS(G.GROSS)) S
        UNION ALL
        SELECT P.CMP::smallint, 'PNL', 999::smallint, 0::smallint,
               CASE WHEN N.NET >= 0 THEN 'Net Profit' ELSE 'Net Loss' END, ABS(N.NET), 0::smallint,
               CASE WHEN N.NET >= 0 THEN 'PE' ELSE 'PI' END, 0::smallint, false, 0::smallint, 'H'::char(1), 0::smallint, 0::smallint
        FROM P, N
    ) R
    ORDER BY R.SR = 999, R.SR
$$;

-- /trading: purchases (TP), then sales (TS); SR 999 the gross result, a profit on the purchase side, a loss on the
-- sales side. WITH_OPEN 0: the period's movements only.
CREATE FUNCTION GET_TRADING(FDATE text, TDATE text, COMPANY_ID integer DEFAULT 0, VISIBLE integer DEFAULT 1,
                            WITH_OPEN integer DEFAULT 1)
RETURNS SETOF PNL_ROW
LANGUAGE sql STABLE SET search_path FROM CURRENT AS
$$
    WITH P AS (SELECT GET_TRADING.FDATE::date AS F, GET_TRADING.TDATE::date AS T, COALESCE(GET_TRADING.COMPANY_ID, 0) AS CMP,
                      COALESCE(GET_TRADING.WITH_OPEN, 1) <> 0 AS W),
    G AS (SELECT RPT_TYPE_TOTAL('TS', F, T, W) - RPT_TYPE_TOTAL('TP', F, T, W) AS GROSS FROM P)
    SELECT * FROM (
        SELECT S.* FROM P, RPT_STATEMENT(P.CMP, 'TRD', ARRAY['TP', 'TS'], P.F, P.T, P.W) S
        UNION ALL
        SELECT P.CMP::smallint, 'TRD', 999::smallint, 0::smallint,
               CASE WHEN G.GROSS >= 0 THEN 'Gross Profit' ELSE 'Gross Loss' END, ABS(G.GROSS), 0::smallint,
               CASE WHEN G.GROSS >= 0 THEN 'TP' ELSE 'TS' END, 0::smallint, false, 0::smallint, 'H'::char(1), 0::smallint, 0::smallint
        FROM P, G
    ) R
    ORDER BY R.SR = 999, R.SR
$$;
