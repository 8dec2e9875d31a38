#!/usr/bin/env bash
# Runs the given command against a throwaway PostgreSQL on 127.0.0.1, with
# ConnectionStrings__PurchaseEntities pointing at it, then stops the server.
# Usage: bash scripts/with-postgres.sh dotnet test
set -euo pipefail

bin="$(dirname "$(command -v initdb || ls /usr/lib/postgresql/*/bin/initdb | sort -V | tail -n 1)")"
port=54329
dir="$(mktemp -d)"
as_pg=()
if [ "$(id -u)" = 0 ]; then
  chown postgres: "$dir"
  as_pg=(runuser -u postgres --)
fi

stop() {
  "${as_pg[@]}" "$bin/pg_ctl" -D "$dir/data" -m fast stop >/dev/null 2>&1 || true
  rm -rf "$dir"
}
trap stop EXIT

"${as_pg[@]}" "$bin/initdb" -D "$dir/data" -U postgres --auth=trust >/dev/null
"${as_pg[@]}" "$bin/pg_ctl" -D "$dir/data" -l "$dir/log" -w \
  -o "-h 127.0.0.1 -p $port -k $dir" start >/dev/null

export ConnectionStrings__PurchaseEntities="Host=127.0.0.1;Port=$port;Username=postgres;Database=purchases"
"$@"
