/*
 * Stand-in (remplaçant) de leclc.dll (étape 1 du couplage : lecture des factures RSF).
 * Ce n'est pas la DLL d'origine. Elle lit le fichier RSF (type en 1, FINESS en 2-10,
 * N° RSS en 11-17, montant en centimes en 18-27) et écrit drep+ficfacttemp ("fact.$$$") :
 * une ligne par N° RSS, dans l'ordre de première apparition :
 *   N° RSS (7) + nombre d'enregistrements (4, zéros à gauche) + montant total en centimes (10).
 * Lignes blanches ignorées, BOM UTF-8 de début ignoré, CR ôtés. La lettre n'est pas utilisée.
 * Retour : 0 correct, 1 lecture impossible, 2 écriture impossible.
 */
#include <stdlib.h>
#include <string.h>
#include "commun.h"

typedef struct
{
	char sRss[8];
	long lNbEnr;
	unsigned long long lMontant;
} TFacture;

EXPORTE int leclc(const char* sDrep, const char* sFicFacture, const char* sFicFactTemp, const char* sLettre)
{
	FILE* ficEnt;
	FILE* ficSor;
	char* sChemin;
	TLigne OLigne = { NULL, 0, 0 };
	TTable OIndex;
	TFacture* tFact = NULL;
	size_t lNbFact = 0, lCapFact = 0;
	size_t i;
	int bPremiere = 1;
	int iRet = 0;

	(void)sLettre;
	sChemin = CheminUnix(sFicFacture);
	if (sChemin == NULL)
	{
		return 1;
	}
	ficEnt = fopen(sChemin, "rb");
	free(sChemin);
	if (ficEnt == NULL && sFicFacture[0] != '/' && sFicFacture[0] != '\\')
	{
		/* Nom relatif : essayé aussi dans le dossier de travail drep */
		ficEnt = OuvreDans(sDrep, sFicFacture, "rb");
	}
	if (ficEnt == NULL)
	{
		return 1;
	}
	InitTable(&OIndex);
	while (LitLigne(ficEnt, &OLigne))
	{
		char* sTexte = OLigne.sTexte;
		char sCle[8];
		char sMontant[11];
		unsigned long long lMontant = 0;
		int iIdx;

		if (bPremiere && strncmp(sTexte, "\xEF\xBB\xBF", 3) == 0)
		{
			sTexte += 3;
		}
		bPremiere = 0;
		if (EstBlanche(sTexte))
		{
			continue;
		}
		ExtraitChamp(sTexte, 10, 7, sCle);
		ExtraitChamp(sTexte, 17, 10, sMontant);
		for (i = 0; i < 10; i++)
		{
			lMontant = lMontant * 10 + ((sMontant[i] >= '0' && sMontant[i] <= '9') ? (unsigned)(sMontant[i] - '0') : 0);
		}
		{
			char sCleRognee[8];
			strcpy(sCleRognee, sCle);
			Rogne(sCleRognee);
			if (!ChercheTable(&OIndex, sCleRognee, &iIdx))
			{
				if (lNbFact == lCapFact)
				{
					size_t lCap = lCapFact ? lCapFact * 2 : 256;
					TFacture* tNouv = realloc(tFact, lCap * sizeof(TFacture));
					if (tNouv == NULL)
					{
						iRet = 1;
						break;
					}
					tFact = tNouv;
					lCapFact = lCap;
				}
				iIdx = (int)lNbFact++;
				strcpy(tFact[iIdx].sRss, sCle);
				tFact[iIdx].lNbEnr = 0;
				tFact[iIdx].lMontant = 0;
				if (!AjouteTable(&OIndex, sCleRognee, iIdx))
				{
					iRet = 1;
					break;
				}
			}
		}
		tFact[iIdx].lNbEnr++;
		tFact[iIdx].lMontant += lMontant;
	}
	fclose(ficEnt);
	LibereLigne(&OLigne);
	LibereTable(&OIndex);
	if (iRet == 0)
	{
		ficSor = OuvreDans(sDrep, sFicFactTemp, "wb");
		if (ficSor == NULL)
		{
			iRet = 2;
		}
		else
		{
			for (i = 0; i < lNbFact; i++)
			{
				fprintf(ficSor, "%s%04ld%010llu\r\n", tFact[i].sRss, tFact[i].lNbEnr, tFact[i].lMontant);
			}
			if (ferror(ficSor))
			{
				iRet = 2;
			}
			if (fclose(ficSor) != 0)
			{
				iRet = 2;
			}
		}
	}
	free(tFact);
	return iRet;
}
