-- The Loyality database on PostgreSQL. Each stored procedure that the site calls is a function here, called by
-- stubs/SqlServer as name(ip_x => value); its output parameters are the columns of the function's row.

CREATE TABLE tabkey (table_name text PRIMARY KEY, last_no int NOT NULL);

-- The next code for the named table: its first three letters and a running number.
CREATE FUNCTION pr_get_pageload_tabkey(ip_table_name text, OUT op_tabkey_cd text) AS $$
    INSERT INTO tabkey VALUES (ip_table_name, 1)
    ON CONFLICT (table_name) DO UPDATE SET last_no = tabkey.last_no + 1
    RETURNING upper(left(table_name, 3)) || lpad(last_no::text, 7, '0');
$$ LANGUAGE sql;
