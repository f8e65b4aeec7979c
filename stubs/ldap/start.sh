#!/bin/sh
# Stand-in for Active Directory (stubs/ldap): loads a fresh directory from sample.ldif and starts
# slapd on 127.0.0.1:3890, stopping the slapd that an earlier run started.
set -e
cd "$(dirname "$0")"
if [ -f slapd.pid ]; then
    kill "$(cat slapd.pid)" 2>/dev/null || true
    while [ -f slapd.pid ] && kill -0 "$(cat slapd.pid)" 2>/dev/null; do sleep 0.1; done
    rm -f slapd.pid
fi
rm -rf db && mkdir db
slapadd -q -f slapd.conf -l sample.ldif
slapd -f slapd.conf -h ldap://127.0.0.1:3890/
while [ ! -f slapd.pid ]; do sleep 0.1; done
