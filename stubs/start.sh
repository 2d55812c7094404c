#!/usr/bin/env bash
# Starts the service under mono-service with its stand-ins:
#   bash stubs/start.sh          build if needed, start the back end (stubs/orderhub, port 5050), the POS
#                                stand-ins (stubs/PosHosts) and the service; everything lands under run/
#   bash stubs/start.sh stop     stop them all
# The service reads settings.js next to its exe (written here once, then yours to edit: the service
# reloads it); its event log is written to run/eventlog, the back end's records to run/orderhub and
# the POS stand-ins' to run/poshosts. To try another POS type, set RestaurantId/Secret in settings.js
# to one of r4-r9 of stubs/orderhub/restaurants.json; the service reloads it.
set -e
root="$(cd "$(dirname "$0")/.." && pwd)"
run="$root/run"
exe="$root/CalvoLin.POSService/bin/Debug/net48"

stop() {
  for pid in "$run"/*.pid; do
    [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true
    rm -f "$pid"
  done
  [ -f "$run/service.lock" ] && kill "$(cat "$run/service.lock")" 2>/dev/null || true
  rm -f "$run/service.lock"
}
if [ "$1" = "stop" ]; then stop; echo "stopped"; exit 0; fi
stop

[ -f "$exe/CalvoLin.POSService.exe" ] && [ -f "$root/stubs/PosHosts/bin/Debug/net48/PosHosts.exe" ] || dotnet build "$root/CalvoLin.sln"
mkdir -p "$run/orderhub" "$run/poshosts" "$run/eventlog" "$run/menu" "$run/menu3" "$run/orders" "$run/confirm"

python3 "$root/stubs/orderhub/orderhub.py" --port 5050 --data "$run/orderhub" > "$run/orderhub.log" 2>&1 &
echo $! > "$run/orderhub.pid"
bash "$root/stubs/PosHosts/lay-files.sh" "$run/poshosts" "$exe" "$exe"
mono "$root/stubs/PosHosts/bin/Debug/net48/PosHosts.exe" --data "$run/poshosts" --db "$run/poshosts/micros.db" \
  --seed "$root/stubs/SQLAnywhere/micros-seed.sql" --simphony-config "$root/stubs/PosHosts/simphony-config.xml" \
  --speedline-port 12480 --cert "$run/poshosts/External Source Certificate.pfx" --speedline-data "$root/stubs/PosHosts/speedline-data.xml" \
  --positouch-orders "$run/orders" --positouch-confirm "$run/confirm" > "$run/poshosts.log" 2>&1 &
echo $! > "$run/poshosts.pid"
for i in $(seq 1 100); do [ -f "$run/orderhub/ready" ] && [ -f "$run/poshosts/ready" ] && break; sleep 0.2; done

if [ ! -f "$exe/settings.js" ]; then
  cat > "$exe/settings.js" <<JSON
{"RestaurantId": "r1", "Secret": "secret1", "SecondRestaurantId": "r2",
 "AdditionalRestaurantSettings": [{"RestaurantId": "r3", "Secret": "secret3", "MenuPath": "$run/menu3"}],
 "PrinterName": "$run/printer.txt", "SerialPrinterPort1": "$run/serial1.txt", "Copies": 2,
 "OrdersPath": "$run/orders", "ConfirmPath": "$run/confirm", "MenuPath": "$run/menu"}
JSON
fi

export MONO_EVENTLOG_TYPE="local:$run/eventlog"
mono-service -d:"$exe" -l:"$run/service.lock" "$exe/CalvoLin.POSService.exe"
echo "The service is running; its event log is in $run/eventlog. Stop everything with: bash stubs/start.sh stop"
