#!/bin/sh
# Démarre AGRAF, construit par "make" dans build/agraf.
# Le poste de travail est le dossier courant du programme (AGRAF_POSTE, build/poste par défaut) ; on y pose
# la disquette Image FOIN (le fichier "A:\IMAGE") et le client e-POP là où le code le cherche d'abord,
# "C:\Program Files\e-POP" (voir README).
ICI=$(cd "$(dirname "$0")" && pwd)
POSTE=${AGRAF_POSTE:-$ICI/build/poste}
mkdir -p "$POSTE"
[ -f "$POSTE/A:\\IMAGE" ] || cp "$ICI/stubs/disquette/IMAGE" "$POSTE/A:\\IMAGE"
if mkdir -p "/Program Files/e-POP" 2>/dev/null; then
	cp "$ICI/stubs/ePOP/e-POP.exe" "/Program Files/e-POP/e-POP.exe"
	cp "$ICI/stubs/ePOP/e-POP.exe" "$POSTE/C:\\Program Files\\e-POP\\e-POP.exe"
fi
cd "$POSTE" || exit 1
export MONO_IOMAP=all LANG=fr_FR.ISO-8859-1 PATH="$ICI/stubs/bin:$PATH" FONTCONFIG_FILE="$ICI/stubs/polices/fonts.conf"
exec sh "$ICI/stubs/bin/avececran" env LD_PRELOAD="$ICI/build/agraf/libouvreur.so" mono "$ICI/build/agraf/agraf.exe" "$@"
