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
# Listen on the loopback address itself, whatever the machine's hosts file says of "localhost".
if ! grep -q '^RemoteBindAddress = 127.0.0.1$' /etc/firebird/3.0/firebird.conf; then
  sed -i '/^ *RemoteBindAddress *=/d' /etc/firebird/3.0/firebird.conf
  echo 'RemoteBindAddress = 127.0.0.1' >> /etc/firebird/3.0/firebird.conf
  /etc/init.d/firebird3.0 stop >/dev/null 2>&1 || true
fi
up() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }
if ! up; then
  /etc/init.d/firebird3.0 stop >/dev/null 2>&1 || true
  /etc/init.d/firebird3.0 start >/dev/null
  for i in $(seq 1 60); do up && break; sleep 1; done
fi
if ! up; then
  echo "firebird did not start; its log:" >&2
  tail -40 /var/log/firebird/firebird3.0.log >&2 || true
  exit 1
fi
echo "firebird ready on localhost:3050"
