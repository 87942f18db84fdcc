#!/usr/bin/env bash
# Stand-in for the POS install that WhyAutoReg registers into, laid out for a run on this machine.
#   stubs/pos-install.sh FOLDER   lays it out in FOLDER:
#     FOLDER/hbposv10                 the install path, written as Path under the registry key
#                                     HKLM\SOFTWARE\Wow6432Node\EVMETOR\hbpos\10.0 (Mono's registry)
#     FOLDER/hbposv10/whyhelper       the helper stand-in (stubs/helper.c) and its wxsfcfg.db
#     FOLDER/Desktop                  the desktop folder (start the program with XDG_DESKTOP_DIR set to it)
#   and the links that Mono's handling of the program's backslashes needs.
#   stubs/pos-install.sh --remove   removes the registry key again.
set -euo pipefail
machine=/etc/mono/registry/LocalMachine
key=$machine/software/wow6432node/evmetor/hbpos/10.0
if [ "${1:-}" = --remove ]; then
    rm -rf "$key"
    cd "$machine" && rmdir -p --ignore-fail-on-non-empty software/wow6432node/evmetor/hbpos 2>/dev/null || true
    exit 0
fi
[ $# -eq 1 ] || { echo "usage: $0 FOLDER | --remove" >&2; exit 2; }
here=$(cd "$(dirname "$0")/.." && pwd)
mkdir -p "$1"
folder=$(cd "$1" && pwd)
install=$folder/hbposv10
mkdir -p "$install/whyhelper" "$folder/Desktop" "$key"
gcc -O2 -o "$install/whyhelper/WxShopOfflineServerV3.exe" "$here/stubs/helper.c"
rm -f "$install/whyhelper/wxsfcfg.db"
sqlite3 "$install/whyhelper/wxsfcfg.db" < "$here/src/wxsfcfg.sql"
# The program names "$install\whyhelper\..." : File.Exists looks in the folder "hbposv10\whyhelper"
# beside the install, SQLite opens the file "hbposv10\whyhelper\wxsfcfg.db" there, and the
# helper is started in "$install/whyhelper\".
ln -sfn "$install/whyhelper" "$folder/hbposv10\\whyhelper"
ln -sfn "$install/whyhelper/wxsfcfg.db" "$folder/hbposv10\\whyhelper\\wxsfcfg.db"
ln -sfn "$install/whyhelper" "$install/whyhelper\\"
printf '<values><value name="Path" type="string">%s</value></values>\n' "$install" > "$key/values.xml"
