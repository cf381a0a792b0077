/*
 * Stand-in (remplaçant) : outils communs aux bibliothèques natives de remplacement
 * (libkernel32.so, leclc.dll, merge.dll, merge2.dll, merge2b.dll).
 * Ce n'est pas le code des produits d'origine : simples fonctions C99 (libc seule)
 * pour lire des lignes de longueur quelconque, construire les chemins reçus du C#
 * (antislash -> slash) et indexer des chaînes (table de hachage).
 */
#ifndef COMMUN_H
#define COMMUN_H

#include <stdio.h>
#include <stddef.h>

/* Fonctions visibles depuis Mono ([DllImport]) ; tout le reste est masqué (-fvisibility=hidden) */
#define EXPORTE __attribute__((visibility("default")))

/* merge est déclarée StdCall côté C# : seul i386 fait la différence */
#if defined(__i386__)
#define APPEL_STDCALL __attribute__((stdcall))
#else
#define APPEL_STDCALL
#endif

/* Ligne lue (tampon réutilisé d'une lecture à l'autre) */
typedef struct
{
	char* sTexte;
	size_t lLg;
	size_t lCap;
} TLigne;

/* Table de hachage chaîne -> entier */
typedef struct
{
	char** tCle;
	int* tVal;
	size_t lCap;
	size_t lNb;
} TTable;

int LitLigne(FILE* fic, TLigne* pLigne);
void LibereLigne(TLigne* pLigne);
int EstBlanche(const char* sTexte);
char* CheminUnix(const char* sChemin);
char* CheminDans(const char* sDossier, const char* sFic);
FILE* OuvreDans(const char* sDossier, const char* sFic, const char* sMode);
int CopieLignes(const char* sDossier, const char* sFicEnt, const char* sFicSor, int bLigneVide);
void ExtraitChamp(const char* sLigne, size_t lDeb, size_t lLg, char* sRes);
void Rogne(char* sTexte);
void InitTable(TTable* pTable);
int ChercheTable(const TTable* pTable, const char* sCle, int* piVal);
int AjouteTable(TTable* pTable, const char* sCle, int iVal);
void LibereTable(TTable* pTable);

/* Écriture INI partagée avec merge.dll (définie dans kernel32.c) */
long WritePrivateProfileString(const char* sSection, const char* sCle, const char* sValeur, const char* sFichier);

#endif
