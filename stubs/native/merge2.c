/*
 * Stand-in (remplaçant) de merge2.dll (étape 3 du couplage : RSF des séjours couplés).
 * Ce n'est pas la DLL d'origine. Elle recopie ligne à ligne drep/rsfa.$$$ (écrit par
 * merge.dll) dans drep/rsfa.sor, CR ôtés puis fins de ligne CRLF.
 * Les noms reçus (ficrsfatemp, ficrsfa) sont utilisés ; vides, ces noms par défaut.
 * Retour : 0 correct, 1 lecture impossible, 2 écriture impossible.
 */
#include "commun.h"

EXPORTE int merge2(const char* sDrep, const char* sFicRsfaTemp, const char* sFicRsfa)
{
	FILE* ficEnt;
	FILE* ficSor;
	TLigne OLigne = { NULL, 0, 0 };
	int iRet = 0;

	if (sFicRsfaTemp == NULL || *sFicRsfaTemp == '\0')
	{
		sFicRsfaTemp = "rsfa.$$$";
	}
	if (sFicRsfa == NULL || *sFicRsfa == '\0')
	{
		sFicRsfa = "rsfa.sor";
	}
	ficEnt = OuvreDans(sDrep, sFicRsfaTemp, "rb");
	if (ficEnt == NULL)
	{
		return 1;
	}
	ficSor = OuvreDans(sDrep, sFicRsfa, "wb");
	if (ficSor == NULL)
	{
		fclose(ficEnt);
		return 2;
	}
	while (LitLigne(ficEnt, &OLigne))
	{
		fprintf(ficSor, "%s\r\n", OLigne.sTexte);
	}
	if (ferror(ficEnt))
	{
		iRet = 1;
	}
	if (ferror(ficSor) || fclose(ficSor) != 0)
	{
		iRet = 2;
	}
	fclose(ficEnt);
	LibereLigne(&OLigne);
	return iRet;
}
