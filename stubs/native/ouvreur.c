/*
 * Stand-in (remplaçant) de l'association « ouvrir » du bureau Windows, que le programme utilise par
 * Process.Start(document). Mono 6.8 exécute le document lui-même et, le fichier n'étant pas
 * exécutable, échoue sans jamais passer à l'ouvreur du bureau (xdg-open). Préchargée
 * (LD_PRELOAD) dans mono par la commande de démarrage et celle des tests, cette bibliothèque
 * laisse passer le test d'exécution d'un fichier ordinaire lisible, puis remplace son
 * exécution par celle de l'ouvreur trouvé dans le PATH (stubs/bin/xdg-open), avec le document.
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

__attribute__((visibility("default"))) int access(const char *chemin, int mode)
{
	int (*vrai_access)(const char *, int) = (int (*)(const char *, int))dlsym(RTLD_NEXT, "access");
	int iRet = vrai_access(chemin, mode);
	if (iRet != 0 && errno == EACCES && (mode & X_OK) && est_document(chemin))
		return 0;
	return iRet;
}

__attribute__((visibility("default"))) int execve(const char *chemin, char *const argv[], char *const envp[])
{
	int (*vrai_execve)(const char *, char *const[], char *const[]) =
		(int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve");
	char *tArgs[3];
	char sOuvreur[4096];
	const char *sPath = getenv("PATH");
	vrai_execve(chemin, argv, envp);
	if ((errno != EACCES && errno != ENOEXEC) || !est_document(chemin) || sPath == NULL)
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
			tArgs[1] = (char *)chemin;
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
