#!/usr/bin/env bash
# Redis for EUS (cloud mode) and the caching library (003) and its tests: installs Debian's
# redis-server when missing and starts it daemonized on 127.0.0.1:6379 when it is not answering.
set -euo pipefail
if ! command -v redis-server >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq redis-server >/dev/null
fi
if ! redis-cli -h 127.0.0.1 -p 6379 ping 2>/dev/null | grep -q PONG; then
  redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --save '' --appendonly no --logfile /tmp/redis.log
  for i in $(seq 1 30); do redis-cli -h 127.0.0.1 -p 6379 ping 2>/dev/null | grep -q PONG && break; sleep 1; done
fi
echo "redis ready on 127.0.0.1:6379"
