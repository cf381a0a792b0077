/*
 * Stand-in (remplaçant) de l'association « ouvrir » du bureau Windows, que le programme utilise par
 * Process.Start(document ou adresse). Mono 6.8 exécute le document lui-même et, le fichier n'étant
 * pas exécutable, échoue sans jamais passer à l'ouvreur du bureau (xdg-open) ; une adresse
 * (http:, https:, mailto:) est cherchée comme un programme, "<dossier>/<adresse>", dans le dossier
 * courant puis dans ceux du PATH. Préchargée (LD_PRELOAD) dans mono par la commande de démarrage
 * et celle des tests, cette bibliothèque laisse passer le test d'exécution d'un fichier ordinaire
 * lisible, et ceux d'existence et d'exécution d'une adresse (vue comme un fichier exécutable),
 * puis remplace son exécution par celle de l'ouvreur trouvé dans le PATH (stubs/bin/xdg-open),
 * avec le document ou l'adresse entière.
 * Ce n'est pas un composant de Windows ni du bureau.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <sys/stat.h>
#include <unistd.h>

/* Vrai pour un fichier ordinaire lisible sans droit d'exécution : un document */
static int est_document(const char *chemin)
{
	struct stat st;
	int (*vrai_access)(const char *, int) = (int (*)(const char *, int))dlsym(RTLD_NEXT, "access");
	if (stat(chemin, &st) != 0 || !S_ISREG(st.st_mode))
		return 0;
	if (st.st_mode & (S_IXUSR | S_IXGRP | S_IXOTH))
		return 0;
	return vrai_access(chemin, R_OK) == 0;
}

/* Adresse placée par Mono derrière un dossier ("<dossier>/http://...") : son début, sinon NULL */
static const char *adresse(const char *chemin)
{
	static const char *tsSchemas[] = { "/http:", "/https:", "/mailto:" };
	const char *sTrouve = NULL;
	size_t i;
	for (i = 0; i < sizeof(tsSchemas) / sizeof(tsSchemas[0]); i++)
	{
		const char *s = strstr(chemin, tsSchemas[i]);
		if (s != NULL && (sTrouve == NULL || s < sTrouve))
			sTrouve = s;
	}
	return (sTrouve == NULL) ? NULL : sTrouve + 1;
}

__attribute__((visibility("default"))) int access(const char *chemin, int mode)
{
	int (*vrai_access)(const char *, int) = (int (*)(const char *, int))dlsym(RTLD_NEXT, "access");
	int iRet = vrai_access(chemin, mode);
	if (iRet != 0 && (mode & X_OK) && ((errno == EACCES && est_document(chemin)) || adresse(chemin) != NULL))
		return 0;
	return iRet;
}

__attribute__((visibility("default"))) int stat(const char *chemin, struct stat *st)
{
	int (*vrai_stat)(const char *, struct stat *) = (int (*)(const char *, struct stat *))dlsym(RTLD_NEXT, "stat");
	int iRet = vrai_stat(chemin, st);
	if (iRet != 0 && adresse(chemin) != NULL)
	{
		memset(st, 0, sizeof(*st));
		st->st_mode = S_IFREG | S_IRWXU;
		return 0;
	}
	return iRet;
}

__attribute__((visibility("default"))) int execve(const char *chemin, char *const argv[], char *const envp[])
{
	int (*vrai_execve)(const char *, char *const[], char *const[]) =
		(int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve");
	char *tArgs[3];
	char sOuvreur[4096];
	const char *sPath = getenv("PATH");
	const char *sAdresse = adresse(chemin);
	if (sAdresse == NULL)
	{
		vrai_execve(chemin, argv, envp);
		if ((errno != EACCES && errno != ENOEXEC) || !est_document(chemin))
			return -1;
	}
	if (sPath == NULL)
		return -1;
	/* Recherche de l'ouvreur dans le PATH */
	while (*sPath)
	{
		size_t lg = strcspn(sPath, ":");
		if (lg > 0 && lg + 10 < sizeof(sOuvreur))
		{
			memcpy(sOuvreur, sPath, lg);
			strcpy(sOuvreur + lg, "/xdg-open");
			tArgs[0] = sOuvreur;
			tArgs[1] = (char *)((sAdresse == NULL) ? chemin : sAdresse);
			tArgs[2] = NULL;
			vrai_execve(sOuvreur, tArgs, envp);
		}
		sPath += lg;
		if (*sPath == ':')
			sPath++;
	}
	errno = ENOENT;
	return -1;
}
