#!/usr/bin/env python3
"""Runs SQL scripts on a PostgreSQL database the way admin.aspx runs them: each file is split on
"GO" followed by CRLF and every part is one batch.  Usage: loadsql.py DATABASE FILE..."""
import re, subprocess, sys

db = sys.argv[1]
for name in sys.argv[2:]:
    with open(name, newline="") as f:
        text = f.read()
    for part in re.split("GO\r\n", text, flags=re.I):
        if part.strip():
            run = subprocess.run(["psql", "-q", "-X", "-v", "ON_ERROR_STOP=1", "-d", db],
                                 input=part, text=True, capture_output=True)
            if run.returncode:
                sys.exit("%s: %s\n%s" % (name, run.stderr.strip(), part[:400]))
