-- LDAP Service database, version 1.0.0: the tables of the DAL's Fluent maps (BravaTia.Ldap.Dal.Map).
-- Run on an empty database by the DB tools' creation step; the version row at the end is what
-- the upgrade step reads back. Foreign key names are the ones NHibernate gives these maps, so its
-- schema update (AutoDatabaseCreation) finds them in place.
-- ldap_path is a key, so it is a VARCHAR within InnoDB's 3072-byte key limit (utf8mb4);
-- scan_data holds an agent's base64 chunk (500 KB by default) and structure_result a whole scan.

CREATE TABLE t_agents (
    AgentId INTEGER NOT NULL AUTO_INCREMENT,
    agent_status INTEGER,
    agent_name VARCHAR(100),
    agent_description VARCHAR(200),
    agent_update_date DATETIME,
    request_interval_sec INTEGER,
    allow_parallel TINYINT(1),
    alert_enabled TINYINT(1),
    log_level VARCHAR(50),
    PRIMARY KEY (AgentId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_domains (
    DomainId INTEGER NOT NULL AUTO_INCREMENT,
    username TEXT,
    password TEXT,
    domain_name TEXT,
    ldap_server_type INTEGER,
    ldap_over_ssl CHAR(1),
    port INTEGER,
    client_id TEXT,
    client_secret TEXT,
    tenant_id TEXT,
    PRIMARY KEY (DomainId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_sync_def (
    SyncDefId INTEGER NOT NULL AUTO_INCREMENT,
    name VARCHAR(100),
    start_node_path TEXT,
    bravatia_users_only INTEGER,
    username_attribute VARCHAR(50),
    recent_sync_utc DATETIME,
    sync_type INTEGER,
    project_sync_type INTEGER,
    enabled CHAR(1),
    user_sync_depth INTEGER,
    group_sync_depth INTEGER,
    project_sync_depth INTEGER,
    user_membership_filter INTEGER,
    flat_fix_group_name VARCHAR(100),
    wrapper_fix_group_name VARCHAR(100),
    group_attribute VARCHAR(255),
    group_attribute_pattern VARCHAR(50),
    create_group_from_start_node CHAR(1),
    create_project_from_start_node CHAR(1),
    objects_type_to_sync INTEGER,
    created_utc DATETIME,
    set_default_group CHAR(1),
    set_default_project CHAR(1),
    during_reset CHAR(1),
    by_interval CHAR(1),
    start_from VARCHAR(2),
    next_run_time DATETIME,
    update_date DATETIME,
    sync_cron VARCHAR(50),
    sync_now TINYINT(1),
    alert_enabled TINYINT(1),
    sync_cycle_json TEXT,
    attributes_to_sync TEXT,
    flat_fix_project_name VARCHAR(100),
    project_attribute VARCHAR(100),
    project_attribute_pattern VARCHAR(50),
    agent_id INTEGER,
    domain_id INTEGER,
    PRIMARY KEY (SyncDefId),
    CONSTRAINT FK_484938D2 FOREIGN KEY (agent_id) REFERENCES t_agents (AgentId),
    CONSTRAINT FK_3A2F9349 FOREIGN KEY (domain_id) REFERENCES t_domains (DomainId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_sync_jobs (
    JobId INTEGER NOT NULL AUTO_INCREMENT,
    agent_id INTEGER,
    job_status INTEGER,
    job_start_date DATETIME,
    job_update_date DATETIME,
    job_finish_date DATETIME,
    total_chunks INTEGER,
    structure_result LONGTEXT,
    cycle_number INTEGER,
    ldap_service_ip VARCHAR(50),
    entity_id INTEGER,
    entity_ldap_unique_id TEXT,
    sync_def_id INTEGER,
    PRIMARY KEY (JobId),
    CONSTRAINT FK_396E7BC3 FOREIGN KEY (sync_def_id) REFERENCES t_sync_def (SyncDefId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_sync_job_history (
    Id INTEGER NOT NULL AUTO_INCREMENT,
    job_id INTEGER,
    sync_def_id INTEGER,
    job_status INTEGER,
    update_date DATETIME,
    error_message TEXT,
    PRIMARY KEY (Id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_scan_result (
    Id INTEGER NOT NULL AUTO_INCREMENT,
    job_id INTEGER,
    scan_data LONGTEXT,
    chunk_number INTEGER,
    PRIMARY KEY (Id),
    CONSTRAINT FK_A3CCFBC FOREIGN KEY (job_id) REFERENCES t_sync_jobs (JobId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_entities (
    Id INTEGER NOT NULL AUTO_INCREMENT,
    ldap_unique_id VARCHAR(900) NOT NULL,
    name TEXT NOT NULL,
    entity_type INTEGER NOT NULL,
    should_be_sync CHAR(1) NOT NULL,
    bravatia_object_type INTEGER NOT NULL,
    bravatia_object_id INTEGER,
    last_sync_date DATETIME NOT NULL,
    when_changed DATETIME,
    last_sync_id INTEGER,
    email VARCHAR(255),
    PRIMARY KEY (Id),
    CONSTRAINT t_entities_uq_ldap_unique_id UNIQUE (ldap_unique_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_sync_entities (
    ldap_path VARCHAR(768) NOT NULL,
    parent_ldap_path VARCHAR(768),
    sync_def_id INTEGER NOT NULL,
    entity_id INTEGER NOT NULL,
    should_be_sync CHAR(1) NOT NULL,
    last_sync_date DATETIME NOT NULL,
    relation_built CHAR(1) NOT NULL,
    PRIMARY KEY (ldap_path),
    CONSTRAINT FK_A991C9FB FOREIGN KEY (sync_def_id) REFERENCES t_sync_def (SyncDefId),
    CONSTRAINT FK_FB9672D4 FOREIGN KEY (entity_id) REFERENCES t_entities (Id),
    CONSTRAINT FK_8222B4C8 FOREIGN KEY (parent_ldap_path) REFERENCES t_sync_entities (ldap_path) ON DELETE SET NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_ldap_check (
    check_id INTEGER NOT NULL AUTO_INCREMENT,
    ldap_path TEXT,
    is_valid TINYINT(1),
    check_date DATETIME,
    checked TINYINT(1),
    agent_id INTEGER,
    domain_id INTEGER,
    PRIMARY KEY (check_id),
    CONSTRAINT FK_93C9C2B1 FOREIGN KEY (domain_id) REFERENCES t_domains (DomainId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_check_domains (
    check_domain_id INTEGER NOT NULL AUTO_INCREMENT,
    username TEXT,
    password TEXT,
    domain_name TEXT,
    ldap_server_type INTEGER,
    ldap_over_ssl CHAR(1),
    check_agent_id INTEGER,
    checked CHAR(1),
    valid CHAR(1),
    update_date DATETIME,
    client_id VARCHAR(255),
    client_secret VARCHAR(255),
    tenant_id VARCHAR(255),
    port INTEGER,
    PRIMARY KEY (check_domain_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_active_users (
    ObjectId INTEGER NOT NULL AUTO_INCREMENT,
    object_name TEXT,
    object_update_date DATETIME,
    object_type INTEGER,
    PRIMARY KEY (ObjectId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_config (
    Id INTEGER NOT NULL AUTO_INCREMENT,
    config_name VARCHAR(255),
    config_val TEXT,
    PRIMARY KEY (Id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE t_version (
    version_name VARCHAR(255) NOT NULL,
    major INTEGER,
    minor INTEGER,
    build INTEGER,
    revision INTEGER,
    last_updated DATETIME,
    PRIMARY KEY (version_name)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT INTO t_version (version_name, major, minor, build, revision, last_updated)
VALUES ('1.0.0.0', 1, 0, 0, 0, UTC_TIMESTAMP());
