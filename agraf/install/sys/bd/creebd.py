#!/usr/bin/env python3
# Crée la base SQLite du programme (nommée .mdb, lue par les remplaçants de Jet : BDLib et
# System.Data.OleDb) à partir d'un script SQL, puis la met en journal WAL.
# Usage : creebd.py agraf.sql agraf.mdb   (un fichier de sortie existant est remplacé)
import os
import sqlite3
import sys


def cree_base(fic_sql, fic_base):
    with open(fic_sql, encoding="utf-8-sig") as f:
        script = f.read()
    for suffixe in ("", "-wal", "-shm", "-journal"):
        if os.path.exists(fic_base + suffixe):
            os.remove(fic_base + suffixe)
    conn = sqlite3.connect(fic_base)
    try:
        conn.executescript(script)
        conn.commit()
        mode = conn.execute("PRAGMA journal_mode=WAL").fetchone()[0]
        if mode.lower() != "wal":
            raise RuntimeError("journal_mode WAL refusé : " + mode)
    finally:
        conn.close()


if __name__ == "__main__":
    if len(sys.argv) != 3:
        sys.stderr.write("usage : creebd.py script.sql base.mdb\n")
        sys.exit(2)
    cree_base(sys.argv[1], sys.argv[2])
