#!/usr/bin/env bash
# Lays the files the POS stand-ins and the code beside them need:
#   lay-files.sh DATA EXE_FOLDER WORKING_FOLDER
# DATA gets the SpeedLine certificate (PKCS#12 that Mono reads); EXE_FOLDER gets connectionstring.txt
# naming DATA/micros.db and the dblgen16.dll placeholder FixSqlAnywhereFiles looks for; WORKING_FOLDER
# gets the folder named C:\SpeedLine\Data\Keys\ (a relative name under Mono) with the certificate.
set -e
data="$1"; exe="$2"; work="$3"
mkdir -p "$data"
if [ ! -f "$data/External Source Certificate.pfx" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -subj "/CN=External Source" -keyout "$data/key.pem" -out "$data/cert.pem" -days 3650 2>/dev/null
  openssl pkcs12 -export -legacy -inkey "$data/key.pem" -in "$data/cert.pem" -name "External Source" -passout pass: -out "$data/External Source Certificate.pfx"
fi
printf 'Data Source=%s' "$data/micros.db" > "$exe/connectionstring.txt"
: > "$exe/dblgen16.dll"
mkdir -p "$work/C:\\SpeedLine\\Data\\Keys\\"
cp "$data/External Source Certificate.pfx" "$work/C:\\SpeedLine\\Data\\Keys\\/Store External Source Certificate.pfx"
