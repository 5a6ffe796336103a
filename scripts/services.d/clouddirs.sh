#!/usr/bin/env bash
# TLS for the cloud-directories stand-in (stubs/CloudDirectories, 127.0.0.1:5300 and :443; the tests
# and the README start it): Okta's connector always calls https on port 443 and MSAL wants an https
# authority. Makes a local test CA and a server certificate for 127.0.0.1 / localhost once, in
# /var/lib/bravatia/clouddirs, and adds the CA to the system trust store (openssl, ca-certificates).
set -euo pipefail
DIR=/var/lib/bravatia/clouddirs
if ! command -v openssl >/dev/null 2>&1 || ! command -v update-ca-certificates >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq openssl ca-certificates >/dev/null
fi
if [ ! -s "$DIR/server.crt" ] || [ ! -s "$DIR/server.key" ] || [ ! -s "$DIR/ca.crt" ]; then
  mkdir -p "$DIR"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=BravaTia cloud directories test CA" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
    -keyout "$DIR/ca.key" -out "$DIR/ca.crt" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=127.0.0.1" -keyout "$DIR/server.key" -out "$DIR/server.csr" 2>/dev/null
  printf 'subjectAltName=IP:127.0.0.1,DNS:localhost\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\nkeyUsage=digitalSignature,keyEncipherment\n' > "$DIR/server.ext"
  openssl x509 -req -in "$DIR/server.csr" -CA "$DIR/ca.crt" -CAkey "$DIR/ca.key" -CAcreateserial -days 3650 \
    -extfile "$DIR/server.ext" -out "$DIR/server.crt" 2>/dev/null
fi
if ! cmp -s "$DIR/ca.crt" /usr/local/share/ca-certificates/bravatia-clouddirs-ca.crt; then
  cp "$DIR/ca.crt" /usr/local/share/ca-certificates/bravatia-clouddirs-ca.crt
  update-ca-certificates >/dev/null
fi
echo "cloud-directories stand-in certificate ready in $DIR"
