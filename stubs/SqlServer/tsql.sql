-- Stand-in for SQL Server: the T-SQL functions and operator that the callers use, loaded into every
-- database of the PostgreSQL cluster behind the TDS front.

-- ISNULL(datetime, '') gives 1900-01-01 for '', as SQL Server converts it.
CREATE OR REPLACE FUNCTION isnull(timestamp, text) RETURNS timestamp
    LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, CASE WHEN $2 = '' THEN timestamp '1900-01-01' ELSE $2::timestamp END) $$;
CREATE OR REPLACE FUNCTION isnull(numeric, numeric) RETURNS numeric
    LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION isnull(text, anyelement) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2::text) $$;

-- STUFF(text, start, length, replacement); NULL text gives NULL.
CREATE OR REPLACE FUNCTION stuff(text, integer, integer, text) RETURNS text
    LANGUAGE sql IMMUTABLE STRICT AS $$ SELECT overlay($1 PLACING $4 FROM $2 FOR $3) $$;

-- String concatenation with +.
CREATE OR REPLACE FUNCTION tsql_concat(text, text) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$ SELECT $1 || $2 $$;
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = tsql_concat);
