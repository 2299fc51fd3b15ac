#!/usr/bin/env bash
# Заглушка (stand-in) кросс-платы: socat делает пару псевдотерминалов, один конец - ссылка DIR/COMN
# (Mono открывает порт COMN как этот путь в рабочем каталоге), на другом конце плату играет CrossBoardStub.exe.
# Запуск: stubs/crossboard.sh DIR N [АДРЕС [ИМЯ]]   (по умолчанию адрес 81, имя Cross_CUBE)
set -eu
dir=$(cd "$1" && pwd); port=$2; addr=${3:-81}; name=${4:-Cross_CUBE}
here=$(cd "$(dirname "$0")" && pwd)
rm -f "$dir/COM$port" "$dir/.board$port"
socat pty,raw,echo=0,link="$dir/COM$port" pty,raw,echo=0,link="$dir/.board$port" &
socat_pid=$!
trap 'kill $socat_pid 2>/dev/null' EXIT
trap 'exit 0' TERM INT
for i in $(seq 50); do [ -e "$dir/.board$port" ] && [ -e "$dir/COM$port" ] && break; sleep 0.1; done
mono "$here/CrossBoardStub/bin/Debug/net48/CrossBoardStub.exe" "$dir/.board$port" "$addr" "$name" &
wait $!
