#!/usr/bin/env bash
# OpenLDAP (Debian slapd) for the LDAP Agent's LDAP connector (025, through the Novell.Directory.Ldap
# stand-in): installs slapd and ldap-utils when missing, starts slapd on ldap://127.0.0.1:389, sets
# olcDefaultSearchBase (so the root DSE search finds the naming context) and loads a small test
# directory under dc=bravatia,dc=test. Bind: cn=admin,dc=bravatia,dc=test / bravatia.
set -euo pipefail
BASE="dc=bravatia,dc=test"
if [ ! -x /usr/sbin/slapd ] || ! command -v ldapadd >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  echo "slapd slapd/domain string bravatia.test" | debconf-set-selections
  echo "slapd shared/organization string BravaTia" | debconf-set-selections
  echo "slapd slapd/password1 password bravatia" | debconf-set-selections
  echo "slapd slapd/password2 password bravatia" | debconf-set-selections
  apt-get update -qq
  apt-get install -y -qq slapd ldap-utils >/dev/null
fi
if ! ldapsearch -x -H ldap://127.0.0.1:389 -s base -b "" namingContexts >/dev/null 2>&1; then
  mkdir -p /run/slapd && chown openldap:openldap /run/slapd 2>/dev/null || true
  /usr/sbin/slapd -h "ldap://127.0.0.1:389/ ldapi:///" -u openldap -g openldap
  for i in $(seq 1 30); do ldapsearch -x -H ldap://127.0.0.1:389 -s base -b "" >/dev/null 2>&1 && break; sleep 1; done
fi
# The suffix comes from the install's debconf answers; a machine that had slapd before gets ours.
if ! ldapsearch -x -H ldap://127.0.0.1:389 -s base -b "" namingContexts | grep -qi "namingContexts: $BASE"; then
  echo "slapd serves another suffix; reconfigure it with: dpkg-reconfigure slapd (domain bravatia.test)" >&2
  exit 1
fi
ldapmodify -Q -Y EXTERNAL -H ldapi:/// >/dev/null <<EOF
dn: olcDatabase={-1}frontend,cn=config
changetype: modify
replace: olcDefaultSearchBase
olcDefaultSearchBase: $BASE
EOF
if ! ldapsearch -x -H ldap://127.0.0.1:389 -b "ou=People,$BASE" -s base >/dev/null 2>&1; then
  ldapadd -x -H ldap://127.0.0.1:389 -D "cn=admin,$BASE" -w bravatia >/dev/null <<EOF
dn: ou=People,$BASE
objectClass: organizationalUnit
ou: People

dn: ou=Groups,$BASE
objectClass: organizationalUnit
ou: Groups

dn: ou=Sales,ou=People,$BASE
objectClass: organizationalUnit
ou: Sales

dn: uid=alice,ou=People,$BASE
objectClass: inetOrgPerson
uid: alice
cn: Alice Adams
sn: Adams
givenName: Alice
mail: alice@bravatia.test
departmentNumber: Engineering

dn: uid=bob,ou=People,$BASE
objectClass: inetOrgPerson
uid: bob
cn: Bob Brown
sn: Brown
givenName: Bob
mail: bob@bravatia.test
departmentNumber: Engineering

dn: uid=carol,ou=Sales,ou=People,$BASE
objectClass: inetOrgPerson
uid: carol
cn: Carol Clark
sn: Clark
givenName: Carol
mail: carol@bravatia.test
departmentNumber: Sales

dn: cn=developers,ou=Groups,$BASE
objectClass: groupOfNames
cn: developers
member: uid=alice,ou=People,$BASE
member: uid=bob,ou=People,$BASE

dn: cn=sales,ou=Groups,$BASE
objectClass: groupOfNames
cn: sales
member: uid=carol,ou=Sales,ou=People,$BASE
EOF
fi
echo "slapd ready on ldap://127.0.0.1:389 ($BASE)"
