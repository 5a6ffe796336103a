#!/bin/bash
# Stand-in for the Kettle (Pentaho) ETL job that the External Platform Service starts (its
# EtlCommandFilePath). Like the real job it reads $KETTLE_HOME/.kettle/kettle.properties, which the
# service has just written, and reports to the service at EXT_PLAT_URL: the sync status
# (api/etl/status), then the rows for ServiceNow through the service's insert route, then the
# transform. Its database step only records that it ran (in $KETTLE_HOME/logs/ETL_Exec_<id>.log),
# with the database it was told to read.
set -u
KETTLE_HOME="${KETTLE_HOME:-$HOME}"
props="$KETTLE_HOME/.kettle/kettle.properties"
prop() { grep -m1 "^$1=" "$props" | cut -d= -f2-; }

url=$(prop EXT_PLAT_URL); id=$(prop EXECUTION_ID); snow=$(prop SERVICENOW_URL); table=$(prop SERVICENOW_TABLE)
db_type=MySQL; host=$(prop MySQL_HOST); db=$(prop MySQL_DB)
[ -z "$host" ] && { db_type=MSSQL; host=$(prop MSSQL_HOST); db=$(prop MSSQL_DB); }
mkdir -p "$KETTLE_HOME/logs"
log="$KETTLE_HOME/logs/ETL_Exec_$id.log"

post() { curl -s -o /dev/null -w '%{http_code}' -X POST -H 'Content-Type: application/json' --data "$2" "$url/$1"; }
status() { post api/etl/status "{\"SyncId\":$id,\"SyncStatus\":\"$1\"}" >/dev/null; }

status "Sync started successfully"
echo "$(date -u +%FT%TZ) sync $id: read $db_type database $db on $host" >> "$log"

row="{\"u_sync_id\":$id,\"u_source_db\":\"$db\",\"u_source_host\":\"$host\",\"u_run_at\":\"$(date -u +%FT%TZ)\"}"
insert=$(post "api/servicenowconnector/insert?table_name=$table&url=$snow" "{\"records\":[$row]}")
echo "$(date -u +%FT%TZ) insert into $table: HTTP $insert" >> "$log"
sleep 1
transform=$(post "api/servicenowconnector/transform?url=$snow" "")
echo "$(date -u +%FT%TZ) transform: HTTP $transform" >> "$log"

if [[ "$insert" == 2* && "$transform" == 2* ]]; then status "Sync completed"; else status "Sync failed"; fi
