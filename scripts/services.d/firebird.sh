#!/usr/bin/env bash
# Firebird for the LDAP DB migration (009), which copies a Firebird LDAP database into MariaDB:
# installs Debian's firebird3.0-server when missing, sets the SYSDBA password the tests and the
# README use (sysdba / bravatia) and starts the server on localhost:3050. Databases go in
# /var/lib/firebird/3.0/data (owned by the firebird user).
set -euo pipefail
PW=bravatia
PWFILE=/etc/firebird/3.0/SYSDBA.password
if [ ! -x /usr/sbin/fbguard ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq firebird3.0-server >/dev/null
fi
if ! grep -q "^ISC_PASSWORD=\"\?$PW\"\?$" "$PWFILE" 2>/dev/null; then
  /etc/init.d/firebird3.0 stop >/dev/null 2>&1 || true
  # Embedded access to the security database (no server running) sets the password.
  echo "create or alter user sysdba password '$PW';" | isql-fb -q -user sysdba /var/lib/firebird/3.0/system/security3.fdb
  sed -i "s/^ *ISC_PASSWORD=.*/ISC_PASSWORD=\"$PW\"/" "$PWFILE"
  # Lock files and the security database written as root go back to the firebird user.
  chown -R firebird:firebird /var/lib/firebird/3.0 /tmp/firebird
fi
if ! pidof fbguard >/dev/null; then
  /etc/init.d/firebird3.0 start >/dev/null
  for i in $(seq 1 30); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 1; done
fi
echo "firebird ready on localhost:3050"
