-- Stand-in for Microsoft SQL Server (no registry serves it), loaded into PostgreSQL by
-- stubs/services when the database is missing:
--  * schema sys: SQL Server's system procedures that the project calls, as functions over
--    PostgreSQL's catalogue, their result columns named and ordered as SQL Server documents them
--    and their types given SQL Server's names;
--  * schema public: a small demo firm database with the application's own procedures and the
--    settings database's procedures.
-- Identifiers are unquoted, so names match whatever their case, as under SQL Server's default
-- collation; the schema public is owned by dbo.

CREATE SCHEMA sys;

-- SQL Server's name and numbers for a PostgreSQL type: type name, SqlDbType (managed), ODBC type,
-- precision, length in bytes, scale.
CREATE FUNCTION sys.ss_type(typ oid, typmod int, is_identity boolean DEFAULT false,
    OUT type_name text, OUT managed smallint, OUT odbc smallint, OUT prec int, OUT len int, OUT scale smallint)
LANGUAGE plpgsql IMMUTABLE AS $$
BEGIN
    SELECT m.name, m.managed, m.odbc, m.prec, m.len, m.scale
        INTO type_name, managed, odbc, prec, len, scale
    FROM (VALUES
        ('int4'::regtype, 'int', 8, 4, 10, 4, 0),
        ('int8'::regtype, 'bigint', 0, -5, 19, 8, 0),
        ('int2'::regtype, 'smallint', 16, 5, 5, 2, 0),
        ('bool'::regtype, 'bit', 2, -7, 1, 1, 0),
        ('numeric'::regtype, 'decimal', 5, 3, 38, 17, 0),
        ('money'::regtype, 'money', 9, 3, 19, 8, 4),
        ('float8'::regtype, 'float', 6, 6, 15, 8, 0),
        ('float4'::regtype, 'real', 13, 7, 7, 4, 0),
        ('timestamp'::regtype, 'datetime', 4, 11, 23, 16, 3),
        ('timestamptz'::regtype, 'datetime', 4, 11, 23, 16, 3),
        ('date'::regtype, 'date', 31, 9, 10, 6, 0),
        ('uuid'::regtype, 'uniqueidentifier', 14, -11, 36, 16, 0),
        ('bytea'::regtype, 'varbinary', 21, -3, 0, 0, 0),
        ('varchar'::regtype, 'varchar', 22, 12, 0, 0, 0),
        ('bpchar'::regtype, 'char', 3, 1, 0, 0, 0)
    ) AS m(oid, name, managed, odbc, prec, len, scale)
    WHERE m.oid = typ;
    IF type_name IS NULL THEN
        SELECT 'nvarchar', 12, -9, 0, 0, 0 INTO type_name, managed, odbc, prec, len, scale;
    END IF;
    IF typ = 'numeric'::regtype AND typmod > 0 THEN
        prec := (typmod - 4) >> 16;
        scale := (typmod - 4) & 65535;
    ELSIF typ IN ('varchar'::regtype, 'bpchar'::regtype) AND typmod > 0 THEN
        prec := typmod - 4;
        len := typmod - 4;
    END IF;
    IF is_identity THEN
        type_name := type_name || ' identity';
    END IF;
END
$$;

-- sp_tables: @table_type is a list of quoted types, such as 'TABLE','VIEW' with the quotes.
CREATE FUNCTION sys.sp_tables(table_name text DEFAULT NULL, table_owner text DEFAULT NULL,
    table_qualifier text DEFAULT NULL, table_type text DEFAULT NULL, fusepattern boolean DEFAULT true)
RETURNS TABLE("TABLE_QUALIFIER" text, "TABLE_OWNER" text, "TABLE_NAME" text, "TABLE_TYPE" text, "REMARKS" text)
LANGUAGE sql STABLE AS $$
    SELECT current_database()::text, 'dbo', c.relname::text, t.kind, NULL::text
    FROM pg_class c
    JOIN pg_namespace n ON n.oid = c.relnamespace AND n.nspname = 'public'
    CROSS JOIN LATERAL (SELECT CASE WHEN c.relkind IN ('v', 'm') THEN 'VIEW' ELSE 'TABLE' END AS kind) t
    WHERE c.relkind IN ('r', 'p', 'v', 'm')
      AND (sp_tables.table_name IS NULL OR c.relname ILIKE sp_tables.table_name)
      AND (sp_tables.table_type IS NULL OR position('''' || t.kind || '''' IN upper(sp_tables.table_type)) > 0)
    ORDER BY 4, 3
$$;

CREATE FUNCTION sys.sp_columns(table_name text, table_owner text DEFAULT NULL, table_qualifier text DEFAULT NULL,
    column_name text DEFAULT NULL, odbcver int DEFAULT 2)
RETURNS TABLE("TABLE_QUALIFIER" text, "TABLE_OWNER" text, "TABLE_NAME" text, "COLUMN_NAME" text,
    "DATA_TYPE" smallint, "TYPE_NAME" text, "PRECISION" int, "LENGTH" int, "SCALE" smallint, "RADIX" smallint,
    "NULLABLE" smallint, "REMARKS" text, "COLUMN_DEF" text, "SQL_DATA_TYPE" smallint, "SQL_DATETIME_SUB" smallint,
    "CHAR_OCTET_LENGTH" int, "ORDINAL_POSITION" int, "IS_NULLABLE" text, "SS_DATA_TYPE" smallint)
LANGUAGE sql STABLE AS $$
    SELECT current_database()::text, 'dbo', c.relname::text, a.attname::text,
        t.odbc, t.type_name, t.prec, t.len, t.scale, 10::smallint,
        (NOT a.attnotnull)::int::smallint, NULL::text, pg_get_expr(d.adbin, d.adrelid),
        t.odbc, NULL::smallint, CASE WHEN t.odbc IN (12, 1, -9) THEN t.len END, a.attnum::int,
        CASE WHEN a.attnotnull THEN 'NO' ELSE 'YES' END, NULL::smallint
    FROM pg_class c
    JOIN pg_namespace n ON n.oid = c.relnamespace AND n.nspname = 'public'
    JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped
    LEFT JOIN pg_attrdef d ON d.adrelid = c.oid AND d.adnum = a.attnum
    CROSS JOIN LATERAL sys.ss_type(a.atttypid, a.atttypmod,
        a.attidentity <> '' OR coalesce(pg_get_expr(d.adbin, d.adrelid), '') LIKE 'nextval(%') t
    WHERE c.relname ILIKE sp_columns.table_name
      AND (sp_columns.column_name IS NULL OR a.attname ILIKE sp_columns.column_name)
    ORDER BY a.attnum
$$;

CREATE FUNCTION sys.sp_pkeys(table_name text, table_owner text DEFAULT NULL, table_qualifier text DEFAULT NULL)
RETURNS TABLE("TABLE_QUALIFIER" text, "TABLE_OWNER" text, "TABLE_NAME" text, "COLUMN_NAME" text,
    "KEY_SEQ" smallint, "PK_NAME" text)
LANGUAGE sql STABLE AS $$
    SELECT current_database()::text, 'dbo', c.relname::text, a.attname::text, k.seq::smallint, con.conname::text
    FROM pg_constraint con
    JOIN pg_class c ON c.oid = con.conrelid
    JOIN pg_namespace n ON n.oid = c.relnamespace AND n.nspname = 'public'
    CROSS JOIN LATERAL unnest(con.conkey) WITH ORDINALITY AS k(attnum, seq)
    JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum = k.attnum
    WHERE con.contype = 'p' AND c.relname ILIKE sp_pkeys.table_name
    ORDER BY k.seq
$$;

-- The parameters of a public function, in order, after the return value that SQL Server lists first.
CREATE FUNCTION sys.function_parameters(procedure_name text)
RETURNS TABLE(proc_name text, ordinal int, name text, mode smallint, typ oid, typmod int)
LANGUAGE sql STABLE AS $$
    SELECT p.proname::text, 0, '@RETURN_VALUE', 4::smallint, 'int4'::regtype::oid, -1
    FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace AND n.nspname = 'public'
    WHERE p.proname ILIKE procedure_name
    UNION ALL
    SELECT p.proname::text, a.i::int, '@' || p.proargnames[a.i], 1::smallint, p.proargtypes[a.i - 1], -1
    FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace AND n.nspname = 'public'
    CROSS JOIN LATERAL generate_series(1, p.pronargs) AS a(i)
    WHERE p.proname ILIKE procedure_name
    ORDER BY 2
$$;

CREATE FUNCTION sys.sp_sproc_columns(procedure_name text, procedure_owner text DEFAULT NULL,
    procedure_qualifier text DEFAULT NULL, column_name text DEFAULT NULL, odbcver int DEFAULT 2,
    fusepattern boolean DEFAULT true)
RETURNS TABLE("PROCEDURE_QUALIFIER" text, "PROCEDURE_OWNER" text, "PROCEDURE_NAME" text, "COLUMN_NAME" text,
    "COLUMN_TYPE" smallint, "DATA_TYPE" smallint, "TYPE_NAME" text, "PRECISION" int, "LENGTH" int,
    "SCALE" smallint, "RADIX" smallint, "NULLABLE" smallint, "REMARKS" text, "COLUMN_DEF" text,
    "SQL_DATA_TYPE" smallint, "SQL_DATETIME_SUB" smallint, "CHAR_OCTET_LENGTH" int, "ORDINAL_POSITION" int,
    "IS_NULLABLE" text, "SS_DATA_TYPE" smallint)
LANGUAGE sql STABLE AS $$
    SELECT current_database()::text, 'dbo', f.proc_name || ';1', f.name,
        CASE WHEN f.mode = 4 THEN 5 ELSE 1 END::smallint, t.odbc, t.type_name, t.prec, t.len, t.scale,
        10::smallint, 1::smallint, NULL::text, NULL::text, t.odbc, NULL::smallint,
        CASE WHEN t.odbc IN (12, 1, -9) THEN t.len END, f.ordinal, 'YES', NULL::smallint
    FROM sys.function_parameters(procedure_name) f
    CROSS JOIN LATERAL sys.ss_type(f.typ, f.typmod) t
    WHERE sp_sproc_columns.column_name IS NULL OR f.name ILIKE sp_sproc_columns.column_name
    ORDER BY f.ordinal
$$;

CREATE FUNCTION sys.sp_stored_procedures(sp_name text DEFAULT NULL, sp_owner text DEFAULT NULL,
    sp_qualifier text DEFAULT NULL, fusepattern boolean DEFAULT true)
RETURNS TABLE("PROCEDURE_QUALIFIER" text, "PROCEDURE_OWNER" text, "PROCEDURE_NAME" text,
    "NUM_INPUT_PARAMS" int, "NUM_OUTPUT_PARAMS" int, "NUM_RESULT_SETS" int, "REMARKS" text, "PROCEDURE_TYPE" smallint)
LANGUAGE sql STABLE AS $$
    SELECT current_database()::text, 'dbo', p.proname || ';1', -1, -1, -1, NULL::text, 2::smallint
    FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace AND n.nspname = 'public'
    WHERE sp_name IS NULL OR p.proname ILIKE sp_name
    ORDER BY 3
$$;

-- What SqlCommandBuilder.DeriveParameters calls on SQL Server 2008 and later.
CREATE FUNCTION sys.sp_procedure_params_100_managed(procedure_name text, group_number int DEFAULT NULL,
    procedure_schema text DEFAULT NULL, parameter_name text DEFAULT NULL)
RETURNS TABLE("PROCEDURE_CATALOG" text, "PROCEDURE_SCHEMA" text, "PROCEDURE_NAME" text, "PARAMETER_NAME" text,
    "ORDINAL_POSITION" int, "PARAMETER_TYPE" smallint, "MANAGED_DATA_TYPE" smallint,
    "CHARACTER_MAXIMUM_LENGTH" int, "NUMERIC_PRECISION" smallint, "NUMERIC_SCALE" smallint,
    "TYPE_CATALOG_NAME" text, "TYPE_SCHEMA_NAME" text, "TYPE_NAME" text, "XML_CATALOGNAME" text,
    "XML_SCHEMANAME" text, "XML_SCHEMACOLLECTIONNAME" text, "SS_DATETIME_PRECISION" int)
LANGUAGE sql STABLE AS $$
    SELECT current_database()::text, 'dbo', f.proc_name || ';1', f.name, f.ordinal, f.mode, t.managed,
        CASE WHEN t.odbc IN (12, 1, -9, -3) THEN t.len END, t.prec::smallint, t.scale, NULL::text, NULL::text,
        t.type_name, NULL::text, NULL::text, NULL::text, CASE WHEN t.managed = 4 THEN 3 END
    FROM sys.function_parameters(procedure_name) f
    CROSS JOIN LATERAL sys.ss_type(f.typ, f.typmod) t
    ORDER BY f.ordinal
$$;

-- The demo firm database.
CREATE TABLE fee_earner (code varchar(10) PRIMARY KEY, name varchar(100) NOT NULL, hourly_rate numeric(8,2), active boolean NOT NULL DEFAULT true);
CREATE TABLE branch (code varchar(10) PRIMARY KEY, name varchar(100) NOT NULL);
CREATE TABLE client (id serial, client_no varchar(10) PRIMARY KEY, name varchar(100) NOT NULL, branch varchar(10) REFERENCES branch, opened date);
CREATE TABLE matter (client_no varchar(10) REFERENCES client, matter_no int, description varchar(200), fee_earner varchar(10) REFERENCES fee_earner, value numeric(12,2), opened timestamp, matter_guid uuid, PRIMARY KEY (client_no, matter_no));
CREATE TABLE sysinfo (applicationtimeout int);
CREATE TABLE field_descriptions (table_name varchar(128), field_name varchar(128), description varchar(200));
CREATE TABLE table_descriptions (table_name varchar(128) PRIMARY KEY, description varchar(200));
CREATE TABLE domain_settings (domain_id varchar(100), application_key varchar(100), key_value varchar(1000), PRIMARY KEY (domain_id, application_key));
CREATE TABLE reports (id uuid PRIMARY KEY, name varchar(200) NOT NULL, layout bytea);

CREATE VIEW client_matters AS
    SELECT c.client_no, c.name AS client_name, m.matter_no, m.description, f.name AS fee_earner, m.value
    FROM client c JOIN matter m ON m.client_no = c.client_no LEFT JOIN fee_earner f ON f.code = m.fee_earner;

INSERT INTO branch VALUES ('LON', 'London'), ('LDS', 'Leeds');
INSERT INTO fee_earner VALUES ('JS', 'Jane Smith', 250.00, true), ('AB', 'Alan Brown', 180.50, true), ('OLD', 'Olive Dean', 120.00, false);
INSERT INTO client (client_no, name, branch, opened) VALUES ('C001', 'Acme Ltd', 'LON', '2019-04-01'), ('C002', 'O''Neil & Sons', 'LDS', '2021-09-15');
INSERT INTO matter VALUES ('C001', 1, 'Lease renewal', 'JS', 12500.00, '2024-02-01 09:30', 'a1b2c3d4-0000-4000-8000-000000000001'),
    ('C001', 2, 'Debt recovery', 'AB', 830.75, '2024-03-11 14:00', NULL), ('C002', 1, 'Probate', 'JS', 4200.00, NULL, NULL);
INSERT INTO sysinfo VALUES (45);
INSERT INTO field_descriptions VALUES ('client', 'client_no', 'Client number'), ('client', 'name', 'Client name'), ('client', 'branch', '');
INSERT INTO table_descriptions VALUES ('client', 'The firm''s clients'), ('matter', 'Matters opened for clients');
INSERT INTO domain_settings VALUES ('site.local', 'connString', 'Data Source=127.0.0.1,14330;Initial Catalog=osprey;User ID=osprey;Password=osprey'),
    ('site.local', 'smtpServer', '127.0.0.1'), ('site.local', 'MailErrorAddress', 'errors@site.example'), ('site.local', 'groupName', 'Site Group'),
    ('other.local', 'groupName', 'Other Group');

-- Demo stored procedures.
CREATE FUNCTION matters_for_client(clientno varchar, minvalue numeric DEFAULT 0)
RETURNS TABLE(matter_no int, description varchar, value numeric) LANGUAGE sql STABLE AS $$
    SELECT matter_no, description, value FROM matter WHERE client_no = clientno AND value >= minvalue ORDER BY matter_no
$$;
CREATE FUNCTION fee_earner_totals(feeearner varchar, since date, active boolean)
RETURNS TABLE(fee_earner varchar, matters bigint, total numeric) LANGUAGE sql STABLE AS $$
    SELECT m.fee_earner, count(*), sum(m.value) FROM matter m JOIN fee_earner f ON f.code = m.fee_earner
    WHERE m.fee_earner = feeearner AND f.active = fee_earner_totals.active AND coalesce(m.opened, now()) >= since GROUP BY m.fee_earner
$$;

-- The application's procedures. A value that is not found gives no row, as a SELECT in a procedure would.
CREATE FUNCTION GetFieldDescriptions(strTable varchar)
RETURNS TABLE(field_name varchar, description varchar) LANGUAGE sql STABLE AS $$
    SELECT field_name, description FROM field_descriptions WHERE table_name ILIKE strTable
$$;
CREATE FUNCTION GetTableDescription(strTable varchar) RETURNS SETOF varchar LANGUAGE sql STABLE AS $$
    SELECT description FROM table_descriptions WHERE table_name ILIKE strTable
$$;
CREATE FUNCTION CheckSprocExists(procName varchar) RETURNS boolean LANGUAGE sql STABLE AS $$
    SELECT EXISTS (SELECT 1 FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = 'public' AND p.proname ILIKE procName)
$$;
CREATE FUNCTION CheckTableExists(tableName varchar) RETURNS boolean LANGUAGE sql STABLE AS $$
    SELECT EXISTS (SELECT 1 FROM pg_tables WHERE schemaname = 'public' AND tablename ILIKE CheckTableExists.tableName)
$$;

-- The settings database's procedures.
CREATE FUNCTION GetDomainConnectionString(domainID varchar) RETURNS SETOF varchar LANGUAGE sql STABLE AS $$
    SELECT key_value FROM domain_settings WHERE domain_id ILIKE domainID AND application_key = 'connString'
$$;
CREATE FUNCTION GetDomainKeyValue(domainID varchar, applicationKey varchar) RETURNS SETOF varchar LANGUAGE sql STABLE AS $$
    SELECT key_value FROM domain_settings WHERE domain_id ILIKE domainID AND application_key ILIKE applicationKey
$$;

-- The report service's stored reports: layouts written by saving XReportOsprey reports (with their
-- metadata) through stubs/DevExpress; each keeps its Id as its StorageID.
INSERT INTO reports (id, name, layout) VALUES
('6f1a2b3c-0001-4000-8000-000000000001', 'Client list', convert_to('<?xml version="1.0" encoding="utf-8"?>
<XtraReport Type="OspreyReportUtils.XReportOsprey" DisplayName="Client list">
  <Bands>
    <Band Type="DevExpress.XtraReports.UI.DetailBand" HeightF="100" />
    <Band Type="DevExpress.XtraReports.UI.TopMarginBand" HeightF="100" />
    <Band Type="DevExpress.XtraReports.UI.BottomMarginBand" HeightF="100" />
  </Bands>
  <Parameters>
    <Parameter Name="Branch" Type="System.String, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" Value="LON" />
  </Parameters>
  <Extensions>
    <Extension Key="StorageID" Value="6f1a2b3c-0001-4000-8000-000000000001" />
  </Extensions>
  <Properties>
    <ReportMetadata Name="Client list" EntityName="client" EntityType="Table" Filtering="" />
  </Properties>
</XtraReport>', 'UTF8')),
('6f1a2b3c-0002-4000-8000-000000000002', 'Matters by client', convert_to('<?xml version="1.0" encoding="utf-8"?>
<XtraReport Type="OspreyReportUtils.XReportOsprey" DisplayName="Matters by client">
  <Bands>
    <Band Type="DevExpress.XtraReports.UI.DetailBand" HeightF="100" />
    <Band Type="DevExpress.XtraReports.UI.TopMarginBand" HeightF="100" />
    <Band Type="DevExpress.XtraReports.UI.BottomMarginBand" HeightF="100" />
  </Bands>
  <Parameters>
    <Parameter Name="clientno" Type="System.String, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" Value="C001" />
  </Parameters>
  <Extensions>
    <Extension Key="StorageID" Value="6f1a2b3c-0002-4000-8000-000000000002" />
  </Extensions>
  <Properties>
    <ReportMetadata Name="Matters by client" EntityName="matters_for_client" EntityType="StoredProcedure" Filtering="" />
  </Properties>
</XtraReport>', 'UTF8')),
('6f1a2b3c-0003-4000-8000-000000000003', 'Fee earner matters', convert_to('<?xml version="1.0" encoding="utf-8"?>
<XtraReport Type="OspreyReportUtils.XReportOsprey" DisplayName="Fee earner matters">
  <Bands>
    <Band Type="DevExpress.XtraReports.UI.DetailBand" HeightF="100" />
    <Band Type="DevExpress.XtraReports.UI.TopMarginBand" HeightF="100" />
    <Band Type="DevExpress.XtraReports.UI.BottomMarginBand" HeightF="100" />
  </Bands>
  <Parameters>
    <Parameter Name="FeeEarner" Type="OspreyReportUtils.FeeEarnerLookUp, OspreyReportUtils, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" />
  </Parameters>
  <Extensions>
    <Extension Key="StorageID" Value="6f1a2b3c-0003-4000-8000-000000000003" />
    <Extension Key="ReportDesignExtension" Value="LookupReportExtension" />
  </Extensions>
  <Properties>
    <ReportMetadata Name="Fee earner matters" EntityName="client_matters" EntityType="View" Filtering="value &gt; 1000" />
  </Properties>
</XtraReport>', 'UTF8'));
