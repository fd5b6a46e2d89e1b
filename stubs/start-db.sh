#!/usr/bin/env bash
# Stand-in for the Oracle server: starts MariaDB when it is not running and lays out what the
# project reads there: the service database (SERVICE_NAME) with its user, TO_DATE, the views
# user_tables and user_tab_comments, the schemas HIGHWAY_EXCHANGE and HIGHWAY_STORAGE (the
# example's), and the tables of sql/ and example/ where missing. stubs/OracleClient sets each
# session to sql_mode ORACLE. Runs again and again; as root.
set -euo pipefail
cd "$(dirname "$0")/.."
SERVICE=TRANSMISSION
DB_USER=transmission
DB_PASSWORD=transmission

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 60); do
        mariadb-admin ping --silent >/dev/null 2>&1 && break
        sleep 1
    done
fi

mariadb <<SQL
CREATE DATABASE IF NOT EXISTS $SERVICE CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS HIGHWAY_EXCHANGE CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS HIGHWAY_STORAGE CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
CREATE USER IF NOT EXISTS '$DB_USER'@'%' IDENTIFIED BY '$DB_PASSWORD';
GRANT ALL PRIVILEGES ON *.* TO '$DB_USER'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO '$DB_USER'@'%';
USE $SERVICE;
CREATE OR REPLACE FUNCTION TO_DATE(text VARCHAR(64), format VARCHAR(64)) RETURNS DATETIME DETERMINISTIC
    RETURN STR_TO_DATE(text, REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(UPPER(format),
        'YYYY', '%Y'), 'MM', '%m'), 'DD', '%d'), 'HH24', '%H'), 'MI', '%i'), 'SS', '%s'));
CREATE OR REPLACE VIEW user_tables AS
    SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE';
CREATE OR REPLACE VIEW user_tab_comments AS
    SELECT TABLE_NAME, TABLE_COMMENT AS COMMENTS FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE();
SQL

for file in sql/*.sql example/*.sql; do
    [ -f "$file" ] || continue
    { echo "SET sql_mode = 'ORACLE';"; sed -E 's/CREATE (TABLE|SEQUENCE) /CREATE \1 IF NOT EXISTS /' "$file"; } | mariadb
done
