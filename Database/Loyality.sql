-- The Loyality database on PostgreSQL. Each stored procedure that the site calls is a function here, called by
-- stubs/SqlServer as name(ip_x => value); its output parameters are the columns of the function's row.

CREATE TABLE tabkey (table_name text PRIMARY KEY, last_no int NOT NULL);

-- The next code for the named table: its first three letters and a running number.
CREATE FUNCTION pr_get_pageload_tabkey(ip_table_name text, OUT op_tabkey_cd text) AS $$
    INSERT INTO tabkey VALUES (ip_table_name, 1)
    ON CONFLICT (table_name) DO UPDATE SET last_no = tabkey.last_no + 1
    RETURNING upper(left(table_name, 3)) || lpad(last_no::text, 7, '0');
$$ LANGUAGE sql;

-- The attribute NAME of the top element of the page's XML (NULL when empty).
CREATE FUNCTION xml_attr(x xml, name text) RETURNS text AS $$
    SELECT nullif(v, '') FROM XMLTABLE('/*' PASSING x COLUMNS v text PATH '@' || name);
$$ LANGUAGE sql;

CREATE TABLE service_group (service_group_id int PRIMARY KEY, service_group_name text NOT NULL);
CREATE TABLE service (service_id int PRIMARY KEY, service_group_id int NOT NULL REFERENCES service_group,
    service_name text NOT NULL, excluded boolean NOT NULL DEFAULT false);
INSERT INTO service_group VALUES (1, 'Laboratory'), (2, 'Radiology'), (3, 'Consultation');
INSERT INTO service VALUES (1, 1, 'Blood count'), (2, 1, 'Blood sugar'), (3, 1, 'Lipid profile'),
    (4, 2, 'Chest X-ray'), (5, 2, 'Ultrasound'), (6, 3, 'General physician'), (7, 3, 'Cardiologist');

-- The service groups: all, or the one whose id is given.
CREATE FUNCTION pr_get_service_group_new(ip_flag text, ip_service_group_id text, ip_session_id int)
RETURNS SETOF service_group AS $$
    SELECT * FROM service_group WHERE coalesce(ip_service_group_id, '') IN ('', service_group_id::text) ORDER BY 1;
$$ LANGUAGE sql;

-- The services of a group.
CREATE FUNCTION pr_get_loyality_testdetails(ip_service_group_id text, ip_session_id int) RETURNS SETOF service AS $$
    SELECT * FROM service WHERE service_group_id::text = ip_service_group_id ORDER BY 1;
$$ LANGUAGE sql;

-- Points templates: a bill from the template's amount on earns each of its services its points.
CREATE TABLE lp_template (template_cd text PRIMARY KEY, template_name text NOT NULL, from_date date, to_date date,
    from_amount numeric);
CREATE TABLE lp_template_points (template_cd text REFERENCES lp_template ON DELETE CASCADE,
    service_id int REFERENCES service, points int NOT NULL, PRIMARY KEY (template_cd, service_id));

-- Saves <ROOT template_cd ...><SERVICE service_id points/>...</ROOT> over the template of that code; answers how
-- many services were saved. With no service it saves nothing.
CREATE FUNCTION pr_insupd_loyality_points(ip_xml text, ip_session_id int, OUT op_count text) AS $$
DECLARE
    x xml := ip_xml::xml;
BEGIN
    op_count := cardinality(xpath('/ROOT/SERVICE', x));
    IF op_count = '0' THEN RETURN; END IF;
    DELETE FROM lp_template WHERE template_cd = xml_attr(x, 'template_cd');
    INSERT INTO lp_template VALUES (xml_attr(x, 'template_cd'), xml_attr(x, 'template_name'), xml_attr(x, 'from_date')::date,
        xml_attr(x, 'to_date')::date, xml_attr(x, 'from_amount')::numeric);
    INSERT INTO lp_template_points SELECT xml_attr(x, 'template_cd'), xml_attr(s, 'service_id')::int, xml_attr(s, 'points')::int
        FROM unnest(xpath('/ROOT/SERVICE', x)) s;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION pr_get_templates(ip_session_id int) RETURNS SETOF lp_template AS $$
    SELECT * FROM lp_template ORDER BY 1;
$$ LANGUAGE sql;

-- A points template for edit: a row for each of its services.
CREATE FUNCTION pr_get_template_data12(ip_temp_cd text, ip_flag text)
RETURNS TABLE (template_cd text, template_name text, from_date date, to_date date, from_amount numeric,
    service_group_id int, service_id int, points int) AS $$
    SELECT t.*, s.service_group_id, p.service_id, p.points
    FROM lp_template t JOIN lp_template_points p ON p.template_cd = t.template_cd JOIN service s ON s.service_id = p.service_id
    WHERE t.template_cd = ip_temp_cd ORDER BY p.service_id;
$$ LANGUAGE sql;

-- The templates other than the one whose code is the flag that already give points from that amount.
CREATE FUNCTION pr_get_template_valid_points(ip_flag text, ip_from_amount text)
RETURNS TABLE (template_cd text, template_name text) AS $$
    SELECT t.template_cd, t.template_name FROM lp_template t
    WHERE t.from_amount = ip_from_amount::numeric AND t.template_cd <> ip_flag ORDER BY 1;
$$ LANGUAGE sql;

-- Conversion templates: how many points make how much money.
CREATE TABLE lp_conversion (template_cd text PRIMARY KEY, template_name text NOT NULL, from_date date, to_date date,
    points numeric NOT NULL, amount numeric NOT NULL);

CREATE FUNCTION pr_insupd_loyality_points_conversion(ip_xml text, ip_session_id int, OUT op_count text) AS $$
    DELETE FROM lp_conversion WHERE template_cd = xml_attr(ip_xml::xml, 'template_cd');
    INSERT INTO lp_conversion SELECT xml_attr(x, 'template_cd'), xml_attr(x, 'template_name'), xml_attr(x, 'from_date')::date,
        xml_attr(x, 'to_date')::date, xml_attr(x, 'points')::numeric, xml_attr(x, 'amount')::numeric FROM (SELECT ip_xml::xml) r(x)
    RETURNING '1';
$$ LANGUAGE sql;

CREATE FUNCTION pr_get_templates_conversion(ip_session_id int) RETURNS SETOF lp_conversion AS $$
    SELECT * FROM lp_conversion ORDER BY 1;
$$ LANGUAGE sql;

CREATE FUNCTION pr_get_templates_conversion_edit(ip_lp_template_cd text) RETURNS SETOF lp_conversion AS $$
    SELECT * FROM lp_conversion WHERE template_cd = ip_lp_template_cd;
$$ LANGUAGE sql;

-- Utilization templates: how much of a bill loyalty may pay, a flat amount (F) or a percentage (P).
CREATE TABLE lp_utilization (template_cd text PRIMARY KEY, template_name text NOT NULL, from_date date, to_date date,
    utilization_type char(1) NOT NULL CHECK (utilization_type IN ('F', 'P')), utilization_value numeric NOT NULL);

CREATE FUNCTION pr_insupd_loyality_amt_utilization(ip_xml text, ip_session_id int, OUT op_count text) AS $$
    DELETE FROM lp_utilization WHERE template_cd = xml_attr(ip_xml::xml, 'template_cd');
    INSERT INTO lp_utilization SELECT xml_attr(x, 'template_cd'), xml_attr(x, 'template_name'), xml_attr(x, 'from_date')::date,
        xml_attr(x, 'to_date')::date, xml_attr(x, 'utilization_type'), xml_attr(x, 'utilization_value')::numeric
    FROM (SELECT ip_xml::xml) r(x)
    RETURNING '1';
$$ LANGUAGE sql;

CREATE FUNCTION pr_get_templates_utilization(ip_session_id int) RETURNS SETOF lp_utilization AS $$
    SELECT * FROM lp_utilization ORDER BY 1;
$$ LANGUAGE sql;

CREATE FUNCTION pr_get_loyality_amt_utilization_edit(ip_lp_template_cd text) RETURNS SETOF lp_utilization AS $$
    SELECT * FROM lp_utilization WHERE template_cd = ip_lp_template_cd;
$$ LANGUAGE sql;

-- Excludes from loyalty the services of <ROOT service_group_id><SERVICE service_id/>...</ROOT> and takes back the
-- group's others; answers how many of the group are excluded.
CREATE FUNCTION pr_upd_loyality_exclusion(ip_xml text, ip_session_id int, OUT op_count text) AS $$
    UPDATE service SET excluded = service_id::text IN (SELECT xml_attr(e, 'service_id') FROM unnest(xpath('/ROOT/SERVICE', ip_xml::xml)) e)
    WHERE service_group_id::text = xml_attr(ip_xml::xml, 'service_group_id');
    SELECT count(*)::text FROM service WHERE excluded AND service_group_id::text = xml_attr(ip_xml::xml, 'service_group_id');
$$ LANGUAGE sql;

CREATE FUNCTION pr_get_loyality_exclusion_tests(ip_session_id int) RETURNS SETOF service AS $$
    SELECT * FROM service WHERE excluded ORDER BY 1;
$$ LANGUAGE sql;
