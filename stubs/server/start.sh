#!/usr/bin/env bash
# Version-service stand-in (stubs/server): makes a self-signed certificate for localhost, trusts it
# for Mono (cert-sync), builds the stand-in and starts it in the background on
# https://localhost:PORT with DATA as its data folder. It returns once the stand-in answers and
# prints its process id.
#   bash stubs/server/start.sh [PORT] [DATA]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-5443}
data=${2:-$here/data}
cert=$here/cert
mkdir -p "$cert" "$data"

if [ ! -f "$cert/localhost.pfx" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost -keyout "$cert/localhost.key" -out "$cert/localhost.pem" 2>/dev/null
  openssl pkcs12 -export -out "$cert/localhost.pfx" -inkey "$cert/localhost.key" -in "$cert/localhost.pem" -passout pass:
fi
# cert-sync makes Mono's store hold exactly the bundle it is given: the system's CAs and this one.
# It runs twice: where another localhost certificate was trusted before, the first run stores the
# new one and then removes the old one under the same file name.
cat /etc/ssl/certs/ca-certificates.crt "$cert/localhost.pem" > "$cert/bundle.pem"
cert-sync --quiet "$cert/bundle.pem" >/dev/null
cert-sync --quiet "$cert/bundle.pem" >/dev/null

dotnet build "$here/VersionServer.csproj" -c Release -o "$here/bin/out" -v q -nologo >/dev/null
nohup dotnet "$here/bin/out/VersionServer.dll" --port "$port" --data "$data" --cert "$cert/localhost.pfx" \
  >"$here/bin/server-$port.log" 2>&1 &
pid=$!
for _ in $(seq 1 100); do
  if curl -ks -o /dev/null "https://localhost:$port/"; then
    echo "$pid"
    exit 0
  fi
  kill -0 "$pid" 2>/dev/null || { cat "$here/bin/server-$port.log" >&2; exit 1; }
  sleep 0.2
done
echo "the stand-in did not answer on port $port" >&2
exit 1
