// Stand-in (remplaçant) de la DLL de groupage GENRSA (classe GENRSA1.AppelDllExternes) :
// ce n'est pas le produit réel et il ne regroupe pas. Il relit le RSS groupé tel qu'il est
// (le GHM déjà présent sur chaque RUM), rassemble les RUM consécutifs de même N° de RSS en
// séjours et écrit pour chaque séjour :
//   - une ligne de RSA simplifiée de 47 caractères (rsap1.$$$) ;
//   - une ligne du fichier de correspondance TRA de 51 caractères ;
//   - une ligne dans le fichier des différences de groupage quand ses RUM n'ont pas le même GHM ;
// puis un court compte rendu en français (recopié dans un rapport XML).
// Codes retour : 0 traitement fait, 1 RSS illisible, 2 fichier des UM absent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Remplacants;

namespace GENRSA1
{
	public class AppelDllExternes
	{
		// Longueur minimale d'une ligne RUM (les lignes plus courtes sont ignorées : en-tête, lignes vides)
		private const int LG_MIN_RUM = 143;

		/**********************************************************************/
		/* Point d'entrée appelé par EtapTrait.AppGenrsap                     */
		/**********************************************************************/
		// sDirTables, iMode et iOption ne servent pas : pas de tables de groupage dans ce remplaçant.
		public static int goGenrsa(string sFicRss, string sFicRsa, int iMode, string sFicDiff, string sFicLog, string sDirTables, string sFicUm, int iOption, string sVersion, string sFicTra)
		{
			StreamReader srRss = null;
			try
			{
				srRss = new StreamReader(CheminWindows.Local(sFicRss), Encoding.Default);
			}
			catch
			{
				EcritLogErreur(sFicLog, "Impossible d'ouvrir le fichier RSS groupé : " + sFicRss);
				return 1;
			}
			try
			{
				if (sFicUm == null || !File.Exists(CheminWindows.Local(sFicUm)))
				{
					EcritLogErreur(sFicLog, "Fichier des unités médicales absent : " + sFicUm);
					return 2;
				}
				int iNbUm = Fichier.CompteLignes(CheminWindows.Local(sFicUm));
				return Traite(srRss, sFicRss, sFicRsa, sFicDiff, sFicLog, sFicTra, sVersion, iNbUm);
			}
			finally
			{
				srRss.Close();
			}
		}

		/**********************************************************************/
		/* Lecture du RSS, découpage en séjours et écriture des sorties       */
		/**********************************************************************/
		private static int Traite(StreamReader srRss, string sFicRss, string sFicRsa, string sFicDiff, string sFicLog, string sFicTra, string sVersion, int iNbUm)
		{
			StreamWriter swRsa = new StreamWriter(CheminWindows.Local(sFicRsa), false, Encoding.Default);
			StreamWriter swTra = new StreamWriter(CheminWindows.Local(sFicTra), false, Encoding.Default);
			StreamWriter swDiff = new StreamWriter(CheminWindows.Local(sFicDiff), false, Encoding.Default);
			long lNbLignes = 0, lNbRum = 0, lNbSej = 0, lNbDiff = 0, lNbIgnorees = 0, lNbDatesErr = 0;
			bool bEnTete = false;
			try
			{
				List<string> lstRum = new List<string>();
				string sNumRssCur = null;
				string sLigne;
				while ((sLigne = srRss.ReadLine()) != null)
				{
					lNbLignes++;
					if (sLigne.Length < LG_MIN_RUM)
					{
						// En-tête (57 à 59 caractères en première ligne), ligne vide ou ligne trop courte
						if (lNbLignes == 1 && sLigne.Trim().Length >= 57 && sLigne.Trim().Length <= 59)
							bEnTete = true;
						else if (sLigne.Trim().Length > 0)
							lNbIgnorees++;
						continue;
					}
					lNbRum++;
					string sNumRss = sLigne.Substring(27, 7).Trim();
					if (sNumRssCur != null && sNumRss != sNumRssCur)
					{
						lNbSej++;
						if (EcritSejour(lstRum, lNbSej, swRsa, swTra, swDiff, ref lNbDiff))
							lNbDatesErr++;
						lstRum.Clear();
					}
					sNumRssCur = sNumRss;
					lstRum.Add(sLigne);
				}
				if (lstRum.Count > 0)
				{
					lNbSej++;
					if (EcritSejour(lstRum, lNbSej, swRsa, swTra, swDiff, ref lNbDiff))
						lNbDatesErr++;
				}
			}
			finally
			{
				swRsa.Close();
				swTra.Close();
				swDiff.Close();
			}

			StreamWriter swLog = new StreamWriter(CheminWindows.Local(sFicLog), false, Encoding.Default);
			try
			{
				swLog.WriteLine("Compte rendu du groupage (remplaçant de GENRSA, version " + sVersion + ")");
				swLog.WriteLine("Les GHM du fichier RSS groupé sont repris tels quels, sans regroupement.");
				swLog.WriteLine("Fichier RSS groupé : " + sFicRss);
				swLog.WriteLine("En-tête : " + (bEnTete ? "présent" : "absent"));
				swLog.WriteLine("Lignes lues : " + lNbLignes);
				swLog.WriteLine("Lignes ignorées (moins de " + LG_MIN_RUM + " caractères) : " + lNbIgnorees);
				swLog.WriteLine("RUM lus : " + lNbRum);
				swLog.WriteLine("Séjours (RSS) : " + lNbSej);
				swLog.WriteLine("RSA écrits : " + lNbSej);
				swLog.WriteLine("Séjours avec des GHM différents selon les RUM : " + lNbDiff);
				swLog.WriteLine("Séjours aux dates illisibles (âge ou durée mis à zéro) : " + lNbDatesErr);
				swLog.WriteLine("Lignes du fichier des unités médicales : " + iNbUm);
			}
			finally
			{
				swLog.Close();
			}
			return 0;
		}

		// Ecrit le RSA, la ligne TRA et l'éventuelle différence de GHM d'un séjour.
		// Renvoie vrai quand une date du séjour est illisible.
		private static bool EcritSejour(List<string> lstRum, long lNumLig, StreamWriter swRsa, StreamWriter swTra, StreamWriter swDiff, ref long lNbDiff)
		{
			string sPrem = lstRum[0];
			string sDern = lstRum[lstRum.Count - 1];
			string sNumRss = sPrem.Substring(27, 7).Trim().PadRight(7, ' ');
			string sNaiss = sPrem.Substring(64, 8);
			string sSexe = sPrem.Substring(72, 1);
			string sFiness = sPrem.Substring(15, 9);
			string sGhm = sPrem.Substring(2, 6);
			string sNumAdmin = sPrem.Substring(34, 20);
			string sDatEnt = sPrem.Substring(79, 8);
			string sDatSor = sDern.Substring(89, 8);

			DateTime dtNaiss, dtEnt, dtSor;
			bool bNaiss = LitDate(sNaiss, out dtNaiss);
			bool bEnt = LitDate(sDatEnt, out dtEnt);
			bool bSor = LitDate(sDatSor, out dtSor);
			int iAge = 0, iDuree = 0;
			if (bNaiss && bEnt)
			{
				iAge = dtEnt.Year - dtNaiss.Year;
				if (dtEnt.Month < dtNaiss.Month || (dtEnt.Month == dtNaiss.Month && dtEnt.Day < dtNaiss.Day))
					iAge--;
				iAge = Borne(iAge, 999);
			}
			if (bEnt && bSor)
				iDuree = Borne((dtSor - dtEnt).Days, 9999);

			StringBuilder sbRsa = new StringBuilder(47);
			sbRsa.Append(sNumRss);
			sbRsa.Append(sNaiss);
			sbRsa.Append(sSexe);
			sbRsa.Append(sFiness);
			sbRsa.Append(sGhm);
			sbRsa.Append(sSexe);
			sbRsa.Append(iAge.ToString("000"));
			sbRsa.Append(iDuree.ToString("0000"));
			sbRsa.Append(Borne(lstRum.Count, 99).ToString("00"));
			sbRsa.Append(sDatSor.Substring(2, 6));
			swRsa.WriteLine(sbRsa.ToString());

			swTra.WriteLine(sNumRss + lNumLig.ToString("0000000000") + sNumAdmin + sDatEnt + sGhm);

			// GHM distincts rencontrés sur les RUM du séjour, dans leur ordre d'apparition
			List<string> lstGhm = new List<string>();
			foreach (string sRum in lstRum)
			{
				string sGhmRum = sRum.Substring(2, 6);
				if (!lstGhm.Contains(sGhmRum))
					lstGhm.Add(sGhmRum);
			}
			if (lstGhm.Count > 1)
			{
				lNbDiff++;
				swDiff.WriteLine(sNumRss.Trim() + ";" + String.Join(",", lstGhm.ToArray()));
			}
			return !(bNaiss && bEnt && bSor);
		}

		/**********************************************************************/
		/* Outils                                                             */
		/**********************************************************************/
		private static bool LitDate(string sDate, out DateTime dtDate)
		{
			return DateTime.TryParseExact(sDate, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtDate);
		}

		private static int Borne(int iVal, int iMax)
		{
			if (iVal < 0)
				return 0;
			return (iVal > iMax) ? iMax : iVal;
		}

		// Compte rendu réduit à un message d'erreur (codes retour 1 et 2)
		private static void EcritLogErreur(string sFicLog, string sMessage)
		{
			try
			{
				StreamWriter swLog = new StreamWriter(CheminWindows.Local(sFicLog), false, Encoding.Default);
				swLog.WriteLine("Compte rendu du groupage (remplaçant de GENRSA)");
				swLog.WriteLine(sMessage);
				swLog.Close();
			}
			catch
			{
				// Compte rendu impossible à écrire : le code retour suffit à l'appelant
			}
		}
	}
}
