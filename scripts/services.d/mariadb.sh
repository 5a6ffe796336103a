#!/usr/bin/env bash
# MariaDB for the LDAP Service, its DAL and DB tools (DbType MySql): installs Debian's mariadb-server
# when missing, starts it on 127.0.0.1:3306 and creates the user the shipped configs and tests use
# (bravatia / bravatia, allowed to create and drop databases).
set -euo pipefail
if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld 2>/dev/null || true
  (mariadbd-safe --bind-address=127.0.0.1 --port=3306 >/tmp/mariadb.log 2>&1 &)
  for i in $(seq 1 60); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -uroot <<'SQL'
CREATE USER IF NOT EXISTS 'bravatia'@'localhost' IDENTIFIED BY 'bravatia';
CREATE USER IF NOT EXISTS 'bravatia'@'127.0.0.1' IDENTIFIED BY 'bravatia';
GRANT ALL PRIVILEGES ON *.* TO 'bravatia'@'localhost' WITH GRANT OPTION;
GRANT ALL PRIVILEGES ON *.* TO 'bravatia'@'127.0.0.1' WITH GRANT OPTION;
FLUSH PRIVILEGES;
SQL
echo "mariadb ready on 127.0.0.1:3306"
