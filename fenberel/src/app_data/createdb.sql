-- transport_db for PostgreSQL: tables and seed rows. Parts are separated by a line GO (CRLF), as admin.aspx splits them.
-- people_db.sql: tables of settings, lookups, web text, vehicle types, persons (clients, drivers, contacts, users),
-- users/logins/backups/licences, addresses, phones, accounts, charges, charge types, bills; and the seed rows the code needs.
CREATE TABLE app_data (
    app_dataId      uuid PRIMARY KEY,
    app_value_name  text NOT NULL,
    app_value       text
);
CREATE UNIQUE INDEX app_data_name ON app_data (lower(app_value_name));
CREATE TABLE web_text (
    contentName  text PRIMARY KEY,
    content      text
);
CREATE UNIQUE INDEX web_text_name ON web_text (lower(contentName));
CREATE TABLE lookup (
    lookup_id       uuid PRIMARY KEY,
    lookup_type_id  integer NOT NULL,
    code            text,
    name            text,
    description     text,
    system          boolean,
    login_deleted   timestamp          -- set when the lookup is deleted
);
CREATE TABLE lookup_item (
    lookup_item_id       uuid PRIMARY KEY,
    lookup_id            uuid NOT NULL REFERENCES lookup,
    lookup_item_type_id  integer NOT NULL DEFAULT 1,
    description          text,
    lookup_item_deleted  boolean NOT NULL DEFAULT false
);
CREATE TABLE vehicle_type (
    vehicle_type_id  uuid PRIMARY KEY,
    description      text,
    capacity         numeric,
    height           numeric,
    length           numeric,
    width            numeric,
    weigth           numeric,
    seating          integer,
    image            text,              -- base64
    deleted          boolean NOT NULL DEFAULT false
);
CREATE TABLE payment_provider (
    payment_provider_id       uuid PRIMARY KEY,
    person_id                 integer NOT NULL DEFAULT 0,
    currency                  integer NOT NULL DEFAULT 0,
    provider                  integer NOT NULL DEFAULT 0,
    business_email            text,
    key                       text,
    payment_provider_deleted  timestamp NOT NULL DEFAULT '0001-01-01',
    payment_provider_created  timestamp NOT NULL DEFAULT now(),
    payment_provider_edited   timestamp NOT NULL DEFAULT now()
);
GO
CREATE TABLE person (
    person_id       uuid PRIMARY KEY,
    type            integer NOT NULL,   -- PersonType flags: 1 operator, 2 driver, 4 client, 16 owner, 32 contact ...
    title           text,
    firstname       text,
    middlename      text,
    lastname        text,
    suffix          text,
    email           text,
    email_2         text,
    email_3         text,
    company         text,
    office          text,
    department      text,
    job_title       text,
    web_address     text,
    image           text,               -- base64
    owner_id        uuid,               -- the owner of a contact
    person_deleted  boolean NOT NULL DEFAULT false,
    person_state    integer             -- ClientState of a client
);
CREATE INDEX person_type ON person (type);
CREATE INDEX person_owner ON person (owner_id);
CREATE TABLE users (
    user_id        uuid PRIMARY KEY REFERENCES person,
    username       text NOT NULL,
    password       text,               -- encrypted as the code sends it
    msgpwd         text,
    msgsvr         text,
    msguser        text,
    administrator  boolean NOT NULL DEFAULT false,
    state          integer NOT NULL DEFAULT 0,
    user_deleted   boolean NOT NULL DEFAULT false
);
CREATE UNIQUE INDEX users_username ON users (lower(username));
CREATE TABLE logins (
    login_id          uuid PRIMARY KEY,
    user_id           uuid NOT NULL REFERENCES users,
    key               text,
    machinename       text,
    machine_username  text,
    login_created     timestamp NOT NULL DEFAULT now(),
    login_deleted     timestamp          -- NULL while the login is active
);
CREATE TABLE backups (
    backup_id       uuid PRIMARY KEY,
    login_id        uuid NOT NULL REFERENCES logins,
    location        text,
    backup_created  timestamp NOT NULL DEFAULT now(),
    backup_deleted  boolean NOT NULL DEFAULT false
);
CREATE TABLE licences (
    licence_data  text PRIMARY KEY      -- encrypted "users#days#type#date"
);
GO
CREATE TABLE address (
    address_id    uuid PRIMARY KEY,
    person_id     uuid,
    type          integer NOT NULL DEFAULT 0,  -- 0 business, 1 home, 2 other
    street        text,
    town          text,
    county        text,
    country       text,
    postcode      text,
    address_name  text,
    full_address  text,
    latitude      double precision,
    logitude      double precision,            -- longitude, spelled as the code reads it
    addressbook   boolean NOT NULL DEFAULT false
);
CREATE INDEX address_person ON address (person_id);
CREATE TABLE phone (
    phone_id   uuid PRIMARY KEY,
    person_id  uuid NOT NULL,
    type       integer NOT NULL,
    country    text,
    area       text,
    number     text,
    extension  text,
    network    integer
);
CREATE INDEX phone_person ON phone (person_id);
CREATE TABLE account (
    account_id      uuid PRIMARY KEY,
    person_id       uuid NOT NULL,
    vat_number      text NOT NULL DEFAULT '',
    pay_to          text NOT NULL DEFAULT '',
    company_number  text NOT NULL DEFAULT '',
    sort_code       text NOT NULL DEFAULT '',
    account_number  text NOT NULL DEFAULT '',
    pay_vat         boolean NOT NULL DEFAULT false,
    credit_limit    numeric NOT NULL DEFAULT 0
);
CREATE INDEX account_person ON account (person_id);
CREATE TABLE charge_type (
    charge_type_id       uuid PRIMARY KEY,
    cost                 numeric NOT NULL DEFAULT 0,
    number_count         integer NOT NULL DEFAULT 0,
    description          text,
    charge_type_deleted  boolean NOT NULL DEFAULT false,
    cost_type_id         uuid,
    stock_type_id        uuid,
    owner_id             uuid,
    owner_type           text,
    vehicle_type_id      uuid,
    delivery_category    uuid,
    delivery_service     uuid,
    region               uuid,
    action               integer,
    mode                 integer
);
CREATE INDEX charge_type_owner ON charge_type (owner_id);
CREATE TABLE bill (
    bill_id         uuid PRIMARY KEY,
    person_id       uuid NOT NULL,
    amount_paid     numeric NOT NULL DEFAULT 0,
    created         timestamp NOT NULL DEFAULT now(),
    payment_date    timestamp,
    bill_deleted    boolean NOT NULL DEFAULT false,
    billing_number  integer
);
CREATE INDEX bill_person ON bill (person_id);
CREATE TABLE charge (
    charge_id        uuid PRIMARY KEY,
    type             uuid NOT NULL,      -- a lookup_id
    cost             numeric NOT NULL DEFAULT 0,
    description      text,
    charge_deleted   boolean NOT NULL DEFAULT false,
    bill_id          uuid,
    person_id        uuid,
    job_id           uuid,
    job_leg_id       uuid,
    vehicle_type_id  uuid,
    vehicle_id       uuid
);
CREATE INDEX charge_person ON charge (person_id);
CREATE INDEX charge_bill ON charge (bill_id);
GO
-- Seed rows the code needs to start: the message server address, the key the web services check,
-- the job reference counter and its prefix.
INSERT INTO app_data (app_dataId, app_value_name, app_value) VALUES
    ('6f1c3a52-0d7e-4a44-9b0e-1a2b3c4d5e01', 'MsgSvrIp', '127.0.0.1'),
    ('6f1c3a52-0d7e-4a44-9b0e-1a2b3c4d5e02', 'app_key', 'test-app-key'),
    ('6f1c3a52-0d7e-4a44-9b0e-1a2b3c4d5e03', 'job_reference', '1'),
    ('6f1c3a52-0d7e-4a44-9b0e-1a2b3c4d5e04', 'JobPreFix', 'JOB');
GO
-- jobs_db.sql: jobs and their legs, job notes, routes, stock actions, stock items and their history,
-- expected stock per action, and driver locations. Column names are those the loaders read.
-- Decimals have a declared scale, so that every value of a column goes out with the same scale.
-- Ids of other parties (person, vehicle, lookup) carry no foreign key: the code sends ids that may
-- exist nowhere, and the procedures store NULL for those.
CREATE TABLE job (
    job_id               uuid PRIMARY KEY,
    contact_id           uuid,
    client_id            uuid,
    driver_id            uuid,
    vehicle_id           uuid,
    vehicle_type_id      uuid,
    driver_cost          numeric(18,2) NOT NULL DEFAULT 0,
    client_cost          numeric(18,2) NOT NULL DEFAULT 0,
    distance             numeric(18,2) NOT NULL DEFAULT 0,
    job_deleted          boolean NOT NULL DEFAULT false,
    job_state            integer NOT NULL DEFAULT 0,   -- JobState 0 Quote ... 13
    created_date         timestamp,
    edited_date          timestamp,
    reference            text,
    client_reference     text,
    editor_id            uuid,
    creator_id           uuid,
    operator_owner       uuid,
    job_name             text,
    driver_long          double precision,             -- the driver's position sent with the job
    driver_lat           double precision,
    delivery_service_id  uuid                          -- a lookup
);
CREATE INDEX job_client ON job (client_id);
CREATE INDEX job_contact ON job (contact_id);
CREATE INDEX job_reference ON job (reference);
GO
CREATE TABLE job_leg (
    job_leg_id            uuid PRIMARY KEY,
    job_id                uuid NOT NULL REFERENCES job,
    address_id            uuid,
    driver_id             uuid,
    client_id             uuid,
    vehicle_id            uuid,
    "order"               integer NOT NULL DEFAULT 0,
    time                  timestamp,
    distance              numeric(18,2) NOT NULL DEFAULT 0,
    site_reference        text,
    leg_reference         text,
    client_reference      text,
    email                 text,
    textnumber            text,
    phonenumber           text,
    job_leg_deleted       boolean NOT NULL DEFAULT false,
    job_leg_type          integer NOT NULL DEFAULT 0,  -- 0 Booking, 1 Warehouse, 2 External, 3 Site
    warhouse_id           uuid,                        -- spelled as the code reads and writes it
    warehouse_man_id      uuid,                        -- XML warhouse_man_id
    warehouse_task_state  integer NOT NULL DEFAULT 0,  -- XML warhouse_task_state
    route_id              uuid,
    driver_complete       timestamp
);
CREATE INDEX job_leg_job ON job_leg (job_id);
CREATE INDEX job_leg_time ON job_leg (time);
CREATE INDEX job_leg_route ON job_leg (route_id);
GO
CREATE TABLE note (
    note_id       uuid PRIMARY KEY,
    owner_id      uuid,
    master_id     uuid,
    owner_type    text,           -- CLR type name of the owner, e.g. TransportEntities.job
    note_text     text,
    type          integer NOT NULL DEFAULT 1,   -- NoteType 0 Client, 1 System, 2 Query, 3 Call
    note_deleted  boolean NOT NULL DEFAULT false,
    created_date  timestamp NOT NULL DEFAULT now(),
    edited_date   timestamp
);
CREATE INDEX note_owner ON note (owner_id);
CREATE INDEX note_master ON note (master_id);
GO
CREATE TABLE route (
    route_route_id    uuid PRIMARY KEY,
    route_name        text,
    route_driver_id   uuid,
    route_vehicle_id  uuid,
    route_master_id   uuid,       -- the master route of a day's route; NULL for a master
    route_start_date  timestamp
);
GO
CREATE TABLE stock_action (
    stock_action_id         uuid PRIMARY KEY,
    job_id                  uuid,
    job_leg_id              uuid,
    action                  integer NOT NULL,   -- StockActionType
    stock_type              uuid,               -- a lookup
    expected                integer NOT NULL DEFAULT 0,
    actual                  integer,
    consignment             text,
    action_deleted          boolean NOT NULL DEFAULT false,
    description             text,               -- the warehouse description
    warehouse_location_id   uuid,
    region                  uuid,
    action_time             timestamp NOT NULL,
    expected_client_number  text
);
CREATE INDEX stock_action_job ON stock_action (job_id);
CREATE INDEX stock_action_leg ON stock_action (job_leg_id);
GO
CREATE TABLE stock_action_expected (
    stock_action_expected_type_id  uuid PRIMARY KEY,
    stock_action_id                uuid NOT NULL REFERENCES stock_action,
    stock_type_id                  uuid NOT NULL,
    client_number                  text,
    expected_count                 integer NOT NULL
);
CREATE INDEX stock_action_expected_action ON stock_action_expected (stock_action_id);
GO
-- An item and its current holder and location; each movement of it is a stock_history row.
CREATE TABLE stock_item (
    stock_item_id       uuid PRIMARY KEY,
    item_number         text,
    customer_number     text,          -- XML client_number
    stock_type          uuid,          -- a lookup
    description         text,
    special             text,
    weight              numeric(18,3) NOT NULL DEFAULT 0,
    length              numeric(18,3) NOT NULL DEFAULT 0,
    height              numeric(18,3) NOT NULL DEFAULT 0,
    width               numeric(18,3) NOT NULL DEFAULT 0,
    master_part_id      uuid,
    delivery_category   uuid,
    owner_id            uuid,
    created_by          uuid,
    created             timestamp,
    held_by             uuid,          -- current holder
    location_id         uuid,          -- current warehouse location
    stock_item_deleted  boolean NOT NULL DEFAULT false
);
CREATE INDEX stock_item_owner ON stock_item (owner_id);
CREATE TABLE stock_history (
    stock_history_id  uuid PRIMARY KEY,
    stock_item_id     uuid NOT NULL REFERENCES stock_item,
    action_id         uuid,          -- a stock_action
    action            integer,       -- StockActionType
    created           timestamp NOT NULL DEFAULT now(),
    created_by        uuid,
    held_by           uuid,
    location_id       uuid,
    actual            boolean NOT NULL DEFAULT false
);
CREATE INDEX stock_history_item ON stock_history (stock_item_id);
CREATE INDEX stock_history_action ON stock_history (action_id);
GO
CREATE TABLE driver_location (
    person_id           uuid PRIMARY KEY,
    location_longitude  double precision,
    location_latitude   double precision,
    description         text,
    updated             timestamp NOT NULL DEFAULT now()
);
GO
-- stock_db.sql: vehicles, PODs, warehouses and their locations, drivers' default vehicles.
-- (stock_item, stock_history and driver_location are in jobs_db.sql.)
CREATE TABLE IF NOT EXISTS vehicle (
    vehicle_id       uuid PRIMARY KEY,
    vehicle_type_id  uuid,
    registration     text,
    number           text,
    state            integer NOT NULL DEFAULT 0,   -- VehicleState 0 Unknown, 1 Active, 2 InActive, 3 WebQuote
    notes            text,
    deleted          boolean NOT NULL DEFAULT false,
    client           numeric NOT NULL DEFAULT 0,   -- client mileage cost
    driver           numeric NOT NULL DEFAULT 0    -- driver mileage cost
);
GO
-- select * from pod reads exactly these columns; owner_id is the saver's @pod_owner_id
CREATE TABLE IF NOT EXISTS pod (
    pod_id          uuid PRIMARY KEY,
    pod_number      text,
    pod_name        text,
    filename        text,
    pod_time        timestamp,
    pod_image       bytea,
    owner_id        uuid,
    pod_owner_type  integer NOT NULL DEFAULT 0,    -- 0 Unknown, 1 Jobleg, 2 Job, 3 Warehouse, 4 Action
    pod_type        integer NOT NULL DEFAULT 0     -- 0 Unknown, 1 PDA, 2 Paper
);
CREATE INDEX IF NOT EXISTS pod_owner ON pod (owner_id);
GO
CREATE TABLE IF NOT EXISTS warehouse (
    warehouse_id       uuid PRIMARY KEY,
    description        text,
    warehouse_type_id  integer NOT NULL DEFAULT 0, -- WarehouseType 0 Unknown, 1 Normal, 2 Box, 4 External
    address_id         uuid NOT NULL,
    warehouse_deleted  boolean NOT NULL DEFAULT false
);
GO
-- a location in a warehouse or in a vehicle: warehouse_id is the warehouse's or the vehicle's id
CREATE TABLE IF NOT EXISTS warehouse_location (
    location_id   uuid PRIMARY KEY,
    warehouse_id  uuid NOT NULL,
    description   text,
    deleted       boolean NOT NULL DEFAULT false,
    master_id     uuid,
    owner_type    text                             -- CLR type name of the owner
);
CREATE INDEX IF NOT EXISTS warehouse_location_warehouse ON warehouse_location (warehouse_id);
GO
-- a driver's default vehicle
CREATE TABLE IF NOT EXISTS driver (
    person_id   uuid PRIMARY KEY,
    vehicle_id  uuid
);
GO
