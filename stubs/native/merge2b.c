/*
 * Stand-in (remplaçant) de merge2b.dll (étape 4 du couplage : liste des factures en erreur).
 * Ce n'est pas la DLL d'origine. Elle recopie ligne à ligne drep/lsterrfact.txt (factures
 * sans séjour, écrit par merge.dll) dans drep/lstfact.sor, puis ajoute une ligne vide finale
 * (EtapTrait.CompListFact s'arrête à la première ligne blanche).
 * Retour : 0 correct, 1 lecture impossible, 2 écriture impossible.
 */
#include "commun.h"

EXPORTE int merge2b(const char* sDrep, const char* sFicEnt, const char* sFicSor)
{
	return CopieLignes(sDrep, sFicEnt, sFicSor, 1);
}
