#!/bin/bash
# Builds A.U.R.A. (out/app), the stand-ins (out/stubs) and AURA-Setup.exe carrying the app (out/),
# installing the Debian packages that are missing first. "./build.sh test" then runs all tests
# inside the stand-ins.
set -eo pipefail
cd "$(dirname "$0")"

packages=(mono-devel libgdiplus xvfb matchbox-window-manager gcc libc6-dev zip curl procps)
missing=()
for p in "${packages[@]}"; do
	dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "ok installed" || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
	sudo=; [ "$(id -u)" = 0 ] || sudo=sudo
	$sudo apt-get update -qq
	DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq --no-install-recommends "${missing[@]}"
fi

mkdir -p out/stubs
gcc -shared -fPIC -Wall -o out/stubs/libcoredll.so stubs/native/coredll.c
gcc -shared -fPIC -Wall -o out/stubs/libuser32.dll.so stubs/native/user32.c
mcs -nologo -out:out/stubs/portal.exe stubs/portal/Portal.cs

dotnet build 001_Microsoft -nologo -v q -o out/app

# The setup is one file with the app's zip appended, then the zip's length (8 bytes, little-endian).
rid=$(dotnet --info | sed -n 's/^ *RID: *//p' | head -n 1)
dotnet publish 002_part -nologo -v q -r "$rid" --self-contained false -p:PublishSingleFile=true -o out/setup
rm -f out/payload.zip
(cd out/app && zip -q -r ../payload.zip . -x history.txt)
cat out/setup/AURA-Setup out/payload.zip > out/AURA-Setup.exe
python3 -c 'import os,struct,sys; sys.stdout.buffer.write(struct.pack("<q", os.path.getsize("out/payload.zip")))' >> out/AURA-Setup.exe
echo "built: out/app/AURA.exe, out/AURA-Setup.exe, out/stubs"

if [ "$1" = test ]; then
	# The tests build outside the stand-ins (NuGet must not go through the portal's proxy) and
	# run with a home of their own, so the app's settings in the registry are theirs, and a
	# portal port of their own.
	home=$(mktemp -d)
	status=0
	for project in tests/*/; do
		dotnet build "$project" -nologo -v q
		HOME=$home AURA_PORTAL_PORT=18080 stubs/run dotnet test "$project" --no-build -nologo || status=1
	done
	rm -rf "$home"
	exit $status
fi
