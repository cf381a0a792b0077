/*
 * Stand-in (remplaçant) de kernel32.dll (Windows) pour Mono sous Linux : libkernel32.so.
 * Ce n'est pas la bibliothèque de Microsoft. Seules les deux fonctions de fichiers INI
 * utilisées par Ini.IniFile sont fournies :
 *   GetPrivateProfileString : lit une clé (section et clé sans casse, espaces rognés,
 *     valeur par défaut si fichier/section/clé absents, valeur coupée à size-1 octets) ;
 *   WritePrivateProfileString : crée le fichier, la section ou la clé, remplace la valeur,
 *     garde les autres lignes.
 * Mono (Linux) passe les chaînes LPStr en UTF-8 : section, clé et valeur sont converties
 * en Windows-1252 dans le fichier (fichier ANSI comme sous Windows) et la valeur lue est
 * rendue en UTF-8 (une valeur déjà en UTF-8 valide est rendue telle quelle).
 * Les '\' du chemin deviennent des '/'.
 * Ce source est aussi compilé dans merge.dll (écriture de inimagic.ini).
 */
#include <stdlib.h>
#include <string.h>
#include "commun.h"

/* Fichier INI chargé en mémoire : une entrée par ligne, sans fin de ligne */
typedef struct
{
	char* sContenu;
	char** tLigne;
	size_t lNb;
	int bCrLf;
	int bBom;
} TFicIni;

static const char* FIN_CRLF = "\r\n";
static const char* FIN_LF = "\n";

/* Caractères Unicode des octets 0x80 à 0x9F de Windows-1252 (0 : non défini) */
static const unsigned short T_CP1252[32] =
{
	0x20AC, 0, 0x201A, 0x0192, 0x201E, 0x2026, 0x2020, 0x2021, 0x02C6, 0x2030, 0x0160, 0x2039, 0x0152, 0, 0x017D, 0,
	0, 0x2018, 0x2019, 0x201C, 0x201D, 0x2022, 0x2013, 0x2014, 0x02DC, 0x2122, 0x0161, 0x203A, 0x0153, 0, 0x017E, 0x0178
};

/* Décode un caractère UTF-8 ; rend sa longueur (0 si la séquence est invalide) */
static size_t LitUtf8(const unsigned char* s, size_t lLg, unsigned long* plCode)
{
	size_t lNb, i;

	if (s[0] < 0x80)
	{
		*plCode = s[0];
		return 1;
	}
	if (s[0] >= 0xC2 && s[0] <= 0xDF)
	{
		lNb = 2;
		*plCode = s[0] & 0x1F;
	}
	else if (s[0] >= 0xE0 && s[0] <= 0xEF)
	{
		lNb = 3;
		*plCode = s[0] & 0x0F;
	}
	else if (s[0] >= 0xF0 && s[0] <= 0xF4)
	{
		lNb = 4;
		*plCode = s[0] & 0x07;
	}
	else
	{
		return 0;
	}
	if (lNb > lLg)
	{
		return 0;
	}
	for (i = 1; i < lNb; i++)
	{
		if ((s[i] & 0xC0) != 0x80)
		{
			return 0;
		}
		*plCode = (*plCode << 6) | (s[i] & 0x3F);
	}
	if ((lNb == 3 && *plCode < 0x800) || (lNb == 4 && (*plCode < 0x10000 || *plCode > 0x10FFFF)))
	{
		return 0;
	}
	return lNb;
}

/* Vrai si le morceau contient de l'UTF-8 valide non ASCII */
static int EstUtf8(const char* sTexte, size_t lLg)
{
	size_t i = 0;
	size_t lNb;
	unsigned long lCode;
	int bNonAscii = 0;

	while (i < lLg)
	{
		lNb = LitUtf8((const unsigned char*)sTexte + i, lLg - i, &lCode);
		if (lNb == 0)
		{
			return 0;
		}
		bNonAscii |= (lNb > 1);
		i += lNb;
	}
	return bNonAscii;
}

/* Chaîne reçue de Mono (UTF-8) vers Windows-1252 ('?' si absent) ; autre chose : copiée */
static char* VersAnsi(const char* sTexte)
{
	size_t lLg = strlen(sTexte);
	char* sRes = malloc(lLg + 1);
	size_t i = 0, j = 0, k;
	unsigned long lCode;

	if (sRes == NULL || !EstUtf8(sTexte, lLg))
	{
		return sRes ? strcpy(sRes, sTexte) : NULL;
	}
	while (i < lLg)
	{
		i += LitUtf8((const unsigned char*)sTexte + i, lLg - i, &lCode);
		if (lCode >= 0xA0 && lCode <= 0xFF)
		{
			sRes[j] = (char)lCode;
		}
		else if (lCode < 0x80)
		{
			sRes[j] = (char)lCode;
		}
		else
		{
			sRes[j] = '?';
			for (k = 0; k < 32; k++)
			{
				if (T_CP1252[k] == lCode || (T_CP1252[k] == 0 && lCode == 0x80 + k))
				{
					sRes[j] = (char)(0x80 + k);
				}
			}
		}
		j++;
	}
	sRes[j] = '\0';
	return sRes;
}

/* Valeur du fichier vers UTF-8 dans sRet (au plus iTaille-1 octets, sans couper un caractère) */
static size_t CopieUtf8(const char* sVal, size_t lLg, char* sRet, int iTaille)
{
	size_t lMax = (size_t)iTaille - 1;
	size_t i, j = 0;

	if (EstUtf8(sVal, lLg))
	{
		/* Déjà en UTF-8 : coupé avant le premier caractère qui dépasse */
		unsigned long lCode;
		size_t lNb;
		for (i = 0; i < lLg; i += lNb)
		{
			lNb = LitUtf8((const unsigned char*)sVal + i, lLg - i, &lCode);
			if (j + lNb > lMax)
			{
				break;
			}
			memcpy(sRet + j, sVal + i, lNb);
			j += lNb;
		}
		return j;
	}
	for (i = 0; i < lLg; i++)
	{
		unsigned char c = (unsigned char)sVal[i];
		unsigned long lCode = c;
		if (c >= 0x80 && c <= 0x9F && T_CP1252[c - 0x80] != 0)
		{
			lCode = T_CP1252[c - 0x80];
		}
		if (lCode < 0x80)
		{
			if (j + 1 > lMax)
			{
				break;
			}
			sRet[j++] = (char)lCode;
		}
		else if (lCode < 0x800)
		{
			if (j + 2 > lMax)
			{
				break;
			}
			sRet[j++] = (char)(0xC0 | (lCode >> 6));
			sRet[j++] = (char)(0x80 | (lCode & 0x3F));
		}
		else
		{
			if (j + 3 > lMax)
			{
				break;
			}
			sRet[j++] = (char)(0xE0 | (lCode >> 12));
			sRet[j++] = (char)(0x80 | ((lCode >> 6) & 0x3F));
			sRet[j++] = (char)(0x80 | (lCode & 0x3F));
		}
	}
	return j;
}

static int MinusAscii(int iCar)
{
	return (iCar >= 'A' && iCar <= 'Z') ? iCar - 'A' + 'a' : iCar;
}

/* Rogne (espaces, tabulations) un morceau de chaîne donné par début et longueur */
static void Borne(const char** psDeb, size_t* plLg)
{
	while (*plLg > 0 && ((*psDeb)[0] == ' ' || (*psDeb)[0] == '\t'))
	{
		(*psDeb)++;
		(*plLg)--;
	}
	while (*plLg > 0 && ((*psDeb)[*plLg - 1] == ' ' || (*psDeb)[*plLg - 1] == '\t'))
	{
		(*plLg)--;
	}
}

/* Compare un nom lu dans le fichier au nom demandé (rogné), sans tenir compte de la casse */
static int MemeNom(const char* sNom, size_t lLgNom, const char* sDemande)
{
	size_t lLgDem = strlen(sDemande);
	size_t i;

	Borne(&sDemande, &lLgDem);
	if (lLgNom != lLgDem)
	{
		return 0;
	}
	for (i = 0; i < lLgNom; i++)
	{
		if (MinusAscii((unsigned char)sNom[i]) != MinusAscii((unsigned char)sDemande[i]))
		{
			return 0;
		}
	}
	return 1;
}

/* "[nom]" : rend le nom rogné */
static int EstSection(const char* sLigne, const char** psNom, size_t* plLg)
{
	const char* sFin;

	while (*sLigne == ' ' || *sLigne == '\t')
	{
		sLigne++;
	}
	if (*sLigne != '[')
	{
		return 0;
	}
	sLigne++;
	sFin = strchr(sLigne, ']');
	*psNom = sLigne;
	*plLg = sFin ? (size_t)(sFin - sLigne) : strlen(sLigne);
	Borne(psNom, plLg);
	return 1;
}

/* "cle=valeur" (hors commentaire ';') : rend clé et valeur rognées */
static int EstCle(const char* sLigne, const char** psNom, size_t* plLgNom, const char** psVal, size_t* plLgVal)
{
	const char* sEgal;

	while (*sLigne == ' ' || *sLigne == '\t')
	{
		sLigne++;
	}
	if (*sLigne == ';' || *sLigne == '[')
	{
		return 0;
	}
	sEgal = strchr(sLigne, '=');
	if (sEgal == NULL)
	{
		return 0;
	}
	*psNom = sLigne;
	*plLgNom = (size_t)(sEgal - sLigne);
	Borne(psNom, plLgNom);
	*psVal = sEgal + 1;
	*plLgVal = strlen(sEgal + 1);
	Borne(psVal, plLgVal);
	return 1;
}

/* Charge le fichier ; 0 s'il ne peut être lu (OIni est alors vide) */
static int ChargeIni(const char* sChemin, TFicIni* pIni)
{
	FILE* fic;
	size_t lTaille = 0;
	size_t lCap = 4096;
	size_t lLu;
	size_t i;
	char* p;

	memset(pIni, 0, sizeof(*pIni));
	pIni->bCrLf = 1;
	fic = fopen(sChemin, "rb");
	if (fic == NULL)
	{
		return 0;
	}
	pIni->sContenu = malloc(lCap);
	while (pIni->sContenu != NULL && (lLu = fread(pIni->sContenu + lTaille, 1, lCap - lTaille - 1, fic)) > 0)
	{
		lTaille += lLu;
		if (lTaille + 1 >= lCap)
		{
			char* sNouv = realloc(pIni->sContenu, lCap * 2);
			if (sNouv == NULL)
			{
				free(pIni->sContenu);
				pIni->sContenu = NULL;
				break;
			}
			pIni->sContenu = sNouv;
			lCap *= 2;
		}
	}
	fclose(fic);
	if (pIni->sContenu == NULL)
	{
		return 0;
	}
	pIni->sContenu[lTaille] = '\0';
	p = pIni->sContenu;
	if (lTaille >= 3 && memcmp(p, "\xEF\xBB\xBF", 3) == 0)
	{
		pIni->bBom = 1;
		p += 3;
	}
	/* Fin de ligne du fichier existant : celle de la première ligne */
	{
		char* sLf = strchr(p, '\n');
		if (sLf != NULL)
		{
			pIni->bCrLf = (sLf > p && sLf[-1] == '\r');
		}
	}
	pIni->tLigne = malloc((lTaille + 1) * sizeof(char*));
	if (pIni->tLigne == NULL)
	{
		free(pIni->sContenu);
		pIni->sContenu = NULL;
		return 0;
	}
	while (*p)
	{
		char* sLf = strchr(p, '\n');
		pIni->tLigne[pIni->lNb++] = p;
		if (sLf == NULL)
		{
			sLf = p + strlen(p);
		}
		else
		{
			*sLf++ = '\0';
		}
		for (i = strlen(p); i > 0 && p[i - 1] == '\r'; i--)
		{
			p[i - 1] = '\0';
		}
		p = sLf;
	}
	return 1;
}

static void LibereIni(TFicIni* pIni)
{
	free(pIni->tLigne);
	free(pIni->sContenu);
	memset(pIni, 0, sizeof(*pIni));
}

static long TrouveSection(const TFicIni* pIni, const char* sSection)
{
	size_t i;
	const char* sNom;
	size_t lLg;

	for (i = 0; i < pIni->lNb; i++)
	{
		if (EstSection(pIni->tLigne[i], &sNom, &lLg) && MemeNom(sNom, lLg, sSection))
		{
			return (long)i;
		}
	}
	return -1;
}

/* Indice de la ligne qui suit la section (en-tête suivant ou fin de fichier) */
static long FinSection(const TFicIni* pIni, long iSect)
{
	size_t i;
	const char* sNom;
	size_t lLg;

	for (i = (size_t)iSect + 1; i < pIni->lNb; i++)
	{
		if (EstSection(pIni->tLigne[i], &sNom, &lLg))
		{
			break;
		}
	}
	return (long)i;
}

static long TrouveCle(const TFicIni* pIni, long iSect, long iFin, const char* sCle, const char** psVal, size_t* plLgVal)
{
	long i;
	const char* sNom;
	size_t lLgNom;

	for (i = iSect + 1; i < iFin; i++)
	{
		if (EstCle(pIni->tLigne[i], &sNom, &lLgNom, psVal, plLgVal) && MemeNom(sNom, lLgNom, sCle))
		{
			return i;
		}
	}
	return -1;
}

EXPORTE int GetPrivateProfileString(const char* sSection, const char* sCle, const char* sDefaut, char* sRet, int iTaille, const char* sFichier)
{
	const char* sVal = sDefaut ? sDefaut : "";
	size_t lLgVal = strlen(sVal);
	TFicIni OIni;
	char* sChemin = NULL;
	char* sSecA = NULL;
	char* sCleA = NULL;
	size_t lNb;

	if (sRet == NULL || iTaille <= 0)
	{
		return 0;
	}
	memset(&OIni, 0, sizeof(OIni));
	if (sSection != NULL && sCle != NULL && sFichier != NULL)
	{
		sChemin = CheminUnix(sFichier);
		sSecA = VersAnsi(sSection);
		sCleA = VersAnsi(sCle);
		if (sChemin != NULL && sSecA != NULL && sCleA != NULL && ChargeIni(sChemin, &OIni))
		{
			long iSect = TrouveSection(&OIni, sSecA);
			if (iSect >= 0)
			{
				const char* sLu;
				size_t lLgLu;
				if (TrouveCle(&OIni, iSect, FinSection(&OIni, iSect), sCleA, &sLu, &lLgLu) >= 0)
				{
					sVal = sLu;
					lLgVal = lLgLu;
				}
			}
		}
	}
	lNb = CopieUtf8(sVal, lLgVal, sRet, iTaille);
	sRet[lNb] = '\0';
	LibereIni(&OIni);
	free(sChemin);
	free(sSecA);
	free(sCleA);
	return (int)lNb;
}

/* Réécrit le fichier avec la modification demandée (noms et valeur déjà en Windows-1252) */
static long EcritIni(const char* sChemin, const char* sSection, const char* sCle, const char* sValeur)
{
	TFicIni OIni;
	long iSect, iFin = -1, iCle = -1, iInsere = -1;
	const char* sFinLigne;
	const char* sVal;
	size_t lLgVal;
	FILE* fic;
	size_t i;
	int bOk;

	ChargeIni(sChemin, &OIni);
	iSect = TrouveSection(&OIni, sSection);
	if (iSect >= 0)
	{
		iFin = FinSection(&OIni, iSect);
		iCle = TrouveCle(&OIni, iSect, iFin, sCle, &sVal, &lLgVal);
	}
	if (iSect >= 0 && iCle < 0)
	{
		/* Nouvelle clé : après la dernière ligne non blanche de la section */
		for (iInsere = iFin - 1; iInsere > iSect && EstBlanche(OIni.tLigne[iInsere]); iInsere--)
		{
		}
	}
	fic = fopen(sChemin, "wb");
	if (fic == NULL)
	{
		LibereIni(&OIni);
		return 0;
	}
	sFinLigne = OIni.bCrLf ? FIN_CRLF : FIN_LF;
	if (OIni.bBom)
	{
		fputs("\xEF\xBB\xBF", fic);
	}
	for (i = 0; i < OIni.lNb; i++)
	{
		if ((long)i == iCle)
		{
			fprintf(fic, "%s=%s%s", sCle, sValeur, sFinLigne);
		}
		else
		{
			fprintf(fic, "%s%s", OIni.tLigne[i], sFinLigne);
		}
		if ((long)i == iInsere)
		{
			fprintf(fic, "%s=%s%s", sCle, sValeur, sFinLigne);
		}
	}
	if (iSect < 0)
	{
		fprintf(fic, "[%s]%s%s=%s%s", sSection, sFinLigne, sCle, sValeur, sFinLigne);
	}
	bOk = !ferror(fic);
	if (fclose(fic) != 0)
	{
		bOk = 0;
	}
	LibereIni(&OIni);
	return bOk ? 1 : 0;
}

EXPORTE long WritePrivateProfileString(const char* sSection, const char* sCle, const char* sValeur, const char* sFichier)
{
	char* sChemin;
	char* sSecA;
	char* sCleA;
	char* sValA;
	long lRet = 0;

	sChemin = CheminUnix(sFichier);
	sSecA = VersAnsi(sSection);
	sCleA = VersAnsi(sCle);
	sValA = VersAnsi(sValeur);
	if (sChemin != NULL && sSecA != NULL && sCleA != NULL && sValA != NULL)
	{
		lRet = EcritIni(sChemin, sSecA, sCleA, sValA);
	}
	free(sChemin);
	free(sSecA);
	free(sCleA);
	free(sValA);
	return lRet;
}
