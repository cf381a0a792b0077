/*
 * Stand-in (remplaçant) de merge2.dll (étape 3 du couplage : RSF des séjours couplés).
 * Ce n'est pas la DLL d'origine. Elle recopie ligne à ligne drep/rsfa.$$$ (écrit par
 * merge.dll) dans drep/rsfa.sor, CR ôtés puis fins de ligne CRLF.
 * Retour : 0 correct, 1 lecture impossible, 2 écriture impossible.
 */
#include "commun.h"

EXPORTE int merge2(const char* sDrep, const char* sFicRsfaTemp, const char* sFicRsfa)
{
	return CopieLignes(sDrep, sFicRsfaTemp, sFicRsfa, 0);
}
