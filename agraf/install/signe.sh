#!/bin/sh
# Construction : signe le dossier d'installation $1 (sys/agraf.sig) par le calcul du programme lui-même.
INST="$1"
mcs -nologo -out:"$INST/signe.exe" -r:"$INST/agraf.exe" -r:System.Windows.Forms "$(dirname "$0")/Signe.cs" || exit 1
cp "$INST/agraf.exe.config" "$INST/signe.exe.config"
MONO_IOMAP=all mono "$INST/signe.exe" || exit 1
rm -f "$INST/signe.exe" "$INST/signe.exe.config"
cat "$INST/sys/agraf.sig"
