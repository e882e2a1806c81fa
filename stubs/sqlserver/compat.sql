-- Stands in for the SQL Server built-ins the given SQL calls (isnull, rtrim of numbers, getdate, object_id, text + text, bit = 1).
SET search_path = public;

CREATE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';

-- Only the numeric overload: smallint, integer and bigint all reach it; a second one makes rtrim(smallint) ambiguous.
CREATE FUNCTION rtrim(numeric) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1::text';

CREATE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT LOCALTIMESTAMP';

-- OBJECT_ID('acc2026.[T_VOUCHER_BILL_ADJ]'): the table's oid, NULL when it does not exist.
CREATE FUNCTION object_id(p_name text) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT to_regclass(replace(replace(p_name, '[', ''), ']', ''))::oid::integer $$;

-- 'a' + 'b' string concatenation (NULL in, NULL out, as SQL Server does).
CREATE FUNCTION text_plus(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1 || $2';
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = text_plus);

-- IS_ACTIVE = 1, PAY_TYPE = 1 on boolean columns.
CREATE FUNCTION bool_eq_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = ($2 <> 0)';
CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = bool_eq_int);
