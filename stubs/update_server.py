#!/usr/bin/env python3
"""Stand-in for the program's update server (updates.example), which cannot be had.

Answers GET /purgeUpdate.php with the newest version given at start, as plain text,
and prints the id and version that each request sends. Any other path gets 404.

    python3 stubs/update_server.py 1.0.0.1 [port]    (port 80 by default)
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit


def make_handler(newest):
    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            url = urlsplit(self.path)
            if url.path != "/purgeUpdate.php":
                self.send_error(404)
                return
            query = parse_qs(url.query, keep_blank_values=True)
            print("id=%s version=%s" % (query.get("id", [""])[0], query.get("version", [""])[0]), flush=True)
            body = newest.encode("utf-8")
            self.send_response(200)
            self.send_header("Content-Type", "text/plain; charset=utf-8")
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

    return Handler


if __name__ == "__main__":
    if len(sys.argv) < 2:
        sys.exit("usage: update_server.py NEWEST_VERSION [PORT]")
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 80
    HTTPServer(("127.0.0.1", port), make_handler(sys.argv[1])).serve_forever()
