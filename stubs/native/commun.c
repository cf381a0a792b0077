/*
 * Stand-in (remplaçant) : outils communs aux bibliothèques natives de remplacement
 * (libkernel32.so, leclc.dll, merge.dll, merge2.dll, merge2b.dll).
 * Ce n'est pas le code des produits d'origine. Lecture de lignes (LF ou CRLF),
 * chemins Windows venus du C# convertis en chemins Unix, table de hachage simple.
 */
#include <ctype.h>
#include <stdlib.h>
#include <string.h>
#include "commun.h"

/* Lit une ligne sans sa fin (LF, CRLF) ; 0 en fin de fichier */
int LitLigne(FILE* fic, TLigne* pLigne)
{
	int iCar;
	int bLu = 0;

	pLigne->lLg = 0;
	while ((iCar = getc(fic)) != EOF)
	{
		bLu = 1;
		if (iCar == '\n')
		{
			break;
		}
		if (pLigne->lLg + 1 >= pLigne->lCap)
		{
			size_t lCap = pLigne->lCap ? pLigne->lCap * 2 : 256;
			char* sNouv = realloc(pLigne->sTexte, lCap);
			if (sNouv == NULL)
			{
				return 0;
			}
			pLigne->sTexte = sNouv;
			pLigne->lCap = lCap;
		}
		pLigne->sTexte[pLigne->lLg++] = (char)iCar;
	}
	if (!bLu)
	{
		return 0;
	}
	if (pLigne->sTexte == NULL)
	{
		pLigne->sTexte = malloc(1);
		pLigne->lCap = pLigne->sTexte ? 1 : 0;
		if (pLigne->sTexte == NULL)
		{
			return 0;
		}
	}
	while (pLigne->lLg > 0 && pLigne->sTexte[pLigne->lLg - 1] == '\r')
	{
		pLigne->lLg--;
	}
	pLigne->sTexte[pLigne->lLg] = '\0';
	return 1;
}

void LibereLigne(TLigne* pLigne)
{
	free(pLigne->sTexte);
	pLigne->sTexte = NULL;
	pLigne->lLg = pLigne->lCap = 0;
}

/* Vrai si la chaîne ne contient que des espaces ou tabulations */
int EstBlanche(const char* sTexte)
{
	for (; *sTexte; sTexte++)
	{
		if (*sTexte != ' ' && *sTexte != '\t')
		{
			return 0;
		}
	}
	return 1;
}

/* Copie du chemin avec chaque '\' changé en '/' et sans lettre de lecteur, comme Mono traite
   le nom d'un programme qu'il lance : "C:\X" devient "/X" (à libérer par free) */
char* CheminUnix(const char* sChemin)
{
	char* sRes;
	char* p;

	if (sChemin == NULL)
	{
		return NULL;
	}
	sRes = malloc(strlen(sChemin) + 1);
	if (sRes == NULL)
	{
		return NULL;
	}
	strcpy(sRes, sChemin);
	for (p = sRes; *p; p++)
	{
		if (*p == '\\')
		{
			*p = '/';
		}
	}
	if (isalpha((unsigned char)sRes[0]) && sRes[1] == ':' && sRes[2] == '/')
	{
		memmove(sRes, sRes + 2, strlen(sRes + 2) + 1);
	}
	return sRes;
}

/* Dossier + fichier, avec un séparateur si le dossier n'en finit pas par un */
char* CheminDans(const char* sDossier, const char* sFic)
{
	size_t lLgDos = sDossier ? strlen(sDossier) : 0;
	size_t lLgFic = sFic ? strlen(sFic) : 0;
	char* sTout = malloc(lLgDos + lLgFic + 2);
	char* sRes;

	if (sTout == NULL)
	{
		return NULL;
	}
	sTout[0] = '\0';
	if (lLgDos > 0)
	{
		strcpy(sTout, sDossier);
		if (sDossier[lLgDos - 1] != '\\' && sDossier[lLgDos - 1] != '/')
		{
			strcat(sTout, "/");
		}
	}
	if (lLgFic > 0)
	{
		strcat(sTout, sFic);
	}
	sRes = CheminUnix(sTout);
	free(sTout);
	return sRes;
}

FILE* OuvreDans(const char* sDossier, const char* sFic, const char* sMode)
{
	char* sChemin = CheminDans(sDossier, sFic);
	FILE* fic;

	if (sChemin == NULL)
	{
		return NULL;
	}
	fic = fopen(sChemin, sMode);
	free(sChemin);
	return fic;
}

/* Champ de lLg caractères à partir de lDeb (0-based), complété par des espaces ; sRes doit faire lLg+1 */
void ExtraitChamp(const char* sLigne, size_t lDeb, size_t lLg, char* sRes)
{
	size_t lLgLigne = strlen(sLigne);
	size_t i;

	for (i = 0; i < lLg; i++)
	{
		sRes[i] = (lDeb + i < lLgLigne) ? sLigne[lDeb + i] : ' ';
	}
	sRes[lLg] = '\0';
}

/* Ôte espaces et tabulations aux deux bouts, sur place */
void Rogne(char* sTexte)
{
	size_t lDeb = 0;
	size_t lLg = strlen(sTexte);

	while (lLg > 0 && (sTexte[lLg - 1] == ' ' || sTexte[lLg - 1] == '\t'))
	{
		lLg--;
	}
	while (lDeb < lLg && (sTexte[lDeb] == ' ' || sTexte[lDeb] == '\t'))
	{
		lDeb++;
	}
	memmove(sTexte, sTexte + lDeb, lLg - lDeb);
	sTexte[lLg - lDeb] = '\0';
}

static size_t HacheCle(const char* sCle)
{
	size_t lHache = 2166136261u;

	for (; *sCle; sCle++)
	{
		lHache = (lHache ^ (unsigned char)*sCle) * 16777619u;
	}
	return lHache;
}

void InitTable(TTable* pTable)
{
	pTable->tCle = NULL;
	pTable->tVal = NULL;
	pTable->lCap = 0;
	pTable->lNb = 0;
}

int ChercheTable(const TTable* pTable, const char* sCle, int* piVal)
{
	size_t i;

	if (pTable->lCap == 0)
	{
		return 0;
	}
	for (i = HacheCle(sCle) % pTable->lCap; pTable->tCle[i] != NULL; i = (i + 1) % pTable->lCap)
	{
		if (strcmp(pTable->tCle[i], sCle) == 0)
		{
			if (piVal != NULL)
			{
				*piVal = pTable->tVal[i];
			}
			return 1;
		}
	}
	return 0;
}

/* Ajoute la clé si elle est absente (la première valeur est gardée) ; 0 si mémoire insuffisante */
int AjouteTable(TTable* pTable, const char* sCle, int iVal)
{
	size_t i;

	if (ChercheTable(pTable, sCle, NULL))
	{
		return 1;
	}
	if ((pTable->lNb + 1) * 2 > pTable->lCap)
	{
		TTable OAgrandie;
		OAgrandie.lCap = pTable->lCap ? pTable->lCap * 2 : 64;
		OAgrandie.lNb = 0;
		OAgrandie.tCle = calloc(OAgrandie.lCap, sizeof(char*));
		OAgrandie.tVal = calloc(OAgrandie.lCap, sizeof(int));
		if (OAgrandie.tCle == NULL || OAgrandie.tVal == NULL)
		{
			free(OAgrandie.tCle);
			free(OAgrandie.tVal);
			return 0;
		}
		for (i = 0; i < pTable->lCap; i++)
		{
			if (pTable->tCle[i] != NULL)
			{
				size_t j = HacheCle(pTable->tCle[i]) % OAgrandie.lCap;
				while (OAgrandie.tCle[j] != NULL)
				{
					j = (j + 1) % OAgrandie.lCap;
				}
				OAgrandie.tCle[j] = pTable->tCle[i];
				OAgrandie.tVal[j] = pTable->tVal[i];
				OAgrandie.lNb++;
			}
		}
		free(pTable->tCle);
		free(pTable->tVal);
		*pTable = OAgrandie;
	}
	i = HacheCle(sCle) % pTable->lCap;
	while (pTable->tCle[i] != NULL)
	{
		i = (i + 1) % pTable->lCap;
	}
	pTable->tCle[i] = malloc(strlen(sCle) + 1);
	if (pTable->tCle[i] == NULL)
	{
		return 0;
	}
	strcpy(pTable->tCle[i], sCle);
	pTable->tVal[i] = iVal;
	pTable->lNb++;
	return 1;
}

void LibereTable(TTable* pTable)
{
	size_t i;

	for (i = 0; i < pTable->lCap; i++)
	{
		free(pTable->tCle[i]);
	}
	free(pTable->tCle);
	free(pTable->tVal);
	InitTable(pTable);
}

/* Recopie ligne à ligne sDossier/sFicEnt dans sDossier/sFicSor (CR ôtés, fins de ligne CRLF),
   suivie d'une ligne vide si bLigneVide. Retour : 0 correct, 1 lecture impossible, 2 écriture impossible */
int CopieLignes(const char* sDossier, const char* sFicEnt, const char* sFicSor, int bLigneVide)
{
	FILE* ficEnt;
	FILE* ficSor;
	TLigne OLigne = { NULL, 0, 0 };
	int iRet = 0;

	ficEnt = OuvreDans(sDossier, sFicEnt, "rb");
	if (ficEnt == NULL)
	{
		return 1;
	}
	ficSor = OuvreDans(sDossier, sFicSor, "wb");
	if (ficSor == NULL)
	{
		fclose(ficEnt);
		return 2;
	}
	while (LitLigne(ficEnt, &OLigne))
	{
		fprintf(ficSor, "%s\r\n", OLigne.sTexte);
	}
	if (bLigneVide)
	{
		fputs("\r\n", ficSor);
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
