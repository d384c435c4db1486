#!/usr/bin/env python3
"""Stand-in for the update server: an FTP server on 127.0.0.1 through Debian's python3-pyftpdlib,
serving one folder to one user, read-only.

Usage: /usr/bin/python3 stubs/update_server.py PORT FOLDER USER PASSWORD
"""
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        # Mono's FtpWebRequest sends SIZE without TYPE I first; pyftpdlib refuses SIZE in ASCII mode.
        self._current_type = "i"
        return super().ftp_SIZE(path)


port, folder, user, password = sys.argv[1:5]
Handler.authorizer = DummyAuthorizer()
Handler.authorizer.add_user(user, password, folder, perm="elr")
FTPServer(("127.0.0.1", int(port)), Handler).serve_forever()
