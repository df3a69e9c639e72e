#!/usr/bin/env python3
"""Stand-in for Google's reCAPTCHA siteverify service (https://www.google.com/recaptcha/api/siteverify).

Google can't be reached here, so runtime.config's /NonFormal/GReCaptcha/@url points at this small plain
HTTP service on 127.0.0.1. Like siteverify it takes a POST of the form fields `secret` and `response` and
answers JSON: {"success": true, ...} when the secret is the configured one and the response token is
one of the accepted tokens, else {"success": false, "error-codes": [...]} with Google's error codes.

usage: server.py [--port 8090] [--secret test-secret-key] [--token test-response-token]...
"""
import argparse
import json
from datetime import datetime, timezone
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

args = argparse.ArgumentParser(description=__doc__.splitlines()[0])
args.add_argument("--port", type=int, default=8090)
args.add_argument("--secret", default="test-secret-key")
args.add_argument("--token", action="append", help="an accepted response token (default: test-response-token)")
args = args.parse_args()
tokens = set(args.token or ["test-response-token"])


def verify(secret, response):
	errors = []
	if not secret:
		errors.append("missing-input-secret")
	elif secret != args.secret:
		errors.append("invalid-input-secret")
	if not response:
		errors.append("missing-input-response")
	elif response not in tokens:
		errors.append("invalid-input-response")
	if errors:
		return {"success": False, "error-codes": errors}
	ts = datetime.now(timezone.utc).strftime("%Y-%m-%dT%H:%M:%SZ")
	return {"success": True, "challenge_ts": ts, "hostname": "127.0.0.1"}


class Handler(BaseHTTPRequestHandler):
	def do_POST(self):
		body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")
		form = {k: v[0] for k, v in parse_qs(body).items()}
		answer = json.dumps(verify(form.get("secret"), form.get("response"))).encode("utf-8")
		self.send_response(200)
		self.send_header("Content-Type", "application/json; charset=utf-8")
		self.send_header("Content-Length", str(len(answer)))
		self.end_headers()
		self.wfile.write(answer)


HTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
