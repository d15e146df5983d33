#!/bin/bash
# Builds PDFdll and runs it as a user does, against a page served on 127.0.0.1.
cd "$(dirname "$0")/.." || exit 1
dotnet build -nologo -v q || exit 1
exe=$PWD/bin/Debug/net48/PDFdll.exe
tmp=$(mktemp -d)
mkdir "$tmp/site" "$tmp/home" "$tmp/work"
echo '<html><body><h1>Factura de prueba</h1></body></html>' > "$tmp/site/page.html"
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 -m http.server "$port" --bind 127.0.0.1 --directory "$tmp/site" >/dev/null 2>&1 &
server=$!
trap 'kill $server; rm -rf "$tmp"' EXIT
for i in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done

run() { (cd "$tmp/work" && HOME="$tmp/home" MONO_IOMAP=all mono "$exe" "$1"); }
passed=0 failed=0
check() {
    if "${@:2}"; then passed=$((passed + 1)); echo "ok   $1"; else failed=$((failed + 1)); echo "FAIL $1"; fi
}

run "http://127.0.0.1:$port/page.html" >/dev/null
check "a served page is converted" grep -q "Factura de prueba" \
    <(pdftotext "$tmp/home/Doctos_Digitales/DocFmtoAmigTemp.pdf" - 2>/dev/null)

url="http://127.0.0.1:$port/missing.html"
out=$(run "$url")
message=$(grep -o "Conversion failed. .*404.*" <<< "$out")
check "a missing page is printed and logged" grep -qxF -- "-> $message    |   $url" "$tmp/work/PDFdll.log"
check "a failed run leaves no earlier PDF" test ! -e "$tmp/home/Doctos_Digitales/DocFmtoAmigTemp.pdf"

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
