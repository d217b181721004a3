#!/usr/bin/env bash
# Stand-in helper: starts pcscd (with the vsmartcard-vpcd reader driver, /etc/reader.conf.d/vpcd)
# and the virtual card (bin/VirtualCard.exe), for trying the smart-card manager by hand.
#   stubs/VirtualCard/vcard.sh start [STATEFILE]   starts both (pcscd only if not running; needs root)
#   stubs/VirtualCard/vcard.sh stop                stops the virtual card (and pcscd if this script started it)
cd "$(dirname "$0")/../.."
run=${VCARD_RUN:-/tmp/vcard}
mkdir -p "$run"
case "$1" in
start)
	if ! pgrep -x pcscd >/dev/null; then
		pcscd --foreground >"$run/pcscd.log" 2>&1 &
		echo $! >"$run/pcscd.pid"
		sleep 1
	fi
	mono bin/VirtualCard.exe --state "${2:-$run/card.state}" >"$run/card.log" 2>&1 &
	echo $! >"$run/card.pid"
	# wait until pcscd sees the card
	for i in $(seq 1 50); do
		grep -q "Connected" "$run/card.log" 2>/dev/null && break
		sleep 0.2
	done
	sleep 0.5
	echo "virtual card started (state ${2:-$run/card.state})"
	;;
stop)
	[ -f "$run/card.pid" ] && kill "$(cat "$run/card.pid")" 2>/dev/null; rm -f "$run/card.pid"
	[ -f "$run/pcscd.pid" ] && kill "$(cat "$run/pcscd.pid")" 2>/dev/null; rm -f "$run/pcscd.pid"
	;;
*)
	echo "usage: $0 start [STATEFILE] | stop"; exit 2 ;;
esac
