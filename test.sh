#!/usr/bin/env bash
# Installs what is missing (Mono, the FTP and SSH servers), builds everything, starts the loopback
# FTP, SFTP and HTTPS servers that the connection tests use, runs the tests and stops the servers.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all

need=()
command -v mono >/dev/null || need+=(mono-complete)
/usr/bin/python3 -c 'import pyftpdlib' 2>/dev/null || need+=(python3-pyftpdlib)
[ -x /usr/sbin/sshd ] || need+=(openssh-server)
command -v openssl >/dev/null || need+=(openssl)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

dotnet build tests/WelneLia.Tests

run=$(mktemp -d)
chmod 755 "$run"
user=welnelia_test
# Three different free ports.
free_ports() {
  /usr/bin/python3 -c '
import random, socket
ports = []
while len(ports) < 3:
    port = random.randint(20000, 32000)
    try:
        socket.create_server(("127.0.0.1", port)).close()
    except OSError:
        continue
    if port not in ports:
        ports.append(port)
print(*ports)'
}
stop() {
  kill $(jobs -p) 2>/dev/null || true
  wait 2>/dev/null || true
  userdel -r "$user" 2>/dev/null || true
  rm -rf "$run"
}
trap stop EXIT

export WELNELIA_TEST_USER=$user
WELNELIA_TEST_PASSWORD=$(head -c 12 /dev/urandom | base64 | tr -d '/+=')
export WELNELIA_TEST_PASSWORD
read -r WELNELIA_FTP_PORT WELNELIA_SFTP_PORT WELNELIA_HTTPS_PORT < <(free_ports)
export WELNELIA_FTP_PORT WELNELIA_SFTP_PORT WELNELIA_HTTPS_PORT

# FTP: one user whose folder holds "upload".
mkdir -p "$run/ftp/upload"
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p "$WELNELIA_FTP_PORT" -d "$run/ftp" \
  -u "$user" -P "$WELNELIA_TEST_PASSWORD" >"$run/ftp.log" 2>&1 &

# SFTP: sshd on loopback with a user made for this run, whose home holds "upload".
userdel -r "$user" 2>/dev/null || true
useradd -m -d "$run/home" "$user"
echo "$user:$WELNELIA_TEST_PASSWORD" | chpasswd
mkdir -p "$run/home/upload" /run/sshd
ssh-keygen -q -t ed25519 -N '' -f "$run/host_key"
cat >"$run/sshd_config" <<CONF
ListenAddress 127.0.0.1:$WELNELIA_SFTP_PORT
HostKey $run/host_key
PidFile $run/sshd.pid
PasswordAuthentication yes
UsePAM no
AllowUsers $user
Subsystem sftp internal-sftp
CONF
/usr/sbin/sshd -D -f "$run/sshd_config" -E "$run/sshd.log" &

# HTTPS: a web server with basic authentication and a self-signed certificate, serving a folder
# that holds "files".
mkdir -p "$run/web/files"
openssl req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=127.0.0.1 -keyout "$run/https.key" -out "$run/https.pem" 2>/dev/null
export WELNELIA_HTTPS_CERT=$run/https.cer
openssl x509 -in "$run/https.pem" -outform DER -out "$WELNELIA_HTTPS_CERT"
cat >"$run/https.py" <<'PY'
import base64, http.server, os, ssl, sys
port, cert, key, root = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
login = base64.b64encode((os.environ["WELNELIA_TEST_USER"] + ":" + os.environ["WELNELIA_TEST_PASSWORD"]).encode()).decode()
class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.headers.get("Authorization") != "Basic " + login:
            self.send_response(401)
            self.send_header("WWW-Authenticate", 'Basic realm="files"')
        else:
            self.send_response(200 if os.path.isdir(root + self.path) else 404)
        self.send_header("Content-Length", "0")
        self.end_headers()
    def log_message(self, *args):
        pass
server = http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
PY
/usr/bin/python3 "$run/https.py" "$WELNELIA_HTTPS_PORT" "$run/https.pem" "$run/https.key" "$run/web" >"$run/https.log" 2>&1 &

for port in "$WELNELIA_FTP_PORT" "$WELNELIA_SFTP_PORT" "$WELNELIA_HTTPS_PORT"; do
  for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
done

dotnet test tests/WelneLia.Tests --no-build
