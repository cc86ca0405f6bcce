#!/usr/bin/env bash
# Запуск сайта на этой машине: PostgreSQL, библиотеки страниц из npm, SMTP-заглушка и сам сайт.
set -euo pipefail
cd "$(dirname "$0")/.."
URLS="${SYVIRO_URLS:-http://127.0.0.1:5080}"

bash tools/postgres.sh
(cd 001_SYVIRO/src && npm ci --no-audit --no-fund)
dotnet build stubs/SmtpStub -v q
dotnet run --no-build --project stubs/SmtpStub -- 2525 mail &
trap 'kill $! 2>/dev/null' EXIT
dotnet run --project 001_SYVIRO/src --urls "$URLS"
