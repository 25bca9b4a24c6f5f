#!/usr/bin/env bash
# Installs and starts MariaDB where needed, creates the database crm and its user sync (the
# connection string in src/appsettings.json), loads src/schema.sql, then builds and runs the tests.
set -eu
cd "$(dirname "$0")"
sudo=""
[ "$(id -u)" = 0 ] || sudo=sudo
if ! command -v mariadbd >/dev/null && ! command -v mysqld >/dev/null; then
  $sudo apt-get update -q
  DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q mariadb-server
fi
$sudo mariadb-admin ping >/dev/null 2>&1 || $sudo service mariadb start
for i in $(seq 30); do $sudo mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
$sudo mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS crm CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'sync'@'localhost' IDENTIFIED BY 'sync';
CREATE USER IF NOT EXISTS 'sync'@'127.0.0.1' IDENTIFIED BY 'sync';
GRANT ALL ON crm.* TO 'sync'@'localhost';
GRANT ALL ON crm.* TO 'sync'@'127.0.0.1';
SQL
$sudo mariadb crm < src/schema.sql
dotnet test
