/*
 * Stand-in (remplaçant) de merge.dll (étape 2 du couplage séjours / factures).
 * Ce n'est pas la DLL d'origine. Elle :
 *   - lit la clé FOIN (première ligne du fichier disquette "A:\IMAGE", sinon "A:/IMAGE",
 *     relatifs au dossier courant) et écrit [MAGIC] PBINI = "0" (lue) ou "1" dans
 *     drep/inimagic.ini ; sans clé, rend 0 sans rien produire d'autre ;
 *   - couple les séjours de drep/ficrsaptemp (rsap.$$$, 1re ligne = en-tête ignoré ;
 *     1-7 N° RSS, 8-15 date de naissance, 16 sexe, 17-47 RSA) aux factures de
 *     drep/ficfacttemp (fact.$$$ de leclc) par N° RSS ;
 *   - écrit dans drep : ficrsa (rsa.sor), chainage.sor (n° de ligne sur 10 + clé anonyme
 *     FNV-1a 64 bits de clé FOIN + date de naissance + sexe, 16 hexa majuscules),
 *     ficfact (fact.sor, N° RSS remplacé par le n° de ligne sur 10), rsfa.$$$ (RSF de
 *     drep/rsf_tt.txt des séjours couplés, N° RSS remplacé par le n° de ligne sur 7),
 *     lsterrfact.txt (factures sans séjour), merge.res (compteurs, Windows-1252) et
 *     merge.err (une ligne par anomalie).
 * Retour : 1 lecture/écriture impossible, 4 les deux sortes d'anomalies, 2 séjours sans
 * facture seulement, 3 factures sans séjour seulement, 0 sinon.
 */
#include <stdlib.h>
#include <string.h>
#include "commun.h"

/* Lignes non blanches d'un fichier (en-tête éventuellement sauté, BOM UTF-8 ôté) */
static char** LitLignes(FILE* fic, int bSauteEntete, size_t* plNb)
{
	TLigne OLigne = { NULL, 0, 0 };
	char** tLigne = NULL;
	size_t lCap = 0;
	int bPremiere = 1;

	*plNb = 0;
	while (LitLigne(fic, &OLigne))
	{
		char* sTexte = OLigne.sTexte;
		if (bPremiere)
		{
			bPremiere = 0;
			if (bSauteEntete)
			{
				continue;
			}
			if (strncmp(sTexte, "\xEF\xBB\xBF", 3) == 0)
			{
				sTexte += 3;
			}
		}
		if (EstBlanche(sTexte))
		{
			continue;
		}
		if (*plNb == lCap)
		{
			size_t lNouvCap = lCap ? lCap * 2 : 256;
			char** tNouv = realloc(tLigne, lNouvCap * sizeof(char*));
			if (tNouv == NULL)
			{
				break;
			}
			tLigne = tNouv;
			lCap = lNouvCap;
		}
		tLigne[*plNb] = malloc(strlen(sTexte) + 1);
		if (tLigne[*plNb] == NULL)
		{
			break;
		}
		strcpy(tLigne[(*plNb)++], sTexte);
	}
	LibereLigne(&OLigne);
	if (tLigne == NULL)
	{
		tLigne = malloc(sizeof(char*));
	}
	return tLigne;
}

static void LibereLignes(char** tLigne, size_t lNb)
{
	size_t i;

	if (tLigne == NULL)
	{
		return;
	}
	for (i = 0; i < lNb; i++)
	{
		free(tLigne[i]);
	}
	free(tLigne);
}

/* N° RSS rogné, pris en lDeb sur 7 caractères */
static void CleRss(const char* sLigne, size_t lDeb, char* sCle)
{
	ExtraitChamp(sLigne, lDeb, 7, sCle);
	Rogne(sCle);
}

/* Clé FOIN : première ligne rognée du fichier disquette ; NULL si absente ou vide */
static char* LitCleFoin(void)
{
	FILE* fic = fopen("A:\\IMAGE", "rb");
	TLigne OLigne = { NULL, 0, 0 };
	char* sCle = NULL;

	if (fic == NULL)
	{
		fic = fopen("A:/IMAGE", "rb");
	}
	if (fic == NULL)
	{
		return NULL;
	}
	if (LitLigne(fic, &OLigne))
	{
		char* sTexte = OLigne.sTexte;
		if (strncmp(sTexte, "\xEF\xBB\xBF", 3) == 0)
		{
			sTexte += 3;
		}
		Rogne(sTexte);
		if (*sTexte)
		{
			sCle = malloc(strlen(sTexte) + 1);
			if (sCle != NULL)
			{
				strcpy(sCle, sTexte);
			}
		}
	}
	fclose(fic);
	LibereLigne(&OLigne);
	return sCle;
}

/* FNV-1a 64 bits, poursuivi sur lLg octets */
static unsigned long long Fnv1a(unsigned long long lHache, const char* sTexte, size_t lLg)
{
	size_t i;

	for (i = 0; i < lLg; i++)
	{
		lHache ^= (unsigned char)sTexte[i];
		lHache *= 1099511628211ULL;
	}
	return lHache;
}

static int FermeSortie(FILE* fic, int bOk)
{
	if (fic == NULL)
	{
		return 0;
	}
	if (ferror(fic))
	{
		bOk = 0;
	}
	if (fclose(fic) != 0)
	{
		bOk = 0;
	}
	return bOk;
}

EXPORTE int APPEL_STDCALL merge(const char* sDrep, const char* sFicRsapTemp, const char* sFicFactTemp, const char* sFicRsa, const char* sFicFact)
{
	char* sCleFoin;
	char* sFicIni;
	FILE* ficEnt;
	FILE* tSortie[7] = { NULL, NULL, NULL, NULL, NULL, NULL, NULL };
	const char* tNomSortie[7];
	FILE *swRsa, *swChainage, *swFact, *swRsfa, *swLstErr, *swRes, *swErr;
	char** tSejour = NULL;
	char** tFacture = NULL;
	size_t lNbSejour = 0, lNbFacture = 0;
	long lNbCouple = 0, lNbSejSansFact = 0, lNbFactSansSej = 0;
	TTable OFactures, OCouples;
	char sCle[8];
	size_t i;
	int iIdx;
	int bOk = 1;
	int iRet;

	/* Clé FOIN et indicateur de lecture de la disquette */
	sCleFoin = LitCleFoin();
	sFicIni = CheminDans(sDrep, "inimagic.ini");
	if (sFicIni != NULL)
	{
		WritePrivateProfileString("MAGIC", "PBINI", sCleFoin ? "0" : "1", sFicIni);
		free(sFicIni);
	}
	if (sCleFoin == NULL)
	{
		return 0;
	}

	/* Séjours et factures */
	ficEnt = OuvreDans(sDrep, sFicRsapTemp, "rb");
	if (ficEnt == NULL)
	{
		free(sCleFoin);
		return 1;
	}
	tSejour = LitLignes(ficEnt, 1, &lNbSejour);
	fclose(ficEnt);
	ficEnt = OuvreDans(sDrep, sFicFactTemp, "rb");
	if (ficEnt == NULL || tSejour == NULL)
	{
		if (ficEnt != NULL)
		{
			fclose(ficEnt);
		}
		LibereLignes(tSejour, lNbSejour);
		free(sCleFoin);
		return 1;
	}
	tFacture = LitLignes(ficEnt, 0, &lNbFacture);
	fclose(ficEnt);
	if (tFacture == NULL)
	{
		LibereLignes(tSejour, lNbSejour);
		free(sCleFoin);
		return 1;
	}

	/* Sorties */
	tNomSortie[0] = sFicRsa;
	tNomSortie[1] = "chainage.sor";
	tNomSortie[2] = sFicFact;
	tNomSortie[3] = "rsfa.$$$";
	tNomSortie[4] = "lsterrfact.txt";
	tNomSortie[5] = "merge.res";
	tNomSortie[6] = "merge.err";
	for (i = 0; i < 7 && bOk; i++)
	{
		tSortie[i] = OuvreDans(sDrep, tNomSortie[i], "wb");
		bOk = (tSortie[i] != NULL);
	}
	swRsa = tSortie[0];
	swChainage = tSortie[1];
	swFact = tSortie[2];
	swRsfa = tSortie[3];
	swLstErr = tSortie[4];
	swRes = tSortie[5];
	swErr = tSortie[6];

	InitTable(&OFactures);
	InitTable(&OCouples);
	for (i = 0; i < lNbFacture && bOk; i++)
	{
		CleRss(tFacture[i], 0, sCle);
		bOk = AjouteTable(&OFactures, sCle, (int)i);
	}

	/* Séjours : couplés dans l'ordre du fichier, sinon anomalie */
	for (i = 0; i < lNbSejour && bOk; i++)
	{
		const char* sSej = tSejour[i];
		CleRss(sSej, 0, sCle);
		if (ChercheTable(&OFactures, sCle, &iIdx))
		{
			char sRsa[32];
			char sNaiss[9];
			char sSexe[2];
			unsigned long long lHache = 14695981039346656037ULL;
			size_t lLgSej = strlen(sSej);

			lNbCouple++;
			bOk = AjouteTable(&OCouples, sCle, (int)lNbCouple);
			/* RSA proprement dit : caractères 17 à 47 */
			sRsa[0] = '\0';
			if (lLgSej > 16)
			{
				strncat(sRsa, sSej + 16, 31);
			}
			fprintf(swRsa, "%s\r\n", sRsa);
			ExtraitChamp(sSej, 7, 8, sNaiss);
			ExtraitChamp(sSej, 15, 1, sSexe);
			lHache = Fnv1a(lHache, sCleFoin, strlen(sCleFoin));
			lHache = Fnv1a(lHache, sNaiss, 8);
			lHache = Fnv1a(lHache, sSexe, 1);
			fprintf(swChainage, "%010ld%016llX\r\n", lNbCouple, lHache);
			fprintf(swFact, "%010ld%s\r\n", lNbCouple, strlen(tFacture[iIdx]) > 7 ? tFacture[iIdx] + 7 : "");
		}
		else
		{
			lNbSejSansFact++;
			fprintf(swErr, "SEJOUR SANS FACTURE;%s\r\n", sCle);
		}
	}

	/* Factures sans séjour */
	for (i = 0; i < lNbFacture && bOk; i++)
	{
		CleRss(tFacture[i], 0, sCle);
		if (!ChercheTable(&OCouples, sCle, NULL))
		{
			lNbFactSansSej++;
			fprintf(swLstErr, "%s\r\n", tFacture[i]);
			fprintf(swErr, "FACTURE SANS SEJOUR;%s\r\n", sCle);
		}
	}

	/* RSF des séjours couplés, N° RSS remplacé par le numéro de ligne du RSA */
	if (bOk)
	{
		ficEnt = OuvreDans(sDrep, "rsf_tt.txt", "rb");
		if (ficEnt != NULL)
		{
			char** tRsf;
			size_t lNbRsf;
			tRsf = LitLignes(ficEnt, 0, &lNbRsf);
			fclose(ficEnt);
			for (i = 0; tRsf != NULL && i < lNbRsf; i++)
			{
				CleRss(tRsf[i], 10, sCle);
				if (ChercheTable(&OCouples, sCle, &iIdx))
				{
					char sDebut[11];
					ExtraitChamp(tRsf[i], 0, 10, sDebut);
					fprintf(swRsfa, "%s%07d%s\r\n", sDebut, iIdx, strlen(tRsf[i]) > 17 ? tRsf[i] + 17 : "");
				}
			}
			LibereLignes(tRsf, lNbRsf);
		}
	}

	if (bOk)
	{
		fprintf(swRes, "S\xe9jours lus : %lu\r\n", (unsigned long)lNbSejour);
		fprintf(swRes, "Factures lues : %lu\r\n", (unsigned long)lNbFacture);
		fprintf(swRes, "S\xe9jours coupl\xe9s : %ld\r\n", lNbCouple);
		fprintf(swRes, "S\xe9jours sans facture : %ld\r\n", lNbSejSansFact);
		fprintf(swRes, "Factures sans s\xe9jour : %ld\r\n", lNbFactSansSej);
	}
	for (i = 0; i < 7; i++)
	{
		bOk = FermeSortie(tSortie[i], bOk);
	}
	LibereTable(&OFactures);
	LibereTable(&OCouples);
	LibereLignes(tSejour, lNbSejour);
	LibereLignes(tFacture, lNbFacture);
	free(sCleFoin);

	if (!bOk)
	{
		iRet = 1;
	}
	else if (lNbSejSansFact > 0 && lNbFactSansSej > 0)
	{
		iRet = 4;
	}
	else if (lNbSejSansFact > 0)
	{
		iRet = 2;
	}
	else if (lNbFactSansSej > 0)
	{
		iRet = 3;
	}
	else
	{
		iRet = 0;
	}
	return iRet;
}
