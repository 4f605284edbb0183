-- transport_db for PostgreSQL: stored procedures. Parts are separated by a line GO (CRLF), as admin.aspx splits them.
-- people_sp.sql: procedures of ConfigManager, the cache, LoginManager, PersonManager, ContactManager and ClientManager.
-- XML parameters are the entities' ToXML() output, read with XMLTABLE (all values are attributes).

-- The XML document of a parameter; NULL (so no rows) when the parameter is NULL or empty.
CREATE OR REPLACE FUNCTION xml_doc_or_null(p_xml text) RETURNS xml
LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE WHEN coalesce(btrim(p_xml), '') = '' THEN NULL ELSE xmlparse(document p_xml) END
$$;
GO
-- A number as the code writes it ("12.5", or "12,5" in a culture with a decimal comma); NULL for "".
CREATE OR REPLACE FUNCTION xml_num(p_value text) RETURNS numeric
LANGUAGE sql IMMUTABLE AS $$
    SELECT replace(nullif(btrim(p_value), ''), ',', '.')::numeric
$$;
GO
-- Person, user and login rows as the entities read them (R-PERSON, R-USER, R-LOGIN).
CREATE OR REPLACE VIEW user_row AS
    SELECT p.*, u.user_id, u.username, u.password, u.msgpwd, u.msgsvr, u.msguser,
           u.administrator, u.state, u.user_deleted
    FROM users u JOIN person p ON p.person_id = u.user_id;
GO
CREATE OR REPLACE VIEW login_row AS
    SELECT ur.*, l.login_id, l.key, l.machinename, l.machine_username, l.login_created, l.login_deleted
    FROM logins l JOIN user_row ur ON ur.user_id = l.user_id;
GO
-- Address rows as address(DataRow) reads them.
CREATE OR REPLACE VIEW address_row AS
    SELECT address_id, person_id, type, street, town, county, country, postcode, address_name,
           full_address, latitude, logitude, addressbook
    FROM address;
GO

------------------------------------------------------------------------------------------------
-- Shared savers of XML lists (used by several procedures here and free for the other managers).

-- X-PHONES; a phone without person_id belongs to p_person_id.
CREATE OR REPLACE FUNCTION save_phones_xml(p_xml text, p_person_id uuid DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO phone (phone_id, person_id, type, country, area, number, extension, network)
    SELECT x.phone_id::uuid, coalesce(nullif(x.person_id, '')::uuid, p_person_id), x.type::integer,
           x.country, x.area, x.number, x.extension, nullif(x.network, '')::integer
    FROM xmltable('/*/phone' PASSING xml_doc_or_null(p_xml) COLUMNS
             phone_id text PATH '@phone_id', person_id text PATH '@person_id', type text PATH '@type',
             country text PATH '@country', area text PATH '@area', number text PATH '@number',
             extension text PATH '@extension', network text PATH '@network') x
    ON CONFLICT (phone_id) DO UPDATE SET
        person_id = excluded.person_id, type = excluded.type, country = excluded.country, area = excluded.area,
        number = excluded.number, extension = excluded.extension, network = excluded.network;
$$;
GO
-- X-ADDRESSES; the saver writes "longitude", the loader reads "logitude". full_address is built here.
CREATE OR REPLACE FUNCTION save_addresses_xml(p_xml text, p_person_id uuid DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO address (address_id, person_id, type, street, town, county, country, postcode, address_name,
                         full_address, latitude, logitude, addressbook)
    SELECT x.address_id::uuid, coalesce(nullif(x.person_id, '')::uuid, p_person_id), coalesce(nullif(x.type, '')::integer, 0),
           replace(x.street, E'\r\n', E'\n'), x.town, x.county, x.country, x.postcode, x.address_name,
           concat_ws(', ', nullif(replace(replace(x.street, E'\r', ''), E'\n', ', '), ''), nullif(x.town, ''),
                     nullif(x.county, ''), nullif(x.postcode, ''), nullif(x.country, '')),
           xml_num(x.latitude)::double precision, xml_num(x.longitude)::double precision,
           coalesce(nullif(x.addressbook, '')::boolean, false)
    FROM xmltable('/*/address' PASSING xml_doc_or_null(p_xml) COLUMNS
             address_id text PATH '@address_id', person_id text PATH '@person_id', type text PATH '@type',
             street text PATH '@street', town text PATH '@town', county text PATH '@county',
             country text PATH '@country', postcode text PATH '@postcode', address_name text PATH '@address_name',
             latitude text PATH '@latitude', longitude text PATH '@longitude', addressbook text PATH '@addressbook') x
    ON CONFLICT (address_id) DO UPDATE SET
        person_id = excluded.person_id, type = excluded.type, street = excluded.street, town = excluded.town,
        county = excluded.county, country = excluded.country, postcode = excluded.postcode,
        address_name = excluded.address_name, full_address = excluded.full_address, latitude = excluded.latitude,
        logitude = excluded.logitude, addressbook = excluded.addressbook;
$$;
GO
-- X-CHARGES (all charges are sent each time). Ids left out of the XML keep their stored value.
CREATE OR REPLACE FUNCTION save_charges_xml(p_xml text, p_person_id uuid DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO charge (charge_id, type, cost, description, charge_deleted, bill_id, person_id, job_id,
                        job_leg_id, vehicle_type_id, vehicle_id)
    SELECT x.charge_id::uuid, x.type::uuid, coalesce(xml_num(x.cost), 0), x.description,
           coalesce(nullif(x.charge_deleted, '')::boolean, false), nullif(x.bill_id, '')::uuid,
           coalesce(nullif(x.person_id, '')::uuid, p_person_id), nullif(x.job_id, '')::uuid,
           nullif(x.job_leg_id, '')::uuid, nullif(x.vehicle_type_id, '')::uuid, nullif(x.vehicle_id, '')::uuid
    FROM xmltable('/*/charge' PASSING xml_doc_or_null(p_xml) COLUMNS
             charge_id text PATH '@charge_id', type text PATH '@type', cost text PATH '@cost',
             description text PATH '@description', charge_deleted text PATH '@charge_deleted',
             bill_id text PATH '@bill_id', person_id text PATH '@person_id', job_id text PATH '@job_id',
             job_leg_id text PATH '@job_leg_id', vehicle_type_id text PATH '@vehicle_type_id',
             vehicle_id text PATH '@vehicle_id') x
    ON CONFLICT (charge_id) DO UPDATE SET
        type = excluded.type, cost = excluded.cost, description = excluded.description,
        charge_deleted = excluded.charge_deleted,
        bill_id = coalesce(excluded.bill_id, charge.bill_id), person_id = coalesce(excluded.person_id, charge.person_id),
        job_id = coalesce(excluded.job_id, charge.job_id), job_leg_id = coalesce(excluded.job_leg_id, charge.job_leg_id),
        vehicle_type_id = coalesce(excluded.vehicle_type_id, charge.vehicle_type_id),
        vehicle_id = coalesce(excluded.vehicle_id, charge.vehicle_id);
$$;
GO
-- X-CHARGETYPES (all are sent each time); a charge type without owner belongs to p_owner_id.
CREATE OR REPLACE FUNCTION save_charge_types_xml(p_xml text, p_owner_id uuid DEFAULT NULL, p_owner_type text DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO charge_type (charge_type_id, cost, number_count, description, charge_type_deleted, cost_type_id,
                             stock_type_id, owner_id, owner_type, vehicle_type_id, delivery_category,
                             delivery_service, region, action, mode)
    SELECT x.charge_type_id::uuid, coalesce(xml_num(x.cost), 0), coalesce(nullif(x.number_count, '')::integer, 0),
           x.description, coalesce(nullif(x.charge_type_deleted, '')::boolean, false), nullif(x.cost_type_id, '')::uuid,
           nullif(x.stock_type_id, '')::uuid, coalesce(nullif(x.owner_id, '')::uuid, p_owner_id),
           coalesce(nullif(x.owner_type, ''), p_owner_type), nullif(x.vehicle_type_id, '')::uuid,
           nullif(x.delivery_category, '')::uuid, nullif(x.delivery_service, '')::uuid, nullif(x.region, '')::uuid,
           nullif(x.action, '')::integer, nullif(x.mode, '')::integer
    FROM xmltable('/*/charge_type' PASSING xml_doc_or_null(p_xml) COLUMNS
             charge_type_id text PATH '@charge_type_id', cost text PATH '@cost', number_count text PATH '@number_count',
             description text PATH '@description', charge_type_deleted text PATH '@charge_type_deleted',
             cost_type_id text PATH '@cost_type_id', stock_type_id text PATH '@stock_type_id',
             owner_id text PATH '@owner_id', owner_type text PATH '@owner_type',
             vehicle_type_id text PATH '@vehicle_type_id', delivery_category text PATH '@delivery_category',
             delivery_service text PATH '@delivery_service', region text PATH '@region',
             action text PATH '@action', mode text PATH '@mode') x
    ON CONFLICT (charge_type_id) DO UPDATE SET
        cost = excluded.cost, number_count = excluded.number_count, description = excluded.description,
        charge_type_deleted = excluded.charge_type_deleted, cost_type_id = excluded.cost_type_id,
        stock_type_id = excluded.stock_type_id, owner_id = excluded.owner_id, owner_type = excluded.owner_type,
        vehicle_type_id = excluded.vehicle_type_id, delivery_category = excluded.delivery_category,
        delivery_service = excluded.delivery_service, region = excluded.region, action = excluded.action,
        mode = excluded.mode;
$$;
GO
-- X-ACCOUNTS; an account without person_id belongs to p_person_id.
CREATE OR REPLACE FUNCTION save_accounts_xml(p_xml text, p_person_id uuid DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO account (account_id, person_id, vat_number, pay_to, company_number, sort_code, account_number,
                         pay_vat, credit_limit)
    SELECT x.account_id::uuid, coalesce(nullif(x.person_id, '')::uuid, p_person_id), coalesce(x.vat_number, ''),
           coalesce(x.pay_to, ''), coalesce(x.company_number, ''), coalesce(x.sort_code, ''),
           coalesce(x.account_number, ''), coalesce(nullif(x.pay_vat, '')::boolean, false), coalesce(xml_num(x.credit_limit), 0)
    FROM xmltable('/*/account' PASSING xml_doc_or_null(p_xml) COLUMNS
             account_id text PATH '@account_id', person_id text PATH '@person_id', vat_number text PATH '@vat_number',
             pay_to text PATH '@pay_to', company_number text PATH '@company_number', sort_code text PATH '@sort_code',
             account_number text PATH '@account_number', pay_vat text PATH '@pay_vat',
             credit_limit text PATH '@credit_limit') x
    ON CONFLICT (account_id) DO UPDATE SET
        person_id = excluded.person_id, vat_number = excluded.vat_number, pay_to = excluded.pay_to,
        company_number = excluded.company_number, sort_code = excluded.sort_code,
        account_number = excluded.account_number, pay_vat = excluded.pay_vat, credit_limit = excluded.credit_limit;
$$;
GO
-- X-PERSONS (people, contacts, the application owner); a person without owner_id gets p_owner_id.
-- The XML has no deleted flag, web address or state: those keep their stored values.
CREATE OR REPLACE FUNCTION save_people_xml(p_xml text, p_owner_id uuid DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO person (person_id, type, title, firstname, middlename, lastname, suffix, email, company,
                        office, department, job_title, image, owner_id)
    SELECT x.person_id::uuid, coalesce(nullif(x.type, '')::integer, 0), x.title, x.firstname, x.middlename,
           x.lastname, x.suffix, x.email, x.company, x.office, x.department, x.job_title, nullif(x.image, ''),
           coalesce(nullif(x.owner_id, '')::uuid, p_owner_id)
    FROM xmltable('/*/person' PASSING xml_doc_or_null(p_xml) COLUMNS
             person_id text PATH '@person_id', owner_id text PATH '@owner_id', type text PATH '@type',
             firstname text PATH '@firstname', middlename text PATH '@middlename', suffix text PATH '@suffix',
             title text PATH '@title', lastname text PATH '@lastname', email text PATH '@email',
             image text PATH '@image', company text PATH '@company', office text PATH '@office',
             job_title text PATH '@job_title', department text PATH '@department') x
    ON CONFLICT (person_id) DO UPDATE SET
        type = excluded.type, title = excluded.title, firstname = excluded.firstname,
        middlename = excluded.middlename, lastname = excluded.lastname, suffix = excluded.suffix,
        email = excluded.email, company = excluded.company, office = excluded.office,
        department = excluded.department, job_title = excluded.job_title, image = excluded.image,
        owner_id = coalesce(excluded.owner_id, person.owner_id);
$$;
GO
-- One person from the scalar parameters of PersonManager.AppSQLParameters. A NULL keeps the stored
-- value (null strings come from persons loaded without those fields); an image "" is stored as NULL,
-- and an empty contact owner as none.
CREATE OR REPLACE FUNCTION save_person_values(p_person_id uuid, p_type integer, p_company text, p_firstname text,
    p_lastname text, p_office text, p_department text, p_job_title text, p_middlename text, p_title text,
    p_suffix text, p_email text, p_person_deleted boolean, p_contact_owner uuid, p_web_address text,
    p_image text, p_person_state integer DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO person (person_id, type, company, firstname, lastname, office, department, job_title, middlename,
                        title, suffix, email, person_deleted, owner_id, web_address, image, person_state)
    VALUES (p_person_id, coalesce(p_type, 0), p_company, p_firstname, p_lastname, p_office, p_department,
            p_job_title, p_middlename, p_title, p_suffix, p_email, coalesce(p_person_deleted, false),
            nullif(p_contact_owner, '00000000-0000-0000-0000-000000000000'), p_web_address, nullif(p_image, ''),
            p_person_state)
    ON CONFLICT (person_id) DO UPDATE SET
        type = coalesce(p_type, person.type), company = coalesce(p_company, person.company),
        firstname = coalesce(p_firstname, person.firstname), lastname = coalesce(p_lastname, person.lastname),
        office = coalesce(p_office, person.office), department = coalesce(p_department, person.department),
        job_title = coalesce(p_job_title, person.job_title), middlename = coalesce(p_middlename, person.middlename),
        title = coalesce(p_title, person.title), suffix = coalesce(p_suffix, person.suffix),
        email = coalesce(p_email, person.email), person_deleted = coalesce(p_person_deleted, person.person_deleted),
        owner_id = coalesce(nullif(p_contact_owner, '00000000-0000-0000-0000-000000000000'), person.owner_id), web_address = coalesce(p_web_address, person.web_address),
        image = CASE WHEN p_image IS NULL THEN person.image ELSE nullif(p_image, '') END,
        person_state = coalesce(p_person_state, person.person_state);
$$;
GO

------------------------------------------------------------------------------------------------
-- ConfigManager

CREATE OR REPLACE FUNCTION sp_load_app_data(p_app_dataid uuid DEFAULT NULL, p_app_value_name text DEFAULT NULL)
RETURNS SETOF app_data
LANGUAGE sql AS $$
    SELECT * FROM app_data
    WHERE (p_app_dataid IS NULL OR app_dataid = p_app_dataid)
      AND (p_app_value_name IS NULL OR lower(app_value_name) = lower(p_app_value_name))
    ORDER BY app_value_name;
$$;
GO
-- X-APPDATA: by id, else by name (two callers may have made the same name under new ids).
CREATE OR REPLACE FUNCTION sp_save_app_data(p_appdata text DEFAULT NULL) RETURNS void
LANGUAGE plpgsql AS $$
DECLARE
    r record;
BEGIN
    FOR r IN SELECT x.id::uuid AS id, x.name, x.value
             FROM xmltable('/*/appdata' PASSING xml_doc_or_null(p_appdata) COLUMNS
                      id text PATH '@app_dataId', name text PATH '@app_value_name', value text PATH '@app_value') x
    LOOP
        UPDATE app_data SET app_value_name = r.name, app_value = r.value WHERE app_dataid = r.id;
        IF NOT FOUND THEN
            UPDATE app_data SET app_value = r.value WHERE lower(app_value_name) = lower(r.name);
        END IF;
        IF NOT FOUND THEN
            INSERT INTO app_data (app_dataid, app_value_name, app_value) VALUES (r.id, r.name, r.value);
        END IF;
    END LOOP;
END
$$;
GO
-- Lookups of one type (lookup_type_id is a flags value), deleted ones included: the caller filters.
CREATE OR REPLACE FUNCTION sp_load_web_lookup(p_type integer DEFAULT NULL) RETURNS SETOF lookup
LANGUAGE sql AS $$
    SELECT * FROM lookup
    WHERE p_type IS NULL OR (lookup_type_id & p_type) <> 0
    ORDER BY lookup_type_id, name;
$$;
GO
-- X-LOOKUPS: deleted="1" marks the lookup deleted (login_deleted is the loader's deleted date).
CREATE OR REPLACE FUNCTION sp_save_web_lookup(p_lookups text DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO lookup (lookup_id, lookup_type_id, code, name, description, system, login_deleted)
    SELECT x.lookup_id::uuid, x.lookup_type_id::integer, x.code, x.name, x.description,
           nullif(x.system, '')::boolean,
           CASE WHEN x.deleted = '1' THEN coalesce(nullif(x.login_deleted, '')::timestamp, localtimestamp(0)) END
    FROM xmltable('/*/lookup' PASSING xml_doc_or_null(p_lookups) COLUMNS
             lookup_id text PATH '@lookup_id', lookup_type_id text PATH '@lookup_type_id', code text PATH '@code',
             name text PATH '@name', description text PATH '@description', deleted text PATH '@deleted',
             system text PATH '@system', login_deleted text PATH '@login_deleted') x
    ON CONFLICT (lookup_id) DO UPDATE SET
        lookup_type_id = excluded.lookup_type_id, code = excluded.code, name = excluded.name,
        description = excluded.description, system = excluded.system,
        login_deleted = CASE WHEN excluded.login_deleted IS NULL THEN NULL
                             ELSE coalesce(lookup.login_deleted, excluded.login_deleted) END;
$$;
GO
CREATE OR REPLACE FUNCTION sp_save_lookup_item(p_lookupitems text DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO lookup_item (lookup_item_id, lookup_id, lookup_item_type_id, description, lookup_item_deleted)
    SELECT x.lookup_item_id::uuid, x.lookup_id::uuid, coalesce(nullif(x.lookup_item_type_id, '')::integer, 1),
           x.description, coalesce(nullif(x.lookup_item_deleted, '')::boolean, false)
    FROM xmltable('/*/lookupitem' PASSING xml_doc_or_null(p_lookupitems) COLUMNS
             lookup_item_id text PATH '@lookup_item_id', lookup_id text PATH '@lookup_id',
             lookup_item_type_id text PATH '@lookup_item_type_id', description text PATH '@description',
             lookup_item_deleted text PATH '@lookup_item_deleted') x
    ON CONFLICT (lookup_item_id) DO UPDATE SET
        lookup_id = excluded.lookup_id, lookup_item_type_id = excluded.lookup_item_type_id,
        description = excluded.description, lookup_item_deleted = excluded.lookup_item_deleted;
$$;
GO
-- One web text by name, or all of them when the name is NULL.
CREATE OR REPLACE FUNCTION sp_load_webtext(p_cont_name text DEFAULT NULL)
RETURNS TABLE (contentName text, content text)
LANGUAGE sql AS $$
    SELECT w.contentname, w.content FROM web_text w
    WHERE p_cont_name IS NULL OR lower(w.contentname) = lower(p_cont_name)
    ORDER BY w.contentname;
$$;
GO
CREATE OR REPLACE FUNCTION sp_save_webtext(p_cont_name text, p_cont text) RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE web_text SET content = p_cont WHERE lower(contentname) = lower(p_cont_name);
    IF NOT FOUND THEN
        INSERT INTO web_text (contentname, content) VALUES (p_cont_name, p_cont);
    END IF;
END
$$;
GO
-- X-VEHTYPES and the vehicle-type charges (X-CHARGES). An image left out keeps the stored one.
CREATE OR REPLACE FUNCTION sp_save_vehicle_type(p_items text DEFAULT NULL, p_vehicletypecharges text DEFAULT NULL) RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO vehicle_type (vehicle_type_id, description, capacity, height, length, width, weigth, seating, image, deleted)
    SELECT x.vehicle_type_id::uuid, x.description, xml_num(x.capacity), xml_num(x.height), xml_num(x.length),
           xml_num(x.width), xml_num(x.weigth), nullif(x.seating, '')::integer, nullif(x.image, ''),
           coalesce(nullif(x.deleted, '')::boolean, false)
    FROM xmltable('/*/vehicle_type' PASSING xml_doc_or_null(p_items) COLUMNS
             vehicle_type_id text PATH '@vehicle_type_id', description text PATH '@description',
             capacity text PATH '@capacity', height text PATH '@height', length text PATH '@length',
             width text PATH '@width', weigth text PATH '@weigth', seating text PATH '@seating',
             image text PATH '@image', deleted text PATH '@deleted') x
    ON CONFLICT (vehicle_type_id) DO UPDATE SET
        description = excluded.description, capacity = excluded.capacity, height = excluded.height,
        length = excluded.length, width = excluded.width, weigth = excluded.weigth, seating = excluded.seating,
        image = coalesce(excluded.image, vehicle_type.image), deleted = excluded.deleted;
    PERFORM save_charges_xml(p_vehicletypecharges);
END
$$;
GO

------------------------------------------------------------------------------------------------
-- LoginManager

-- The 14 tables cache.Refresh reads, in its order.
CREATE OR REPLACE FUNCTION sp_load_cache() RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
DECLARE
    c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; c4 refcursor; c5 refcursor; c6 refcursor;
    c7 refcursor; c8 refcursor; c9 refcursor; c10 refcursor; c11 refcursor; c12 refcursor; c13 refcursor;
    v_owner uuid := (SELECT person_id FROM person WHERE type = 16 AND NOT person_deleted ORDER BY person_id LIMIT 1);
BEGIN
    OPEN c0 FOR SELECT * FROM user_row ORDER BY username;                                   -- users
    RETURN NEXT c0;
    OPEN c1 FOR SELECT * FROM login_row WHERE login_deleted IS NULL ORDER BY login_created; -- active logins
    RETURN NEXT c1;
    OPEN c2 FOR SELECT licence_data FROM licences;                                          -- licences (not read)
    RETURN NEXT c2;
    OPEN c3 FOR SELECT lr.*, b.backup_id, b.location, b.backup_created, b.backup_deleted    -- backups
                FROM backups b JOIN login_row lr ON lr.login_id = b.login_id ORDER BY b.backup_created;
    RETURN NEXT c3;
    OPEN c4 FOR SELECT * FROM app_data ORDER BY app_value_name;                             -- settings
    RETURN NEXT c4;
    OPEN c5 FOR SELECT * FROM person WHERE person_id = v_owner;                             -- application owner
    RETURN NEXT c5;
    OPEN c6 FOR SELECT * FROM address_row WHERE person_id = v_owner;
    RETURN NEXT c6;
    OPEN c7 FOR SELECT * FROM phone WHERE person_id = v_owner;
    RETURN NEXT c7;
    OPEN c8 FOR SELECT * FROM lookup ORDER BY lookup_type_id, name;                         -- lookups
    RETURN NEXT c8;
    OPEN c9 FOR SELECT * FROM payment_provider;                                             -- payment providers
    RETURN NEXT c9;
    OPEN c10 FOR SELECT NULL::integer AS not_read WHERE false;                              -- not read
    RETURN NEXT c10;
    OPEN c11 FOR SELECT * FROM vehicle_type ORDER BY description;                           -- vehicle types
    RETURN NEXT c11;
    OPEN c12 FOR SELECT c.* FROM charge c JOIN vehicle_type v ON v.vehicle_type_id = c.vehicle_type_id
                 WHERE c.job_id IS NULL AND c.job_leg_id IS NULL AND c.person_id IS NULL AND c.bill_id IS NULL;
    RETURN NEXT c12;
    OPEN c13 FOR SELECT i.* FROM lookup_item i ORDER BY i.description;                     -- lookup items
    RETURN NEXT c13;
END
$$;
GO
-- A user by name (case-insensitive), or all users; deleted users are left out.
CREATE OR REPLACE FUNCTION sp_load_users(p_username text DEFAULT NULL) RETURNS SETOF user_row
LANGUAGE sql AS $$
    SELECT * FROM user_row
    WHERE NOT user_deleted AND (p_username IS NULL OR lower(username) = lower(p_username))
    ORDER BY username;
$$;
GO
-- X-USERS: a user is a person with the same id. A new user's person row is made from the attributes;
-- a stored person keeps its type and takes only the names that are given.
-- The same username twice (in any case) raises unique_violation (SQL error 2627 at the client).
CREATE OR REPLACE FUNCTION sp_save_users(p_users text DEFAULT NULL) RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
    CREATE TEMP TABLE saved_user ON COMMIT DROP AS
    SELECT x.*
    FROM xmltable('/*/user' PASSING xml_doc_or_null(p_users) COLUMNS
             user_id uuid PATH '@user_id', password text PATH '@password', username text PATH '@username',
             user_deleted text PATH '@user_deleted', administrator text PATH '@administrator', state text PATH '@state',
             msgpwd text PATH '@msgpwd', msgsvr text PATH '@msgsvr', msguser text PATH '@msguser',
             type text PATH '@type', firstname text PATH '@firstname', middlename text PATH '@middlename',
             suffix text PATH '@suffix', title text PATH '@title', lastname text PATH '@lastname',
             email text PATH '@email', image text PATH '@image', company text PATH '@company',
             office text PATH '@office', job_title text PATH '@job_title', department text PATH '@department') x;

    INSERT INTO person (person_id, type, title, firstname, middlename, lastname, suffix, email, company, office,
                        department, job_title, image)
    SELECT user_id, coalesce(nullif(type, '')::integer, 0), title, firstname, middlename, lastname, suffix, email,
           company, office, department, job_title, nullif(image, '')
    FROM saved_user
    ON CONFLICT (person_id) DO UPDATE SET
        title = coalesce(nullif(excluded.title, ''), person.title),
        firstname = coalesce(nullif(excluded.firstname, ''), person.firstname),
        middlename = coalesce(nullif(excluded.middlename, ''), person.middlename),
        lastname = coalesce(nullif(excluded.lastname, ''), person.lastname),
        suffix = coalesce(nullif(excluded.suffix, ''), person.suffix),
        email = coalesce(nullif(excluded.email, ''), person.email);

    INSERT INTO users (user_id, username, password, msgpwd, msgsvr, msguser, administrator, state, user_deleted)
    SELECT user_id, btrim(username), password, msgpwd, msgsvr, msguser,
           coalesce(nullif(administrator, '')::boolean, false), coalesce(nullif(state, '')::integer, 0),
           coalesce(nullif(user_deleted, '')::boolean, false)
    FROM saved_user
    ON CONFLICT (user_id) DO UPDATE SET
        username = excluded.username, password = excluded.password, msgpwd = excluded.msgpwd,
        msgsvr = excluded.msgsvr, msguser = excluded.msguser, administrator = excluded.administrator,
        state = excluded.state, user_deleted = excluded.user_deleted;

    DROP TABLE saved_user;
END
$$;
GO
-- Active logins with their users (login_deleted is NULL while a login is active).
CREATE OR REPLACE FUNCTION sp_load_logins() RETURNS SETOF login_row
LANGUAGE sql AS $$
    SELECT * FROM login_row WHERE login_deleted IS NULL ORDER BY login_created;
$$;
GO
-- X-LOGINS (all logins are re-sent each time): login_deleted="1" stamps the deletion time once.
CREATE OR REPLACE FUNCTION sp_save_logins(p_logins text DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO logins (login_id, user_id, key, machinename, machine_username, login_created, login_deleted)
    SELECT x.login_id::uuid, x.user_id::uuid, x.key, x.machinename, x.machine_username,
           coalesce(nullif(x.login_created, '')::timestamp, localtimestamp(0)),
           CASE WHEN x.login_deleted = '1' THEN localtimestamp(0) END
    FROM xmltable('/*/login' PASSING xml_doc_or_null(p_logins) COLUMNS
             login_id text PATH '@login_id', user_id text PATH '@user_id', key text PATH '@key',
             machinename text PATH '@machinename', machine_username text PATH '@machine_username',
             login_deleted text PATH '@login_deleted', login_created text PATH '@login_created') x
    ON CONFLICT (login_id) DO UPDATE SET
        key = excluded.key, machinename = excluded.machinename, machine_username = excluded.machine_username,
        login_deleted = CASE WHEN excluded.login_deleted IS NULL THEN NULL
                             ELSE coalesce(logins.login_deleted, excluded.login_deleted) END;
$$;
GO
CREATE OR REPLACE FUNCTION sp_load_licences() RETURNS TABLE (licence_data text)
LANGUAGE sql AS $$
    SELECT l.licence_data FROM licences l;
$$;
GO
-- X-LICENCES: the encrypted licence_data is its own key.
CREATE OR REPLACE FUNCTION sp_save_licences(p_licences text DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO licences (licence_data)
    SELECT x.licence_data
    FROM xmltable('/*/licence' PASSING xml_doc_or_null(p_licences) COLUMNS licence_data text PATH '@licence_data') x
    WHERE coalesce(x.licence_data, '') <> ''
    ON CONFLICT (licence_data) DO NOTHING;
$$;
GO
-- X-BACKUPS (with their login attributes).
CREATE OR REPLACE FUNCTION save_backups_xml(p_xml text) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO backups (backup_id, login_id, location, backup_created, backup_deleted)
    SELECT x.backup_id::uuid, x.login_id::uuid, x.location, coalesce(nullif(x.backup_created, '')::timestamp, localtimestamp(0)),
           coalesce(nullif(x.backup_deleted, '')::boolean, false)
    FROM xmltable('/*/backup' PASSING xml_doc_or_null(p_xml) COLUMNS
             backup_id text PATH '@backup_id', login_id text PATH '@login_id', location text PATH '@location',
             backup_created text PATH '@backup_created', backup_deleted text PATH '@backup_deleted') x
    ON CONFLICT (backup_id) DO UPDATE SET
        location = excluded.location, backup_deleted = excluded.backup_deleted;
$$;
GO
-- Everything of the options screen in one call.
CREATE OR REPLACE FUNCTION sp_save_options(p_users text DEFAULT NULL, p_licences text DEFAULT NULL,
    p_logins text DEFAULT NULL, p_backups text DEFAULT NULL, p_app_owner text DEFAULT NULL,
    p_app_owner_address text DEFAULT NULL, p_app_owner_phones text DEFAULT NULL, p_lookups text DEFAULT NULL,
    p_appdata text DEFAULT NULL, p_vehicletype text DEFAULT NULL, p_vehicletypecharges text DEFAULT NULL,
    p_lookupitems text DEFAULT NULL) RETURNS void
LANGUAGE plpgsql AS $$
DECLARE
    v_owner uuid;
BEGIN
    PERFORM sp_save_users(p_users);
    PERFORM sp_save_licences(p_licences);
    PERFORM sp_save_logins(p_logins);
    PERFORM save_backups_xml(p_backups);
    PERFORM save_people_xml(p_app_owner);
    v_owner := (SELECT person_id FROM person WHERE type = 16 AND NOT person_deleted ORDER BY person_id LIMIT 1);
    PERFORM save_addresses_xml(p_app_owner_address, v_owner);
    PERFORM save_phones_xml(p_app_owner_phones, v_owner);
    PERFORM sp_save_web_lookup(p_lookups);
    PERFORM sp_save_app_data(p_appdata);
    PERFORM sp_save_vehicle_type(p_vehicletype, p_vehicletypecharges);
    PERFORM sp_save_lookup_item(p_lookupitems);
END
$$;
GO
-- Run after a database file is attached: the logins still active where the file came from end here,
-- so that they hold no licence seats on this machine.
CREATE OR REPLACE FUNCTION sp_clean_db() RETURNS void
LANGUAGE sql AS $$
    UPDATE logins SET login_deleted = localtimestamp(0) WHERE login_deleted IS NULL;
$$;
GO

------------------------------------------------------------------------------------------------
-- PersonManager, ContactManager, ClientManager

-- The next number of an app_data counter (invoice_number, wage_number), made at 1 when missing.
CREATE OR REPLACE FUNCTION next_app_counter(p_name text) RETURNS integer
LANGUAGE plpgsql AS $$
DECLARE
    v_next integer;
BEGIN
    UPDATE app_data SET app_value = (coalesce(nullif(app_value, '')::integer, 0) + 1)::text
    WHERE lower(app_value_name) = lower(p_name)
    RETURNING app_value::integer INTO v_next;
    IF NOT FOUND THEN
        v_next := 1;
        INSERT INTO app_data (app_dataid, app_value_name, app_value) VALUES (gen_random_uuid(), p_name, '1');
    END IF;
    RETURN v_next;
END
$$;
GO
-- X-NOTES of a person (a contact's notes); the dates are set here.
CREATE OR REPLACE FUNCTION save_person_notes_xml(p_xml text, p_owner_id uuid DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO note (note_id, owner_id, master_id, owner_type, note_text, type, note_deleted, created_date, edited_date)
    SELECT x.note_id::uuid, coalesce(nullif(x.owner_id, '')::uuid, p_owner_id), nullif(x.master_id, '')::uuid,
           x.owner_type, x.note_text, coalesce(nullif(x.type, '')::integer, 1),
           coalesce(nullif(x.note_deleted, '')::boolean, false), localtimestamp(0), localtimestamp(0)
    FROM xmltable('/*/note' PASSING xml_doc_or_null(p_xml) COLUMNS
             note_id text PATH '@note_id', owner_id text PATH '@owner_id', master_id text PATH '@master_id',
             owner_type text PATH '@owner_type', note_text text PATH '@note_text', type text PATH '@type',
             note_deleted text PATH '@note_deleted') x
    ON CONFLICT (note_id) DO UPDATE SET
        note_text = excluded.note_text, type = excluded.type, note_deleted = excluded.note_deleted,
        edited_date = excluded.edited_date;
$$;
GO
-- People of a type (FindType flags; 0 or NULL = all), not deleted; optionally the contacts of an owner,
-- or the people with a phone whose digits match the number given (caller id).
CREATE OR REPLACE FUNCTION sp_load_people(p_type integer DEFAULT NULL, p_phone_number text DEFAULT NULL,
    p_owner_id uuid DEFAULT NULL) RETURNS SETOF person
LANGUAGE sql AS $$
    SELECT p.* FROM person p
    WHERE NOT p.person_deleted
      AND (coalesce(p_type, 0) = 0 OR (p.type & p_type) <> 0)
      AND (p_owner_id IS NULL OR p.owner_id = p_owner_id)
      AND (coalesce(p_phone_number, '') = '' OR EXISTS (
              SELECT 1 FROM phone ph
              WHERE ph.person_id = p.person_id
                AND regexp_replace(p_phone_number, '\D', '', 'g')
                    IN (regexp_replace(coalesce(ph.area, '') || coalesce(ph.number, ''), '\D', '', 'g'),
                        regexp_replace(coalesce(ph.number, ''), '\D', '', 'g'))))
    ORDER BY p.company, p.lastname, p.firstname;
$$;
GO
-- People of a type and their business addresses.
CREATE OR REPLACE FUNCTION sp_load_people_with_business_address(p_type integer DEFAULT NULL) RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
DECLARE
    c_people refcursor; c_addresses refcursor;
BEGIN
    OPEN c_people FOR SELECT * FROM sp_load_people(p_type);
    RETURN NEXT c_people;
    OPEN c_addresses FOR SELECT a.* FROM address_row a
                         WHERE a.type = 0 AND a.person_id IN (SELECT person_id FROM sp_load_people(p_type));
    RETURN NEXT c_addresses;
END
$$;
GO
-- A person: 0 person, 1 addresses, 2 phones, 3 account, 4 contacts, 5 their addresses, 6 their phones.
CREATE OR REPLACE FUNCTION sp_load_person(p_person_id uuid) RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
DECLARE
    c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; c4 refcursor; c5 refcursor; c6 refcursor;
BEGIN
    OPEN c0 FOR SELECT * FROM person WHERE person_id = p_person_id;
    RETURN NEXT c0;
    OPEN c1 FOR SELECT * FROM address_row WHERE person_id = p_person_id;
    RETURN NEXT c1;
    OPEN c2 FOR SELECT * FROM phone WHERE person_id = p_person_id;
    RETURN NEXT c2;
    OPEN c3 FOR SELECT * FROM account WHERE person_id = p_person_id;
    RETURN NEXT c3;
    OPEN c4 FOR SELECT * FROM sp_load_people(32, NULL, p_person_id);
    RETURN NEXT c4;
    OPEN c5 FOR SELECT * FROM address_row WHERE person_id IN (SELECT person_id FROM sp_load_people(32, NULL, p_person_id));
    RETURN NEXT c5;
    OPEN c6 FOR SELECT * FROM phone WHERE person_id IN (SELECT person_id FROM sp_load_people(32, NULL, p_person_id));
    RETURN NEXT c6;
END
$$;
GO
-- A person with phones and addresses; returns the sp_load_person tables.
CREATE OR REPLACE FUNCTION sp_save_person(p_person_id uuid, p_type integer DEFAULT NULL, p_company text DEFAULT NULL,
    p_firstname text DEFAULT NULL, p_lastname text DEFAULT NULL, p_office text DEFAULT NULL,
    p_department text DEFAULT NULL, p_job_title text DEFAULT NULL, p_middlename text DEFAULT NULL,
    p_title text DEFAULT NULL, p_suffix text DEFAULT NULL, p_email text DEFAULT NULL,
    p_person_deleted boolean DEFAULT NULL, p_contact_owner uuid DEFAULT NULL, p_web_address text DEFAULT NULL,
    p_image text DEFAULT NULL, p_phones text DEFAULT NULL, p_addresses text DEFAULT NULL) RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
BEGIN
    PERFORM save_person_values(p_person_id, p_type, p_company, p_firstname, p_lastname, p_office, p_department,
        p_job_title, p_middlename, p_title, p_suffix, p_email, p_person_deleted, p_contact_owner, p_web_address, p_image);
    PERFORM save_phones_xml(p_phones, p_person_id);
    PERFORM save_addresses_xml(p_addresses, p_person_id);
    RETURN QUERY SELECT * FROM sp_load_person(p_person_id);
END
$$;
GO
CREATE OR REPLACE FUNCTION sp_save_people(p_people text DEFAULT NULL) RETURNS void
LANGUAGE sql AS $$
    SELECT save_people_xml(p_people);
$$;
GO
-- Bills (X-BILLS) and their charges (X-CHARGES). A new bill (billing_number 0) takes the next
-- invoice_number (clients, @bill_type 4) or wage_number (drivers). Returns 0 charges, 1 bills.
CREATE OR REPLACE FUNCTION sp_save_bills(p_charge text DEFAULT NULL, p_bill text DEFAULT NULL,
    p_bill_type integer DEFAULT 4, p_return_bills boolean DEFAULT true) RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
DECLARE
    r record;
    v_number integer;
    v_bills uuid[] := '{}';
    c_charges refcursor; c_bills refcursor;
BEGIN
    FOR r IN SELECT x.bill_id::uuid AS bill_id, x.person_id::uuid AS person_id, xml_num(x.amount_paid) AS amount_paid,
                    nullif(x.created, '')::timestamp AS created, nullif(x.payment_date, '')::timestamp AS payment_date,
                    coalesce(nullif(x.bill_deleted, '')::boolean, false) AS bill_deleted,
                    coalesce(nullif(x.billing_number, '')::integer, 0) AS billing_number
             FROM xmltable('/*/bill' PASSING xml_doc_or_null(p_bill) COLUMNS
                      bill_id text PATH '@bill_id', person_id text PATH '@person_id', amount_paid text PATH '@amount_paid',
                      created text PATH '@created', payment_date text PATH '@payment_date',
                      bill_deleted text PATH '@bill_deleted', billing_number text PATH '@billing_number') x
    LOOP
        v_number := r.billing_number;
        IF v_number = 0 THEN
            v_number := coalesce((SELECT billing_number FROM bill WHERE bill_id = r.bill_id), 0);
        END IF;
        IF v_number = 0 THEN
            v_number := next_app_counter(CASE WHEN p_bill_type = 2 THEN 'wage_number' ELSE 'invoice_number' END);
        END IF;
        INSERT INTO bill (bill_id, person_id, amount_paid, created, payment_date, bill_deleted, billing_number)
        VALUES (r.bill_id, r.person_id, coalesce(r.amount_paid, 0), coalesce(r.created, localtimestamp(0)),
                r.payment_date, r.bill_deleted, v_number)
        ON CONFLICT (bill_id) DO UPDATE SET
            person_id = excluded.person_id, amount_paid = excluded.amount_paid, payment_date = excluded.payment_date,
            bill_deleted = excluded.bill_deleted, billing_number = excluded.billing_number;
        v_bills := v_bills || r.bill_id;
    END LOOP;
    PERFORM save_charges_xml(p_charge);
    IF coalesce(p_return_bills, true) THEN
        OPEN c_charges FOR
            SELECT * FROM charge
            WHERE bill_id = ANY (v_bills)
               OR charge_id IN (SELECT x.charge_id::uuid FROM xmltable('/*/charge' PASSING xml_doc_or_null(p_charge)
                                    COLUMNS charge_id text PATH '@charge_id') x);
        RETURN NEXT c_charges;
        OPEN c_bills FOR SELECT * FROM bill WHERE bill_id = ANY (v_bills) ORDER BY billing_number;
        RETURN NEXT c_bills;
    END IF;
END
$$;
GO
-- A contact: 0 person, 1 addresses, 2 phones, 3 account, 4 contacts (always empty: a contact has none,
-- and rows there would make the loader read tables 5 and 6 as addresses and phones), 5 jobs (job_summary, a view
-- of jobs_sp.sql), 6 charges, 7 bills.
CREATE OR REPLACE FUNCTION sp_load_contact(p_person_id uuid) RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
DECLARE
    c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; c4 refcursor; c5 refcursor; c6 refcursor; c7 refcursor;
BEGIN
    OPEN c0 FOR SELECT * FROM person WHERE person_id = p_person_id;
    RETURN NEXT c0;
    OPEN c1 FOR SELECT * FROM address_row WHERE person_id = p_person_id;
    RETURN NEXT c1;
    OPEN c2 FOR SELECT * FROM phone WHERE person_id = p_person_id;
    RETURN NEXT c2;
    OPEN c3 FOR SELECT * FROM account WHERE person_id = p_person_id;
    RETURN NEXT c3;
    OPEN c4 FOR SELECT * FROM person WHERE false;
    RETURN NEXT c4;
    OPEN c5 FOR SELECT * FROM job_summary WHERE "JobsContactID" = p_person_id;   -- job_summary: jobs_sp.sql
    RETURN NEXT c5;
    OPEN c6 FOR SELECT * FROM charge WHERE person_id = p_person_id AND NOT charge_deleted;
    RETURN NEXT c6;
    OPEN c7 FOR SELECT * FROM bill WHERE person_id = p_person_id AND NOT bill_deleted ORDER BY billing_number;
    RETURN NEXT c7;
END
$$;
GO
-- A contact with phones, addresses and notes; returns the sp_load_contact tables.
CREATE OR REPLACE FUNCTION sp_save_contact(p_person_id uuid, p_type integer DEFAULT 32, p_company text DEFAULT NULL,
    p_firstname text DEFAULT NULL, p_lastname text DEFAULT NULL, p_office text DEFAULT NULL,
    p_department text DEFAULT NULL, p_job_title text DEFAULT NULL, p_middlename text DEFAULT NULL,
    p_title text DEFAULT NULL, p_suffix text DEFAULT NULL, p_email text DEFAULT NULL,
    p_person_deleted boolean DEFAULT NULL, p_contact_owner uuid DEFAULT NULL, p_web_address text DEFAULT NULL,
    p_image text DEFAULT NULL, p_phones text DEFAULT NULL, p_addresses text DEFAULT NULL,
    p_note text DEFAULT NULL) RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
BEGIN
    PERFORM save_person_values(p_person_id, p_type, p_company, p_firstname, p_lastname, p_office, p_department,
        p_job_title, p_middlename, p_title, p_suffix, p_email, p_person_deleted, p_contact_owner, p_web_address, p_image);
    PERFORM save_phones_xml(p_phones, p_person_id);
    PERFORM save_addresses_xml(p_addresses, p_person_id);
    PERFORM save_person_notes_xml(p_note, p_person_id);
    RETURN QUERY SELECT * FROM sp_load_contact(p_person_id);
END
$$;
GO
-- A client, in the 19 tables client(DataTableCollection) reads:
--  0 client, 1 addresses, 2 phones, 3 account, 4 contacts, 5 contact addresses, 6 contact phones, 7 not read,
--  8 contact jobs, 9 contact charges, 10 contact bills, 11 not read, 12 contact accounts, 13 client jobs,
--  14 client charges, 15 client bills, 16 not read, 17 client notes, 18 client charge types.
CREATE OR REPLACE FUNCTION sp_load_client(p_person_id uuid) RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
DECLARE
    c refcursor;
    v_contacts uuid[] := ARRAY(SELECT person_id FROM sp_load_people(32, NULL, p_person_id));
BEGIN
    RETURN QUERY SELECT * FROM sp_load_person(p_person_id);   -- 0 to 6
    OPEN c FOR SELECT NULL::integer AS not_read WHERE false;                                           -- 7
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM job_summary WHERE "JobsContactID" = ANY (v_contacts);  -- 8 (view of jobs_sp.sql)
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM charge WHERE person_id = ANY (v_contacts) AND NOT charge_deleted;         -- 9
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM bill WHERE person_id = ANY (v_contacts) AND NOT bill_deleted;             -- 10
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT NULL::integer AS not_read WHERE false;                                           -- 11
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM account WHERE person_id = ANY (v_contacts);                               -- 12
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM job_summary WHERE clientid = p_person_id;                                  -- 13
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM charge WHERE person_id = p_person_id AND NOT charge_deleted;              -- 14
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM bill WHERE person_id = p_person_id AND NOT bill_deleted
               ORDER BY billing_number;                                                               -- 15
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT NULL::integer AS not_read WHERE false;                                           -- 16
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM note WHERE owner_id = p_person_id AND NOT note_deleted
               ORDER BY created_date;                                                                 -- 17
    RETURN NEXT c; c := NULL;
    OPEN c FOR SELECT * FROM charge_type WHERE owner_id = p_person_id AND NOT charge_type_deleted
               ORDER BY description;                                                                  -- 18
    RETURN NEXT c;
END
$$;
GO
-- A client with its state, phones, addresses, charges, charge types and contacts (with their phones
-- and addresses); returns the sp_load_client tables.
CREATE OR REPLACE FUNCTION sp_save_client(p_person_id uuid, p_type integer DEFAULT 4, p_company text DEFAULT NULL,
    p_firstname text DEFAULT NULL, p_lastname text DEFAULT NULL, p_office text DEFAULT NULL,
    p_department text DEFAULT NULL, p_job_title text DEFAULT NULL, p_middlename text DEFAULT NULL,
    p_title text DEFAULT NULL, p_suffix text DEFAULT NULL, p_email text DEFAULT NULL,
    p_person_deleted boolean DEFAULT NULL, p_contact_owner uuid DEFAULT NULL, p_web_address text DEFAULT NULL,
    p_image text DEFAULT NULL, p_person_state integer DEFAULT NULL, p_phones text DEFAULT NULL,
    p_addresses text DEFAULT NULL, p_charge text DEFAULT NULL, p_charge_types text DEFAULT NULL,
    p_contacts text DEFAULT NULL, p_contact_phones text DEFAULT NULL, p_contact_addresses text DEFAULT NULL)
RETURNS SETOF refcursor
LANGUAGE plpgsql AS $$
BEGIN
    PERFORM save_person_values(p_person_id, p_type, p_company, p_firstname, p_lastname, p_office, p_department,
        p_job_title, p_middlename, p_title, p_suffix, p_email, p_person_deleted, p_contact_owner, p_web_address,
        p_image, p_person_state);
    PERFORM save_phones_xml(p_phones, p_person_id);
    PERFORM save_addresses_xml(p_addresses, p_person_id);
    PERFORM save_charges_xml(p_charge, p_person_id);
    PERFORM save_charge_types_xml(p_charge_types, p_person_id);
    PERFORM save_people_xml(p_contacts, p_person_id);
    PERFORM save_phones_xml(p_contact_phones);
    PERFORM save_addresses_xml(p_contact_addresses);
    RETURN QUERY SELECT * FROM sp_load_client(p_person_id);
END
$$;
GO
-- jobs_sp.sql: the procedures of JobManager (TransportProcesses/src/JobManager.cs).
-- XML parameters are the entities' ToXML() output, read with XMLTABLE. Their values arrive as text:
-- ids may be empty or the zero GUID (both stored as NULL), bools are "1"/"0" or "True"/"False",
-- decimals may use a comma when written with the thread culture.

-- An id from XML: NULL when absent, empty or the zero GUID.
CREATE OR REPLACE FUNCTION jobs_guid(p_value text) RETURNS uuid AS $$
    SELECT NULLIF(NULLIF(p_value, ''), '00000000-0000-0000-0000-000000000000')::uuid
$$ LANGUAGE sql IMMUTABLE;
GO
-- A decimal from XML, written with either a point or a comma.
CREATE OR REPLACE FUNCTION jobs_number(p_value text) RETURNS numeric AS $$
    SELECT replace(NULLIF(p_value, ''), ',', '.')::numeric
$$ LANGUAGE sql IMMUTABLE;
GO
-- A job leg with its address: the row shape jobLeg(DataRow) reads.
CREATE OR REPLACE VIEW job_leg_address AS
SELECT l.*,
       a.person_id, a.type, a.street, a.town, a.county, a.country, a.postcode, a.address_name,
       a.full_address, a.latitude, a.logitude, a.addressbook
FROM job_leg l
LEFT JOIN address a ON a.address_id = l.address_id;
GO
-- A stock item as moved by one action: the row shape stockItem(DataRow) reads.
CREATE OR REPLACE VIEW stock_item_history AS
SELECT h.stock_history_id, h.stock_item_id, h.action_id, h.action, h.created, h.created_by,
       h.held_by, h.location_id, h.actual,
       i.item_number, i.customer_number, i.stock_type, i.description, i.special, i.weight,
       i.length, i.height, i.width, i.master_part_id, i.delivery_category, i.owner_id,
       i.stock_item_deleted
FROM stock_history h
JOIN stock_item i ON i.stock_item_id = h.stock_item_id;
GO
-- One row per job leg with its job, address, client, driver, vehicle and driver position: the row
-- shape jobSummary(DataRow) and jobLeg(DataRow) read in jobSummaries.
CREATE OR REPLACE VIEW job_summary AS
SELECT j.job_id, j.driver_cost, j.client_cost, j.distance,
       COALESCE(NULLIF(c.company, ''), trim(COALESCE(c.firstname, '') || ' ' || COALESCE(c.lastname, ''))) AS client,
       trim(COALESCE(d.firstname, '') || ' ' || COALESCE(d.lastname, '')) AS driver,
       v.registration AS vehicle,
       j.client_id AS clientid, j.driver_id AS driverid, j.vehicle_id AS vehicleid,
       j.contact_id AS "JobsContactID", j.created_date, j.job_state, j.job_name, j.reference,
       j.client_reference, j.job_deleted,
       l.job_leg_id, l."order", l.time, l.driver_complete, l.route_id, l.driver_id, l.vehicle_id,
       l.site_reference, l.leg_reference, l.email, l.textnumber, l.phonenumber, l.job_leg_deleted,
       l.job_leg_type, l.warhouse_id, l.warehouse_man_id, l.warehouse_task_state,
       l.address_id, a.type, a.street, a.town, a.county, a.country, a.postcode, a.address_name,
       a.full_address, a.latitude, a.logitude, a.addressbook,
       j.driver_id AS person_id,
       COALESCE(dl.location_longitude, j.driver_long) AS location_longitude,
       COALESCE(dl.location_latitude, j.driver_lat) AS location_latitude,
       dl.description
FROM job j
JOIN job_leg l ON l.job_id = j.job_id
LEFT JOIN address a ON a.address_id = l.address_id
LEFT JOIN person c ON c.person_id = j.client_id
LEFT JOIN person d ON d.person_id = j.driver_id
LEFT JOIN vehicle v ON v.vehicle_id = j.vehicle_id
LEFT JOIN driver_location dl ON dl.person_id = j.driver_id;
GO
-- Saves the addresses of an XML list (X-ADDRESS, or the address attributes of X-LEG) found at p_path.
CREATE OR REPLACE FUNCTION jobs_save_addresses(p_xml text, p_path text) RETURNS void AS $$
BEGIN
    INSERT INTO address (address_id, person_id, type, street, town, county, country, postcode,
                         address_name, latitude, logitude, addressbook)
    SELECT DISTINCT ON (x.address_id)
           x.address_id::uuid, jobs_guid(x.person_id), COALESCE(x.type, 0),
           replace(x.street, E'\r\n', E'\n'), x.town, x.county, x.country, x.postcode,
           x.address_name, replace(NULLIF(x.latitude, ''), ',', '.')::double precision,
           replace(NULLIF(x.longitude, ''), ',', '.')::double precision,
           COALESCE(x.addressbook::boolean, false)
    FROM XMLTABLE(p_path PASSING (p_xml::xml) COLUMNS
            address_id text PATH '@address_id', person_id text PATH '@person_id',
            type integer PATH '@type', street text PATH '@street', town text PATH '@town',
            county text PATH '@county', country text PATH '@country', postcode text PATH '@postcode',
            address_name text PATH '@address_name', latitude text PATH '@latitude',
            longitude text PATH '@longitude', addressbook text PATH '@addressbook') AS x
    WHERE jobs_guid(x.address_id) IS NOT NULL
    ON CONFLICT (address_id) DO UPDATE SET
        person_id = EXCLUDED.person_id, type = EXCLUDED.type, street = EXCLUDED.street,
        town = EXCLUDED.town, county = EXCLUDED.county, country = EXCLUDED.country,
        postcode = EXCLUDED.postcode, address_name = EXCLUDED.address_name,
        latitude = EXCLUDED.latitude, logitude = EXCLUDED.logitude,
        addressbook = EXCLUDED.addressbook;
END
$$ LANGUAGE plpgsql;
GO
-- Saves the charge types of X-CHARGETYPE.
CREATE OR REPLACE FUNCTION jobs_save_charge_types(p_xml text) RETURNS void AS $$
BEGIN
    INSERT INTO charge_type (charge_type_id, region, vehicle_type_id, stock_type_id, delivery_category,
                             delivery_service, cost_type_id, cost, number_count, mode, action,
                             description, charge_type_deleted, owner_id, owner_type)
    SELECT DISTINCT ON (x.charge_type_id)
           x.charge_type_id::uuid, jobs_guid(x.region), jobs_guid(x.vehicle_type_id),
           jobs_guid(x.stock_type_id), jobs_guid(x.delivery_category), jobs_guid(x.delivery_service),
           jobs_guid(x.cost_type_id), COALESCE(jobs_number(x.cost), 0), COALESCE(x.number_count, 0),
           x.mode, x.action, x.description, COALESCE(x.charge_type_deleted::boolean, false),
           jobs_guid(x.owner_id), x.owner_type
    FROM XMLTABLE('/charge_types/charge_type' PASSING (p_xml::xml) COLUMNS
            charge_type_id text PATH '@charge_type_id', region text PATH '@region',
            vehicle_type_id text PATH '@vehicle_type_id', stock_type_id text PATH '@stock_type_id',
            delivery_category text PATH '@delivery_category', delivery_service text PATH '@delivery_service',
            cost_type_id text PATH '@cost_type_id', cost text PATH '@cost',
            number_count integer PATH '@number_count', mode integer PATH '@mode',
            action integer PATH '@action', description text PATH '@description',
            charge_type_deleted text PATH '@charge_type_deleted', owner_id text PATH '@owner_id',
            owner_type text PATH '@owner_type') AS x
    ON CONFLICT (charge_type_id) DO UPDATE SET
        region = EXCLUDED.region, vehicle_type_id = EXCLUDED.vehicle_type_id,
        stock_type_id = EXCLUDED.stock_type_id, delivery_category = EXCLUDED.delivery_category,
        delivery_service = EXCLUDED.delivery_service, cost_type_id = EXCLUDED.cost_type_id,
        cost = EXCLUDED.cost, number_count = EXCLUDED.number_count, mode = EXCLUDED.mode,
        action = EXCLUDED.action, description = EXCLUDED.description,
        charge_type_deleted = EXCLUDED.charge_type_deleted, owner_id = EXCLUDED.owner_id,
        owner_type = EXCLUDED.owner_type;
END
$$ LANGUAGE plpgsql;
GO
-- Saves the stock actions of X-ACTION; an action without job_id takes p_job_id.
CREATE OR REPLACE FUNCTION jobs_save_stock_actions(p_xml text, p_job_id uuid DEFAULT NULL) RETURNS void AS $$
BEGIN
    INSERT INTO stock_action (stock_action_id, action, stock_type, expected, actual, consignment,
                              action_deleted, job_leg_id, description, warehouse_location_id,
                              job_id, region, action_time, expected_client_number)
    SELECT x.stock_action_id::uuid, x.action, jobs_guid(x.stock_type), COALESCE(x.expected, 0),
           x.actual, x.consignment, COALESCE(x.action_deleted::boolean, false), jobs_guid(x.job_leg_id),
           x.description, jobs_guid(x.warehouse_location_id), COALESCE(jobs_guid(x.job_id), p_job_id),
           jobs_guid(x.region), COALESCE(x.action_time, now()), x.expected_client_number
    FROM XMLTABLE('/actions/action' PASSING (p_xml::xml) COLUMNS
            stock_action_id text PATH '@stock_action_id', action integer PATH '@action',
            stock_type text PATH '@stock_type', expected integer PATH '@expected',
            actual integer PATH '@actual', consignment text PATH '@consignment',
            action_deleted text PATH '@action_deleted', job_leg_id text PATH '@job_leg_id',
            description text PATH '@description', warehouse_location_id text PATH '@warehouse_location_id',
            job_id text PATH '@job_id', region text PATH '@region',
            action_time timestamp PATH '@action_time',
            expected_client_number text PATH '@expected_client_number') AS x
    ON CONFLICT (stock_action_id) DO UPDATE SET
        action = EXCLUDED.action, stock_type = EXCLUDED.stock_type, expected = EXCLUDED.expected,
        actual = EXCLUDED.actual, consignment = EXCLUDED.consignment,
        action_deleted = EXCLUDED.action_deleted, job_leg_id = EXCLUDED.job_leg_id,
        description = EXCLUDED.description, warehouse_location_id = EXCLUDED.warehouse_location_id,
        job_id = EXCLUDED.job_id, region = EXCLUDED.region, action_time = EXCLUDED.action_time,
        expected_client_number = EXCLUDED.expected_client_number;
END
$$ LANGUAGE plpgsql;
GO
-- The stock items of X-ITEM as rows.
CREATE OR REPLACE FUNCTION jobs_stock_items_xml(p_xml text)
RETURNS TABLE (action_id uuid, stock_item_id uuid, stock_history_id uuid, item_number text,
               customer_number text, stock_type uuid, delivery_category uuid, action integer,
               stock_item_deleted boolean, created timestamp, created_by uuid, held_by uuid,
               location_id uuid, actual boolean, master_part_id uuid, owner_id uuid, weight numeric,
               width numeric, height numeric, length numeric, description text, special text,
               save_location boolean, save_holder boolean) AS $$
    SELECT jobs_guid(x.action_id), x.stock_item_id::uuid, jobs_guid(x.stock_history_id),
           x.item_number, x.client_number, jobs_guid(x.stock_type), jobs_guid(x.delivery_category),
           x.action, COALESCE(x.stock_item_deleted::boolean, false), COALESCE(x.created, now()),
           jobs_guid(x.created_by), jobs_guid(x.held_by), jobs_guid(x.location_id),
           COALESCE(x.actual::boolean, false), jobs_guid(x.master_part_id), jobs_guid(x.owner_id),
           COALESCE(jobs_number(x.weight), 0), COALESCE(jobs_number(x.width), 0),
           COALESCE(jobs_number(x.height), 0), COALESCE(jobs_number(x.length), 0),
           x.description, x.special,
           COALESCE(x.save_location::boolean, false), COALESCE(x.save_holder::boolean, false)
    FROM XMLTABLE('/stock_items/stock_item' PASSING (p_xml::xml) COLUMNS
            action_id text PATH '@action_id', stock_item_id text PATH '@stock_item_id',
            stock_history_id text PATH '@stock_history_id', item_number text PATH '@item_number',
            client_number text PATH '@client_number', stock_type text PATH '@stock_type',
            delivery_category text PATH '@delivery_category', action integer PATH '@action',
            stock_item_deleted text PATH '@stock_item_deleted', created timestamp PATH '@created',
            created_by text PATH '@created_by', held_by text PATH '@held_by',
            location_id text PATH '@location_id', actual text PATH '@actual',
            master_part_id text PATH '@master_part_id', owner_id text PATH '@owner_id',
            weight text PATH '@weight', width text PATH '@width', height text PATH '@height',
            length text PATH '@length', description text PATH '@description',
            special text PATH '@special', save_location text PATH '@save_location',
            save_holder text PATH '@save_holder') AS x
$$ LANGUAGE sql;
GO
-- Saves the stock items of X-ITEM: the item by stock_item_id, and its movement by stock_history_id
-- (a zero history id takes the item's row for the same action, or a new one). The item's current
-- holder and location are set when it is new, or when save_holder / save_location is 1.
CREATE OR REPLACE FUNCTION jobs_save_stock_items(p_xml text) RETURNS void AS $$
BEGIN
    INSERT INTO stock_item (stock_item_id, item_number, customer_number, stock_type, description,
                            special, weight, length, height, width, master_part_id,
                            delivery_category, owner_id, created_by, created, held_by,
                            location_id, stock_item_deleted)
    SELECT DISTINCT ON (n.stock_item_id)
           n.stock_item_id, n.item_number, n.customer_number, n.stock_type, n.description, n.special,
           n.weight, n.length, n.height, n.width, n.master_part_id, n.delivery_category, n.owner_id,
           n.created_by, n.created, n.held_by, n.location_id, n.stock_item_deleted
    FROM jobs_stock_items_xml(p_xml) n
    ON CONFLICT (stock_item_id) DO UPDATE SET
        item_number = EXCLUDED.item_number, customer_number = EXCLUDED.customer_number,
        stock_type = EXCLUDED.stock_type, description = EXCLUDED.description,
        special = EXCLUDED.special, weight = EXCLUDED.weight, length = EXCLUDED.length,
        height = EXCLUDED.height, width = EXCLUDED.width, master_part_id = EXCLUDED.master_part_id,
        delivery_category = EXCLUDED.delivery_category, owner_id = EXCLUDED.owner_id,
        stock_item_deleted = EXCLUDED.stock_item_deleted;

    UPDATE stock_item i SET held_by = n.held_by
    FROM jobs_stock_items_xml(p_xml) n WHERE n.stock_item_id = i.stock_item_id AND n.save_holder;
    UPDATE stock_item i SET location_id = n.location_id
    FROM jobs_stock_items_xml(p_xml) n WHERE n.stock_item_id = i.stock_item_id AND n.save_location;

    INSERT INTO stock_history (stock_history_id, stock_item_id, action_id, action, created,
                               created_by, held_by, location_id, actual)
    SELECT COALESCE(n.stock_history_id,
                    (SELECT h.stock_history_id FROM stock_history h
                     WHERE h.stock_item_id = n.stock_item_id AND h.action_id = n.action_id LIMIT 1),
                    gen_random_uuid()),
           n.stock_item_id, n.action_id, n.action, n.created, n.created_by, n.held_by,
           n.location_id, n.actual
    FROM jobs_stock_items_xml(p_xml) n
    ON CONFLICT (stock_history_id) DO UPDATE SET
        action_id = EXCLUDED.action_id, action = EXCLUDED.action, created = EXCLUDED.created,
        created_by = EXCLUDED.created_by, held_by = EXCLUDED.held_by,
        location_id = EXCLUDED.location_id, actual = EXCLUDED.actual;
END
$$ LANGUAGE plpgsql;
GO
-- sp_save_note @notes: upserts the notes of X-NOTE.
CREATE OR REPLACE FUNCTION sp_save_note(p_notes text) RETURNS void AS $$
BEGIN
    INSERT INTO note (note_id, owner_id, master_id, owner_type, note_text, type, note_deleted,
                      created_date, edited_date)
    SELECT x.note_id::uuid, jobs_guid(x.owner_id), jobs_guid(x.master_id), x.owner_type,
           x.note_text, COALESCE(x.type, 1), COALESCE(x.note_deleted::boolean, false), now(), now()
    FROM XMLTABLE('/notes/note' PASSING (p_notes::xml) COLUMNS
            note_id text PATH '@note_id', owner_id text PATH '@owner_id',
            master_id text PATH '@master_id', owner_type text PATH '@owner_type',
            note_text text PATH '@note_text', type integer PATH '@type',
            note_deleted text PATH '@note_deleted') AS x
    ON CONFLICT (note_id) DO UPDATE SET
        owner_id = EXCLUDED.owner_id, master_id = EXCLUDED.master_id,
        owner_type = EXCLUDED.owner_type, note_text = EXCLUDED.note_text, type = EXCLUDED.type,
        note_deleted = EXCLUDED.note_deleted, edited_date = now();
END
$$ LANGUAGE plpgsql;
GO
-- sp_load_job @JOB_ID [, @deleted]: the 16 tables job(DataTableCollection) reads. Deleted legs,
-- charges and notes come only with @deleted = 1.
CREATE OR REPLACE FUNCTION sp_load_job(p_job_id uuid, p_deleted boolean DEFAULT false)
RETURNS SETOF refcursor AS $$
DECLARE
    v_deleted boolean := COALESCE(p_deleted, false);
    v_legs uuid[];
    v_actions uuid[];
    c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; c4 refcursor; c5 refcursor;
    c6 refcursor; c7 refcursor; c8 refcursor; c9 refcursor; c10 refcursor; c11 refcursor;
    c12 refcursor; c13 refcursor; c14 refcursor; c15 refcursor;
BEGIN
    v_legs := ARRAY(SELECT job_leg_id FROM job_leg
                    WHERE job_id = p_job_id AND (v_deleted OR NOT job_leg_deleted));
    v_actions := ARRAY(SELECT stock_action_id FROM stock_action WHERE job_leg_id = ANY (v_legs));

    OPEN c0 FOR SELECT * FROM job WHERE job_id = p_job_id;
    RETURN NEXT c0;
    -- client and driver
    OPEN c1 FOR SELECT p.* FROM person p JOIN job j ON p.person_id IN (j.client_id, j.driver_id)
                WHERE j.job_id = p_job_id;
    RETURN NEXT c1;
    OPEN c2 FOR SELECT * FROM job_leg_address WHERE job_leg_id = ANY (v_legs) ORDER BY "order";
    RETURN NEXT c2;
    -- the vehicle, its charges and its warehouse locations
    OPEN c3 FOR SELECT v.* FROM vehicle v JOIN job j ON j.vehicle_id = v.vehicle_id
                WHERE j.job_id = p_job_id;
    RETURN NEXT c3;
    OPEN c4 FOR SELECT c.* FROM charge c JOIN job j ON j.vehicle_id = c.vehicle_id
                WHERE j.job_id = p_job_id AND c.job_id IS NULL AND c.job_leg_id IS NULL
                  AND NOT c.charge_deleted;
    RETURN NEXT c4;
    OPEN c5 FOR SELECT w.* FROM warehouse_location w JOIN job j ON j.vehicle_id = w.warehouse_id
                WHERE j.job_id = p_job_id;
    RETURN NEXT c5;
    -- the charges of the legs
    OPEN c6 FOR SELECT * FROM charge WHERE job_leg_id = ANY (v_legs) AND (v_deleted OR NOT charge_deleted);
    RETURN NEXT c6;
    -- the driver position saved with the job
    OPEN c7 FOR SELECT driver_long AS location_longitude, driver_lat AS location_latitude,
                       driver_id AS person_id, NULL::text AS description
                FROM job WHERE job_id = p_job_id AND driver_lat IS NOT NULL;
    RETURN NEXT c7;
    -- the contact
    OPEN c8 FOR SELECT p.* FROM person p JOIN job j ON p.person_id = j.contact_id
                WHERE j.job_id = p_job_id;
    RETURN NEXT c8;
    OPEN c9 FOR SELECT * FROM stock_action WHERE stock_action_id = ANY (v_actions);
    RETURN NEXT c9;
    -- proofs of delivery of the legs (owner type 1 = job leg)
    OPEN c10 FOR SELECT * FROM pod WHERE pod_owner_type = 1 AND owner_id = ANY (v_legs);
    RETURN NEXT c10;
    OPEN c11 FOR SELECT * FROM stock_item_history WHERE action_id = ANY (v_actions);
    RETURN NEXT c11;
    -- tables 12 and 13 are not read
    OPEN c12 FOR SELECT NULL::integer AS unused WHERE false;
    RETURN NEXT c12;
    OPEN c13 FOR SELECT NULL::integer AS unused WHERE false;
    RETURN NEXT c13;
    -- notes of the job, and of its client
    OPEN c14 FOR SELECT n.* FROM note n JOIN job j ON j.job_id = p_job_id
                 WHERE (n.owner_id = j.job_id OR n.master_id = j.job_id OR n.master_id = j.client_id)
                   AND (v_deleted OR NOT n.note_deleted)
                 ORDER BY n.created_date;
    RETURN NEXT c14;
    OPEN c15 FOR SELECT * FROM stock_action_expected WHERE stock_action_id = ANY (v_actions);
    RETURN NEXT c15;
END
$$ LANGUAGE plpgsql;
GO
-- sp_save_job: the job, and from its XML parameters its legs (with their addresses), charges, stock
-- actions, stock items, notes and expected stock, in the caller's transaction. Returns what
-- sp_load_job returns. Party ids that name no row (the code sends random ids for absent parties)
-- are stored as NULL.
CREATE OR REPLACE FUNCTION sp_save_job(
    p_job_id uuid,
    p_contact_id uuid DEFAULT NULL, p_client_id uuid DEFAULT NULL, p_driver_id uuid DEFAULT NULL,
    p_vehicle_id uuid DEFAULT NULL, p_vehicle_type_id uuid DEFAULT NULL,
    p_driver_cost numeric DEFAULT 0, p_client_cost numeric DEFAULT 0, p_distance numeric DEFAULT 0,
    p_job_deleted boolean DEFAULT false, p_job_state integer DEFAULT 0,
    p_created timestamp DEFAULT NULL, p_edited timestamp DEFAULT NULL,
    p_reference text DEFAULT NULL, p_client_reference text DEFAULT NULL,
    p_editor uuid DEFAULT NULL, p_creator uuid DEFAULT NULL, p_operatorowner uuid DEFAULT NULL,
    p_jobname text DEFAULT NULL,
    p_driver_long double precision DEFAULT NULL, p_driver_lat double precision DEFAULT NULL,
    p_delivery_service_id uuid DEFAULT NULL,
    p_jobleg text DEFAULT '<legs/>', p_charge text DEFAULT '<charges/>',
    p_action text DEFAULT '<actions/>', p_stock_item text DEFAULT '<stock_items/>',
    p_notes text DEFAULT '<notes/>',
    p_expected_action text DEFAULT '<et_stock_action_expected_types/>')
RETURNS SETOF refcursor AS $$
BEGIN
    INSERT INTO job (job_id, contact_id, client_id, driver_id, vehicle_id, vehicle_type_id,
                     driver_cost, client_cost, distance, job_deleted, job_state, created_date,
                     edited_date, reference, client_reference, editor_id, creator_id,
                     operator_owner, job_name, driver_long, driver_lat, delivery_service_id)
    VALUES (p_job_id,
            (SELECT person_id FROM person WHERE person_id = p_contact_id),
            (SELECT person_id FROM person WHERE person_id = p_client_id),
            (SELECT person_id FROM person WHERE person_id = p_driver_id),
            (SELECT vehicle_id FROM vehicle WHERE vehicle_id = p_vehicle_id),
            (SELECT vehicle_type_id FROM vehicle_type WHERE vehicle_type_id = p_vehicle_type_id),
            COALESCE(p_driver_cost, 0), COALESCE(p_client_cost, 0), COALESCE(p_distance, 0),
            COALESCE(p_job_deleted, false), COALESCE(p_job_state, 0),
            COALESCE(p_created, now()), COALESCE(p_edited, now()), p_reference, p_client_reference,
            (SELECT person_id FROM person WHERE person_id = p_editor),
            (SELECT person_id FROM person WHERE person_id = p_creator),
            (SELECT person_id FROM person WHERE person_id = p_operatorowner),
            p_jobname, p_driver_long, p_driver_lat, NULLIF(p_delivery_service_id, '00000000-0000-0000-0000-000000000000'))
    ON CONFLICT (job_id) DO UPDATE SET
        contact_id = EXCLUDED.contact_id, client_id = EXCLUDED.client_id,
        driver_id = EXCLUDED.driver_id, vehicle_id = EXCLUDED.vehicle_id,
        vehicle_type_id = EXCLUDED.vehicle_type_id, driver_cost = EXCLUDED.driver_cost,
        client_cost = EXCLUDED.client_cost, distance = EXCLUDED.distance,
        job_deleted = EXCLUDED.job_deleted, job_state = EXCLUDED.job_state,
        created_date = EXCLUDED.created_date, edited_date = EXCLUDED.edited_date,
        reference = EXCLUDED.reference, client_reference = EXCLUDED.client_reference,
        editor_id = EXCLUDED.editor_id, creator_id = EXCLUDED.creator_id,
        operator_owner = EXCLUDED.operator_owner, job_name = EXCLUDED.job_name,
        driver_long = COALESCE(EXCLUDED.driver_long, job.driver_long),
        driver_lat = COALESCE(EXCLUDED.driver_lat, job.driver_lat),
        delivery_service_id = EXCLUDED.delivery_service_id;

    PERFORM jobs_save_addresses(p_jobleg, '/legs/leg');
    -- A leg address kept for the address book belongs to the job's client.
    UPDATE address SET person_id = (SELECT client_id FROM job WHERE job_id = p_job_id)
    WHERE addressbook AND person_id IS NULL
      AND address_id IN (SELECT jobs_guid(x.address_id) FROM XMLTABLE('/legs/leg' PASSING (p_jobleg::xml)
                         COLUMNS address_id text PATH '@address_id') AS x);

    INSERT INTO job_leg (job_leg_id, job_id, address_id, driver_id, client_id, vehicle_id, "order",
                         time, distance, site_reference, leg_reference, job_leg_deleted,
                         job_leg_type, warhouse_id, warehouse_man_id, route_id,
                         warehouse_task_state, client_reference, email, textnumber, phonenumber,
                         driver_complete)
    SELECT x.job_leg_id::uuid, p_job_id, jobs_guid(x.address_id), jobs_guid(x.driver_id),
           jobs_guid(x.client_id), jobs_guid(x.vehicle_id), COALESCE(x."order", 0), x.time,
           COALESCE(jobs_number(x.distance), 0), x.site_reference, x.leg_reference,
           COALESCE(x.job_leg_deleted::boolean, false), COALESCE(x.job_leg_type, 0),
           jobs_guid(x.warhouse_id), jobs_guid(x.warhouse_man_id), jobs_guid(x.route_id),
           COALESCE(x.warhouse_task_state, 0), x.client_reference, x.email, x.textnumber,
           x.phonenumber, x.driver_complete
    FROM XMLTABLE('/legs/leg' PASSING (p_jobleg::xml) COLUMNS
            job_leg_id text PATH '@job_leg_id', address_id text PATH '@address_id',
            driver_id text PATH '@driver_id', client_id text PATH '@client_id',
            vehicle_id text PATH '@vehicle_id', "order" integer PATH '@order',
            time timestamp PATH '@time', distance text PATH '@distance',
            site_reference text PATH '@site_reference', leg_reference text PATH '@leg_reference',
            job_leg_deleted text PATH '@job_leg_deleted', job_leg_type integer PATH '@job_leg_type',
            warhouse_id text PATH '@warhouse_id', warhouse_man_id text PATH '@warhouse_man_id',
            route_id text PATH '@route_id', warhouse_task_state integer PATH '@warhouse_task_state',
            client_reference text PATH '@client_reference', email text PATH '@email',
            textnumber text PATH '@textnumber', phonenumber text PATH '@phonenumber',
            driver_complete timestamp PATH '@driver_complete') AS x
    ON CONFLICT (job_leg_id) DO UPDATE SET
        address_id = EXCLUDED.address_id, driver_id = EXCLUDED.driver_id,
        client_id = EXCLUDED.client_id, vehicle_id = EXCLUDED.vehicle_id, "order" = EXCLUDED."order",
        time = EXCLUDED.time, distance = EXCLUDED.distance, site_reference = EXCLUDED.site_reference,
        leg_reference = EXCLUDED.leg_reference, job_leg_deleted = EXCLUDED.job_leg_deleted,
        job_leg_type = EXCLUDED.job_leg_type, warhouse_id = EXCLUDED.warhouse_id,
        warehouse_man_id = EXCLUDED.warehouse_man_id, route_id = EXCLUDED.route_id,
        warehouse_task_state = EXCLUDED.warehouse_task_state,
        client_reference = EXCLUDED.client_reference, email = EXCLUDED.email,
        textnumber = EXCLUDED.textnumber, phonenumber = EXCLUDED.phonenumber,
        driver_complete = EXCLUDED.driver_complete;

    INSERT INTO charge (charge_id, vehicle_id, vehicle_type_id, job_leg_id, person_id, job_id, type,
                        cost, description, charge_deleted, bill_id)
    SELECT x.charge_id::uuid, jobs_guid(x.vehicle_id), jobs_guid(x.vehicle_type_id),
           jobs_guid(x.job_leg_id), jobs_guid(x.person_id), COALESCE(jobs_guid(x.job_id), p_job_id),
           x.type::uuid, COALESCE(jobs_number(x.cost), 0), x.description,
           COALESCE(x.charge_deleted::boolean, false), jobs_guid(x.bill_id)
    FROM XMLTABLE('/charges/charge' PASSING (p_charge::xml) COLUMNS
            charge_id text PATH '@charge_id', vehicle_id text PATH '@vehicle_id',
            vehicle_type_id text PATH '@vehicle_type_id', job_leg_id text PATH '@job_leg_id',
            person_id text PATH '@person_id', job_id text PATH '@job_id', type text PATH '@type',
            cost text PATH '@cost', description text PATH '@description',
            charge_deleted text PATH '@charge_deleted', bill_id text PATH '@bill_id') AS x
    ON CONFLICT (charge_id) DO UPDATE SET
        vehicle_id = EXCLUDED.vehicle_id, vehicle_type_id = EXCLUDED.vehicle_type_id,
        job_leg_id = EXCLUDED.job_leg_id, person_id = EXCLUDED.person_id, job_id = EXCLUDED.job_id,
        type = EXCLUDED.type, cost = EXCLUDED.cost, description = EXCLUDED.description,
        charge_deleted = EXCLUDED.charge_deleted, bill_id = EXCLUDED.bill_id;

    PERFORM jobs_save_stock_actions(p_action, p_job_id);
    PERFORM jobs_save_stock_items(p_stock_item);
    PERFORM sp_save_note(p_notes);

    INSERT INTO stock_action_expected (stock_action_expected_type_id, stock_action_id, stock_type_id,
                                       client_number, expected_count)
    SELECT x.stock_action_expected_type_id::uuid, x.stock_action_id::uuid, x.stock_type_id::uuid,
           x.client_number, x.expected_count
    FROM XMLTABLE('/et_stock_action_expected_types/et_stock_action_expected_type'
            PASSING (p_expected_action::xml) COLUMNS
            stock_action_expected_type_id text PATH '@stock_action_expected_type_id',
            stock_action_id text PATH '@stock_action_id', stock_type_id text PATH '@stock_type_id',
            client_number text PATH '@client_number', expected_count integer PATH '@expected_count') AS x
    ON CONFLICT (stock_action_expected_type_id) DO UPDATE SET
        stock_action_id = EXCLUDED.stock_action_id, stock_type_id = EXCLUDED.stock_type_id,
        client_number = EXCLUDED.client_number, expected_count = EXCLUDED.expected_count;

    RETURN QUERY SELECT * FROM sp_load_job(p_job_id);
END
$$ LANGUAGE plpgsql;
GO
-- sp_load_jobs: job summaries, one row per leg, of the jobs that meet every filter given. Without
-- @deleted only live jobs come; with @deleted = 1 only deleted ones.
CREATE OR REPLACE FUNCTION sp_load_jobs(
    p_jobtype integer DEFAULT NULL, p_deleted boolean DEFAULT NULL, p_phone_number text DEFAULT NULL,
    p_start timestamp DEFAULT NULL, p_end timestamp DEFAULT NULL,
    p_from timestamp DEFAULT NULL, p_to timestamp DEFAULT NULL,
    p_ref text DEFAULT NULL, p_cref text DEFAULT NULL, p_postcode text DEFAULT NULL,
    p_name text DEFAULT NULL, p_clientid uuid DEFAULT NULL, p_contactid uuid DEFAULT NULL)
RETURNS SETOF job_summary AS $$
    SELECT s.* FROM job_summary s
    WHERE s.job_id IN (
        SELECT j.job_id FROM job j
        WHERE j.job_deleted = COALESCE(p_deleted, false)
          AND (p_jobtype IS NULL OR j.job_state = p_jobtype)
          AND (p_from IS NULL OR j.created_date >= p_from)
          AND (p_to IS NULL OR j.created_date <= p_to)
          AND (p_ref IS NULL OR j.reference ILIKE '%' || p_ref || '%')
          AND (p_cref IS NULL OR j.client_reference ILIKE '%' || p_cref || '%')
          AND (p_clientid IS NULL OR j.client_id = p_clientid)
          AND (p_contactid IS NULL OR j.contact_id = p_contactid)
          AND (p_start IS NULL AND p_end IS NULL OR EXISTS (
                SELECT 1 FROM job_leg l WHERE l.job_id = j.job_id AND NOT l.job_leg_deleted
                  AND (p_start IS NULL OR l.time >= p_start) AND (p_end IS NULL OR l.time <= p_end)))
          AND (p_postcode IS NULL OR EXISTS (
                SELECT 1 FROM job_leg l JOIN address a ON a.address_id = l.address_id
                WHERE l.job_id = j.job_id
                  AND replace(a.postcode, ' ', '') ILIKE '%' || replace(p_postcode, ' ', '') || '%'))
          AND (p_name IS NULL OR j.job_name ILIKE '%' || p_name || '%' OR EXISTS (
                SELECT 1 FROM person p WHERE p.person_id IN (j.client_id, j.contact_id)
                  AND (p.company ILIKE '%' || p_name || '%'
                       OR p.firstname || ' ' || p.lastname ILIKE '%' || p_name || '%')))
          AND (p_phone_number IS NULL OR EXISTS (
                SELECT 1 FROM job_leg l WHERE l.job_id = j.job_id
                  AND (l.phonenumber ILIKE '%' || p_phone_number || '%'
                       OR l.textnumber ILIKE '%' || p_phone_number || '%'))
               OR EXISTS (
                SELECT 1 FROM phone ph WHERE ph.person_id IN (j.client_id, j.contact_id)
                  AND COALESCE(ph.area, '') || COALESCE(ph.number, '')
                      LIKE '%' || replace(p_phone_number, ' ', '') || '%')))
    ORDER BY s.job_id, s."order"
$$ LANGUAGE sql;
GO
-- sp_load_driver_monitor @start, @end [, @job_id]: summaries of the live jobs with a leg in the window.
CREATE OR REPLACE FUNCTION sp_load_driver_monitor(p_start timestamp DEFAULT NULL,
    p_end timestamp DEFAULT NULL, p_job_id uuid DEFAULT NULL)
RETURNS SETOF job_summary AS $$
    SELECT s.* FROM job_summary s
    WHERE NOT s.job_deleted
      AND (p_job_id IS NULL OR s.job_id = p_job_id)
      AND s.job_id IN (SELECT l.job_id FROM job_leg l WHERE NOT l.job_leg_deleted
                         AND (p_start IS NULL OR l.time >= p_start)
                         AND (p_end IS NULL OR l.time <= p_end))
    ORDER BY s.job_id, s."order"
$$ LANGUAGE sql;
GO
-- sp_load_stock_action @jobids: the actions of the jobs listed (ids separated by spaces).
CREATE OR REPLACE FUNCTION sp_load_stock_action(p_jobids text DEFAULT NULL)
RETURNS SETOF stock_action AS $$
    SELECT * FROM stock_action
    WHERE job_id::text = ANY (string_to_array(trim(COALESCE(p_jobids, '')), ' '))
$$ LANGUAGE sql;
GO
-- sp_load_task_items @jobids | @warehouse_task_id: the items moved by the actions of the jobs listed,
-- or of one warehouse task (a job leg); then every lookup, which WarehouseManager reloads from it.
CREATE OR REPLACE FUNCTION sp_load_task_items(p_jobids text DEFAULT NULL,
    p_warehouse_task_id uuid DEFAULT NULL)
RETURNS SETOF refcursor AS $$
DECLARE
    c0 refcursor; c1 refcursor;
BEGIN
    OPEN c0 FOR
        SELECT h.* FROM stock_item_history h JOIN stock_action a ON a.stock_action_id = h.action_id
        WHERE a.job_id::text = ANY (string_to_array(trim(COALESCE(p_jobids, '')), ' '))
           OR a.job_leg_id = p_warehouse_task_id;
    RETURN NEXT c0;
    OPEN c1 FOR SELECT * FROM lookup;
    RETURN NEXT c1;
END
$$ LANGUAGE plpgsql;
GO
-- sp_save_route @route, @jobleg: upserts the routes of X-ROUTE and sets the route of each leg of
-- X-ROUTELEG (a zero route id takes the leg off its route).
CREATE OR REPLACE FUNCTION sp_save_route(p_route text, p_jobleg text) RETURNS void AS $$
BEGIN
    INSERT INTO route (route_route_id, route_name, route_driver_id, route_vehicle_id,
                       route_master_id, route_start_date)
    SELECT x.route_route_id::uuid, x.route_name, jobs_guid(x.route_driver_id),
           jobs_guid(x.route_vehicle_id), jobs_guid(x.route_master_id), x.route_start_date
    FROM XMLTABLE('/routes/route' PASSING (p_route::xml) COLUMNS
            route_route_id text PATH '@route_route_id', route_name text PATH '@route_name',
            route_driver_id text PATH '@route_driver_id', route_vehicle_id text PATH '@route_vehicle_id',
            route_master_id text PATH '@route_master_id',
            route_start_date timestamp PATH '@route_start_date') AS x
    ON CONFLICT (route_route_id) DO UPDATE SET
        route_name = EXCLUDED.route_name, route_driver_id = EXCLUDED.route_driver_id,
        route_vehicle_id = EXCLUDED.route_vehicle_id, route_master_id = EXCLUDED.route_master_id,
        route_start_date = EXCLUDED.route_start_date;

    UPDATE job_leg l SET route_id = jobs_guid(x.route_id)
    FROM XMLTABLE('/legs/leg' PASSING (p_jobleg::xml) COLUMNS
            route_id text PATH '@route_id', job_leg_id text PATH '@job_leg_id') AS x
    WHERE l.job_leg_id = x.job_leg_id::uuid;
END
$$ LANGUAGE plpgsql;
GO
-- sp_load_route [@ROUTE_DATE]: every master route and the routes starting on that day (default
-- today), then the live legs on those routes.
CREATE OR REPLACE FUNCTION sp_load_route(p_route_date timestamp DEFAULT NULL)
RETURNS SETOF refcursor AS $$
DECLARE
    v_day date := COALESCE(p_route_date, now())::date;
    v_routes uuid[];
    c0 refcursor; c1 refcursor;
BEGIN
    v_routes := ARRAY(SELECT route_route_id FROM route
                      WHERE route_master_id IS NULL OR route_start_date::date = v_day);
    OPEN c0 FOR SELECT * FROM route WHERE route_route_id = ANY (v_routes)
                ORDER BY route_start_date, route_name;
    RETURN NEXT c0;
    OPEN c1 FOR SELECT l.* FROM job_leg_address l JOIN job j ON j.job_id = l.job_id
                WHERE l.route_id = ANY (v_routes) AND NOT l.job_leg_deleted AND NOT j.job_deleted
                ORDER BY l.time;
    RETURN NEXT c1;
END
$$ LANGUAGE plpgsql;
GO
-- sp_load_charge_types @owner_id: the live charge types of one owner.
CREATE OR REPLACE FUNCTION sp_load_charge_types(p_owner_id uuid DEFAULT NULL)
RETURNS SETOF charge_type AS $$
    SELECT * FROM charge_type WHERE owner_id = p_owner_id AND NOT charge_type_deleted
$$ LANGUAGE sql;
GO
-- sp_load_transfers @ids: the transfer addresses, those whose id or name matches one of the LIKE
-- patterns in @ids (separated by spaces), then the charge types they own.
CREATE OR REPLACE FUNCTION sp_load_transfers(p_ids text DEFAULT NULL)
RETURNS SETOF refcursor AS $$
DECLARE
    v_addresses uuid[];
    c0 refcursor; c1 refcursor;
BEGIN
    v_addresses := ARRAY(
        SELECT a.address_id FROM address a
        WHERE EXISTS (SELECT 1 FROM unnest(string_to_array(trim(COALESCE(p_ids, '')), ' ')) AS p(pattern)
                      WHERE p.pattern <> ''
                        AND (a.address_id::text ILIKE p.pattern OR a.address_name ILIKE p.pattern)));
    OPEN c0 FOR SELECT address_id, person_id, type, street, town, county, country, postcode,
                       COALESCE(address_name, '') AS address_name, full_address, latitude,
                       logitude, addressbook
                FROM address WHERE address_id = ANY (v_addresses);
    RETURN NEXT c0;
    OPEN c1 FOR SELECT * FROM charge_type
                WHERE owner_id = ANY (v_addresses) AND NOT charge_type_deleted;
    RETURN NEXT c1;
END
$$ LANGUAGE plpgsql;
GO
-- sp_save_transfers @addresses, @chargetypes: upserts the transfer addresses and their charge types.
CREATE OR REPLACE FUNCTION sp_save_transfers(p_addresses text, p_chargetypes text) RETURNS void AS $$
BEGIN
    PERFORM jobs_save_addresses(p_addresses, '/addresses/address');
    PERFORM jobs_save_charge_types(p_chargetypes);
END
$$ LANGUAGE plpgsql;
GO
-- sp_load_driver_location @DRIVER_ID: the driver's last known position (no row when none).
CREATE OR REPLACE FUNCTION sp_load_driver_location(p_driver_id uuid)
RETURNS TABLE (location_longitude double precision, location_latitude double precision,
               person_id uuid, description text) AS $$
    SELECT d.location_longitude, d.location_latitude, d.person_id, d.description
    FROM driver_location d WHERE d.person_id = p_driver_id
$$ LANGUAGE sql;
GO
-- sp_load_streets @street: addresses whose street or postcode contains the text.
CREATE OR REPLACE FUNCTION sp_load_streets(p_street text DEFAULT NULL)
RETURNS SETOF address AS $$
    SELECT * FROM address
    WHERE street ILIKE '%' || p_street || '%' OR postcode ILIKE '%' || p_street || '%'
    ORDER BY street, postcode
$$ LANGUAGE sql;
GO
-- sp_load_addressbook @person_id: the addresses a person keeps in the address book.
CREATE OR REPLACE FUNCTION sp_load_addressbook(p_person_id uuid DEFAULT NULL)
RETURNS SETOF address AS $$
    SELECT * FROM address WHERE person_id = p_person_id AND addressbook
    ORDER BY address_name, street
$$ LANGUAGE sql;
GO
-- stock_sp.sql: procedures of DriverManager, VehicleManager and WarehouseManager.
-- Uses the XML savers of people_sp.sql (save_*_xml, save_person_values) and jobs_sp.sql (jobs_guid,
-- jobs_save_stock_items, jobs_save_stock_actions, the views stock_item_history and job_summary);
-- sp_load_task_items is in jobs_sp.sql.
-- the current state of each item: its latest movement, with the item's current holder and location
CREATE OR REPLACE VIEW stock_item_current AS
SELECT DISTINCT ON (i.stock_item_id)
       h.action_id, i.customer_number, i.description, h.created_by, h.created, i.stock_item_deleted,
       i.held_by, i.stock_item_id, h.stock_history_id, i.item_number, i.special, i.location_id,
       h.action, i.stock_type, h.actual, i.weight, i.length, i.height, i.width, i.master_part_id,
       i.delivery_category, i.owner_id
FROM stock_item i
LEFT JOIN stock_history h ON h.stock_item_id = i.stock_item_id
ORDER BY i.stock_item_id, h.created DESC;
GO
-- warehouse or vehicle locations as the entities read them (R-WLOC), with the items held there
CREATE OR REPLACE VIEW warehouse_location_stock AS
SELECT l.warehouse_id, l.location_id, l.description, l.owner_type, l.master_id,
       (SELECT count(*)::int FROM stock_item i
        WHERE i.location_id = l.location_id AND NOT i.stock_item_deleted) AS stock_count
FROM warehouse_location l
WHERE NOT l.deleted;
GO
-- X-WLOC: locations upserted by location_id; a zero warehouse_id becomes the owner's id
CREATE OR REPLACE FUNCTION save_locations_xml(p_xml text, p_owner_id uuid) RETURNS void LANGUAGE sql AS $$
    INSERT INTO warehouse_location (location_id, warehouse_id, description, deleted, master_id, owner_type)
    SELECT location_id, COALESCE(jobs_guid(warehouse_id), p_owner_id), description, deleted, jobs_guid(master_id), owner_type
    FROM XMLTABLE('/locations/location' PASSING xml_doc_or_null(p_xml) COLUMNS
        location_id uuid PATH '@location_id',
        warehouse_id text PATH '@warehouse_id',
        description varchar(100) PATH '@description',
        deleted boolean PATH '@deleted',
        master_id text PATH '@master_id',
        owner_type varchar(100) PATH '@owner_type')
    ON CONFLICT (location_id) DO UPDATE SET
        warehouse_id = EXCLUDED.warehouse_id,
        description = EXCLUDED.description,
        deleted = EXCLUDED.deleted,
        master_id = EXCLUDED.master_id,
        owner_type = EXCLUDED.owner_type;
$$;
GO
-- the driver's live jobs with a leg from @START to @END (default: 3 days either side of now), one row per leg
CREATE OR REPLACE FUNCTION sp_load_driver_jobs(p_driver_id uuid, p_start timestamp DEFAULT NULL, p_end timestamp DEFAULT NULL)
RETURNS SETOF job_summary LANGUAGE sql STABLE AS $$
    SELECT s.* FROM job_summary s
    WHERE NOT s.job_deleted
      AND s.job_id IN (SELECT l.job_id FROM job_leg l JOIN job j ON j.job_id = l.job_id
                       WHERE (l.driver_id = p_driver_id OR j.driver_id = p_driver_id) AND NOT l.job_leg_deleted
                         AND l.time >= COALESCE(p_start, now() - interval '3 days')
                         AND l.time <= COALESCE(p_end, now() + interval '3 days'))
    ORDER BY s.job_id, s."order";
$$;
GO
-- sp_load_driver: the tables driver(DataTableCollection) reads, by position
CREATE OR REPLACE FUNCTION sp_load_driver(p_person_id uuid) RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
DECLARE
    t0 refcursor; t1 refcursor; t2 refcursor; t3 refcursor; t4 refcursor; t5 refcursor; t6 refcursor; t7 refcursor;
    t8 refcursor; t9 refcursor; t10 refcursor; t11 refcursor; t12 refcursor; t13 refcursor; t14 refcursor; t15 refcursor;
    v_vehicle uuid := (SELECT vehicle_id FROM driver WHERE person_id = p_person_id);
BEGIN
    OPEN t0 FOR SELECT * FROM person WHERE person_id = p_person_id;
    RETURN NEXT t0;
    OPEN t1 FOR SELECT * FROM address_row WHERE person_id = p_person_id;
    RETURN NEXT t1;
    OPEN t2 FOR SELECT * FROM phone WHERE person_id = p_person_id;
    RETURN NEXT t2;
    OPEN t3 FOR SELECT * FROM account WHERE person_id = p_person_id;
    RETURN NEXT t3;
    OPEN t4 FOR SELECT * FROM person WHERE false;  -- contacts: a driver has none
    RETURN NEXT t4;
    OPEN t5 FOR SELECT NULL::uuid AS unused WHERE false;  -- 5 and 6 are not read
    RETURN NEXT t5;
    OPEN t6 FOR SELECT NULL::uuid AS unused WHERE false;
    RETURN NEXT t6;
    OPEN t7 FOR SELECT * FROM sp_load_driver_jobs(p_person_id);
    RETURN NEXT t7;
    OPEN t8 FOR SELECT * FROM charge WHERE person_id = p_person_id AND NOT charge_deleted;
    RETURN NEXT t8;
    OPEN t9 FOR SELECT * FROM bill WHERE person_id = p_person_id AND NOT bill_deleted;
    RETURN NEXT t9;
    OPEN t10 FOR SELECT * FROM job_leg_address
                 WHERE driver_id = p_person_id AND NOT job_leg_deleted AND driver_complete IS NULL ORDER BY time;
    RETURN NEXT t10;
    OPEN t11 FOR SELECT * FROM vehicle WHERE vehicle_id = v_vehicle;
    RETURN NEXT t11;
    OPEN t12 FOR SELECT * FROM charge WHERE vehicle_id = v_vehicle AND NOT charge_deleted;
    RETURN NEXT t12;
    OPEN t13 FOR SELECT * FROM warehouse_location_stock WHERE warehouse_id = v_vehicle;
    RETURN NEXT t13;
    OPEN t14 FOR SELECT * FROM stock_item_current WHERE held_by = p_person_id AND NOT stock_item_deleted;
    RETURN NEXT t14;
    OPEN t15 FOR SELECT * FROM charge_type WHERE owner_id = p_person_id AND NOT charge_type_deleted;
    RETURN NEXT t15;
END $$;
GO
-- sp_save_driver: the person (PersonManager.AppSQLParameters) with phones, addresses, charges, rates, bills,
-- account and default vehicle; returns what sp_load_driver returns
CREATE OR REPLACE FUNCTION sp_save_driver(
    p_person_id uuid, p_type integer DEFAULT 2, p_person_deleted boolean DEFAULT false,
    p_company text DEFAULT NULL, p_firstname text DEFAULT NULL, p_lastname text DEFAULT NULL,
    p_office text DEFAULT NULL, p_department text DEFAULT NULL, p_job_title text DEFAULT NULL,
    p_middlename text DEFAULT NULL, p_title text DEFAULT NULL, p_suffix text DEFAULT NULL,
    p_email text DEFAULT NULL, p_contact_owner uuid DEFAULT NULL, p_web_address text DEFAULT NULL,
    p_image text DEFAULT NULL, p_phones text DEFAULT NULL, p_addresses text DEFAULT NULL, p_charge text DEFAULT NULL,
    p_charge_types text DEFAULT NULL, p_bill text DEFAULT NULL, p_account text DEFAULT NULL,
    p_vehicle_id uuid DEFAULT NULL)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
BEGIN
    PERFORM save_person_values(p_person_id, p_type, p_company, p_firstname, p_lastname, p_office, p_department,
                               p_job_title, p_middlename, p_title, p_suffix, p_email, p_person_deleted,
                               p_contact_owner, p_web_address, p_image);
    PERFORM save_phones_xml(p_phones, p_person_id);
    PERFORM save_addresses_xml(p_addresses, p_person_id);
    PERFORM save_charges_xml(p_charge, p_person_id);
    PERFORM save_charge_types_xml(p_charge_types, p_person_id, 'TransportEntities.driver');
    PERFORM save_accounts_xml(p_account, p_person_id);

    INSERT INTO bill (bill_id, amount_paid, created, payment_date, bill_deleted, person_id, billing_number)
    SELECT x.bill_id, COALESCE(xml_num(x.amount_paid), 0), COALESCE(x.created, now()), x.payment_date,
           COALESCE(x.bill_deleted, false), COALESCE(jobs_guid(x.person_id), p_person_id), x.billing_number
    FROM XMLTABLE('/bills/bill' PASSING xml_doc_or_null(p_bill) COLUMNS
        bill_id uuid PATH '@bill_id', amount_paid text PATH '@amount_paid', created timestamp PATH '@created',
        payment_date timestamp PATH '@payment_date', bill_deleted boolean PATH '@bill_deleted',
        person_id text PATH '@person_id', billing_number integer PATH '@billing_number') AS x
    ON CONFLICT (bill_id) DO UPDATE SET
        amount_paid = EXCLUDED.amount_paid, created = EXCLUDED.created, payment_date = EXCLUDED.payment_date,
        bill_deleted = EXCLUDED.bill_deleted, person_id = EXCLUDED.person_id, billing_number = EXCLUDED.billing_number;

    INSERT INTO driver (person_id, vehicle_id) VALUES (p_person_id, p_vehicle_id)
    ON CONFLICT (person_id) DO UPDATE SET vehicle_id = EXCLUDED.vehicle_id;

    RETURN QUERY SELECT * FROM sp_load_driver(p_person_id);
END $$;
GO
CREATE OR REPLACE FUNCTION sp_save_driver_location(p_driver_id uuid, p_longitude double precision, p_latitude double precision)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO driver_location (person_id, location_longitude, location_latitude, updated)
    VALUES (p_driver_id, p_longitude, p_latitude, now())
    ON CONFLICT (person_id) DO UPDATE SET
        location_longitude = EXCLUDED.location_longitude,
        location_latitude = EXCLUDED.location_latitude,
        updated = EXCLUDED.updated;
$$;
GO
-- the saver's @pod_owner_id is the column owner_id; an image left out keeps the stored one
CREATE OR REPLACE FUNCTION sp_save_pod(
    p_pod_id uuid, p_pod_number varchar DEFAULT NULL, p_pod_name varchar DEFAULT NULL, p_filename varchar DEFAULT NULL,
    p_pod_time timestamp DEFAULT NULL, p_pod_image bytea DEFAULT NULL, p_pod_owner_id uuid DEFAULT NULL,
    p_pod_owner_type integer DEFAULT 0, p_pod_type integer DEFAULT 0)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO pod (pod_id, pod_number, pod_name, filename, pod_time, pod_image, owner_id, pod_owner_type, pod_type)
    VALUES (p_pod_id, p_pod_number, p_pod_name, p_filename, p_pod_time, p_pod_image, p_pod_owner_id, p_pod_owner_type, p_pod_type)
    ON CONFLICT (pod_id) DO UPDATE SET
        pod_number = EXCLUDED.pod_number, pod_name = EXCLUDED.pod_name, filename = EXCLUDED.filename,
        pod_time = EXCLUDED.pod_time, pod_image = COALESCE(EXCLUDED.pod_image, pod.pod_image),
        owner_id = EXCLUDED.owner_id, pod_owner_type = EXCLUDED.pod_owner_type, pod_type = EXCLUDED.pod_type;
$$;
GO
CREATE OR REPLACE FUNCTION sp_save_stock_items(p_stock_items text) RETURNS void LANGUAGE sql AS $$
    SELECT jobs_save_stock_items(p_stock_items);
$$;
GO
CREATE OR REPLACE FUNCTION sp_save_stock_action(p_action text) RETURNS void LANGUAGE sql AS $$
    SELECT jobs_save_stock_actions(p_action);
$$;
GO
CREATE OR REPLACE FUNCTION sp_load_lookup() RETURNS SETOF lookup LANGUAGE sql STABLE AS $$
    SELECT * FROM lookup ORDER BY lookup_type_id, name;
$$;
GO
-- current stock; every filter left out (NULL) matches all
CREATE OR REPLACE FUNCTION sp_load_stock_items(
    p_held_by uuid DEFAULT NULL, p_stock_type uuid DEFAULT NULL, p_item_number varchar DEFAULT NULL,
    p_warehouse_id uuid DEFAULT NULL, p_client_number varchar DEFAULT NULL, p_owner uuid DEFAULT NULL,
    p_location_id uuid DEFAULT NULL)
RETURNS SETOF stock_item_current LANGUAGE sql STABLE AS $$
    SELECT s.* FROM stock_item_current s
    LEFT JOIN warehouse_location l ON l.location_id = s.location_id
    WHERE NOT s.stock_item_deleted
      AND (p_held_by IS NULL OR s.held_by = p_held_by)
      AND (p_stock_type IS NULL OR s.stock_type = p_stock_type)
      AND (p_item_number IS NULL OR s.item_number = p_item_number)
      AND (p_warehouse_id IS NULL OR l.warehouse_id = p_warehouse_id)
      AND (p_client_number IS NULL OR s.customer_number = p_client_number)
      AND (p_owner IS NULL OR s.owner_id = p_owner)
      AND (p_location_id IS NULL OR s.location_id = p_location_id)
    ORDER BY s.item_number;
$$;
GO
-- all movements of one item, oldest first
CREATE OR REPLACE FUNCTION sp_load_stock_history(p_item_id uuid) RETURNS SETOF stock_item_history LANGUAGE sql STABLE AS $$
    SELECT * FROM stock_item_history WHERE stock_item_id = p_item_id ORDER BY created;
$$;
GO
-- T0: the movements before @start (the opening stock), T1: the movements from @start to @end;
-- @client is the items' owner, @warehouseid the warehouse of the movement's location
CREATE OR REPLACE FUNCTION sp_load_stock_betweendates(p_start timestamp, p_end timestamp, p_client uuid DEFAULT NULL,
                                                      p_warehouseid uuid DEFAULT NULL)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
DECLARE
    t0 refcursor; t1 refcursor;
BEGIN
    OPEN t0 FOR SELECT s.* FROM stock_item_history s LEFT JOIN warehouse_location l ON l.location_id = s.location_id
        WHERE s.created < p_start AND NOT s.stock_item_deleted
          AND (p_client IS NULL OR s.owner_id = p_client) AND (p_warehouseid IS NULL OR l.warehouse_id = p_warehouseid)
        ORDER BY s.created;
    RETURN NEXT t0;
    OPEN t1 FOR SELECT s.* FROM stock_item_history s LEFT JOIN warehouse_location l ON l.location_id = s.location_id
        WHERE s.created >= p_start AND s.created <= p_end AND NOT s.stock_item_deleted
          AND (p_client IS NULL OR s.owner_id = p_client) AND (p_warehouseid IS NULL OR l.warehouse_id = p_warehouseid)
        ORDER BY s.created;
    RETURN NEXT t1;
END $$;
GO
-- with @VEHICLE_ID: the vehicle, its charges and its locations; without: every vehicle not deleted (and two empty tables)
CREATE OR REPLACE FUNCTION sp_load_vehicle(p_vehicle_id uuid DEFAULT NULL) RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
DECLARE
    t0 refcursor; t1 refcursor; t2 refcursor;
BEGIN
    OPEN t0 FOR SELECT * FROM vehicle
        WHERE vehicle_id = p_vehicle_id OR (p_vehicle_id IS NULL AND NOT deleted)
        ORDER BY registration;
    RETURN NEXT t0;
    OPEN t1 FOR SELECT * FROM charge WHERE vehicle_id = p_vehicle_id AND NOT charge_deleted;
    RETURN NEXT t1;
    OPEN t2 FOR SELECT * FROM warehouse_location_stock WHERE warehouse_id = p_vehicle_id ORDER BY description;
    RETURN NEXT t2;
END $$;
GO
-- a left-out @driver/@client keeps the stored cost (0 for a new vehicle); returns what sp_load_vehicle returns
CREATE OR REPLACE FUNCTION sp_save_vehicle(
    p_vehicle_id uuid, p_vehicle_type_id uuid DEFAULT NULL, p_registration varchar DEFAULT NULL,
    p_number varchar DEFAULT NULL, p_state integer DEFAULT 0, p_notes text DEFAULT NULL, p_deleted boolean DEFAULT false,
    p_driver numeric DEFAULT NULL, p_client numeric DEFAULT NULL,
    p_vehicle_charges text DEFAULT NULL, p_warehouse_locations text DEFAULT NULL)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO vehicle (vehicle_id, vehicle_type_id, registration, number, state, notes, deleted, driver, client)
    VALUES (p_vehicle_id, p_vehicle_type_id, p_registration, p_number, p_state, p_notes, p_deleted,
            COALESCE(p_driver, 0), COALESCE(p_client, 0))
    ON CONFLICT (vehicle_id) DO UPDATE SET
        vehicle_type_id = EXCLUDED.vehicle_type_id, registration = EXCLUDED.registration, number = EXCLUDED.number,
        state = EXCLUDED.state, notes = EXCLUDED.notes, deleted = EXCLUDED.deleted,
        driver = COALESCE(p_driver, vehicle.driver), client = COALESCE(p_client, vehicle.client);
    PERFORM save_charges_xml(p_vehicle_charges);
    UPDATE charge SET vehicle_id = p_vehicle_id
    WHERE vehicle_id IS NULL AND charge_id IN (
        SELECT x.charge_id FROM XMLTABLE('/charges/charge' PASSING xml_doc_or_null(p_vehicle_charges)
                                         COLUMNS charge_id uuid PATH '@charge_id') AS x);
    PERFORM save_locations_xml(p_warehouse_locations, p_vehicle_id);
    RETURN QUERY SELECT * FROM sp_load_vehicle(p_vehicle_id);
END $$;
GO
-- with @warehouse_id: the warehouse, its address, locations, tasks (legs at it) and prices;
-- without: every warehouse not deleted
CREATE OR REPLACE FUNCTION sp_load_warehouse(p_warehouse_id uuid DEFAULT NULL) RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
DECLARE
    t0 refcursor; t1 refcursor; t2 refcursor; t3 refcursor; t4 refcursor;
BEGIN
    IF p_warehouse_id IS NULL THEN
        OPEN t0 FOR SELECT * FROM warehouse WHERE NOT warehouse_deleted ORDER BY description;
        RETURN NEXT t0;
        RETURN;
    END IF;
    OPEN t0 FOR SELECT * FROM warehouse WHERE warehouse_id = p_warehouse_id;
    RETURN NEXT t0;
    OPEN t1 FOR SELECT a.* FROM address_row a JOIN warehouse w ON w.address_id = a.address_id WHERE w.warehouse_id = p_warehouse_id;
    RETURN NEXT t1;
    OPEN t2 FOR SELECT * FROM warehouse_location_stock WHERE warehouse_id = p_warehouse_id ORDER BY description;
    RETURN NEXT t2;
    OPEN t3 FOR SELECT * FROM job_summary WHERE warhouse_id = p_warehouse_id AND NOT job_deleted AND NOT job_leg_deleted
                ORDER BY job_id, "order";
    RETURN NEXT t3;
    OPEN t4 FOR SELECT * FROM charge_type WHERE owner_id = p_warehouse_id AND NOT charge_type_deleted;
    RETURN NEXT t4;
END $$;
GO
CREATE OR REPLACE FUNCTION sp_save_warehouse(
    p_warehouse_id uuid, p_description varchar DEFAULT NULL, p_warehouse_type_id integer DEFAULT 0,
    p_address_id uuid DEFAULT NULL, p_warehouse_deleted boolean DEFAULT false,
    p_addresses text DEFAULT NULL, p_warehouse_locations text DEFAULT NULL,
    p_warehouse_prices text DEFAULT NULL)
RETURNS SETOF refcursor LANGUAGE plpgsql AS $$
BEGIN
    PERFORM save_addresses_xml(p_addresses);
    INSERT INTO warehouse (warehouse_id, description, warehouse_type_id, address_id, warehouse_deleted)
    VALUES (p_warehouse_id, p_description, p_warehouse_type_id, p_address_id, p_warehouse_deleted)
    ON CONFLICT (warehouse_id) DO UPDATE SET
        description = EXCLUDED.description, warehouse_type_id = EXCLUDED.warehouse_type_id,
        address_id = EXCLUDED.address_id, warehouse_deleted = EXCLUDED.warehouse_deleted;
    PERFORM save_locations_xml(p_warehouse_locations, p_warehouse_id);
    PERFORM save_charge_types_xml(p_warehouse_prices, p_warehouse_id, 'TransportEntities.warehouse');
    RETURN QUERY SELECT * FROM sp_load_warehouse(p_warehouse_id);
END $$;
GO
