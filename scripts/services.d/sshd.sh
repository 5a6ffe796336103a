#!/usr/bin/env bash
# OpenSSH server for the LDAP Agent's NIS connector (001), which runs `getent passwd/group` over SSH
# on port 22: installs Debian's openssh-server when missing, starts sshd on 127.0.0.1:22 with
# password logins, and adds the test account nisagent / bravatia plus NIS test users and a group
# (nisann and nisben in nisdev).
set -euo pipefail
if [ ! -x /usr/sbin/sshd ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq openssh-server >/dev/null
fi
for u in nisagent nisann nisben; do
  id "$u" >/dev/null 2>&1 || useradd -m -s /bin/bash -c "NIS test $u" "$u"
done
echo "nisagent:bravatia" | chpasswd
getent group nisdev >/dev/null || groupadd nisdev
usermod -a -G nisdev nisann
usermod -a -G nisdev nisben
if ! (exec 3<>/dev/tcp/127.0.0.1/22) 2>/dev/null; then
  mkdir -p /run/sshd
  ssh-keygen -A >/dev/null
  /usr/sbin/sshd -o ListenAddress=127.0.0.1 -o Port=22 -o PasswordAuthentication=yes
  for i in $(seq 1 20); do (exec 3<>/dev/tcp/127.0.0.1/22) 2>/dev/null && break; sleep 0.5; done
fi
echo "sshd ready on 127.0.0.1:22 (nisagent / bravatia)"
