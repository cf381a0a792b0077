// Stand-in (remplaçant) du contrôle de valorisation des séjours (classe
// QUATEVIA.API.PP.MCO.AGRAF.CtlSejOqn de CtlSejOqn.dll) : ce n'est pas le produit réel et il
// n'utilise aucune table tarifaire. Il rapproche les séjours du fichier de correspondance (TRA)
// des factures (RSF) par N° de RSS : un séjour sans enregistrement de facture ou dont le total
// facturé est nul n'est pas pris en compte dans la valorisation. Il compte les lignes des
// fichiers RSA et RSFA et écrit dans LogDirectory :
//   - ctl_mt2a.synth.log.txt : la synthèse, en français, sans '<' ni '&' (recopiée dans un rapport XML) ;
//   - ctl_mt2a.detail.log.csv : "NUMRSS;MOTIF" puis un séjour écarté par ligne.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Remplacants;

namespace QUATEVIA.API.PP.MCO.AGRAF
{
	public class CtlSejOqn
	{
		// Longueur d'une ligne TRA sans le numéro d'ordre de 10 chiffres ajouté par CreaFicCorrIndRsa
		private const int LG_TRA = 51;
		// Longueur de l'en-tête du fichier de factures, ignoré s'il est en première ligne
		private const int LG_ENTETE_RSF = 59;

		private string sConnectionString = string.Empty;
		private string sFormatDescDir = string.Empty;
		private string sRefDir = string.Empty;
		private string sWorkingDirectory = string.Empty;
		private string sLogDirectory = string.Empty;
		private string sRSA_FileName = string.Empty;
		private string sRSFA_FileName = string.Empty;
		private string sRSF_FileName = string.Empty;
		private string sTRA_FileName = string.Empty;

		// Chaîne de connexion à la base (inutilisée ici)
		public string ConnectionString
		{
			get { return sConnectionString; }
			set { sConnectionString = value; }
		}
		// Dossier des formats (inutilisé ici)
		public string FormatDescDir
		{
			get { return sFormatDescDir; }
			set { sFormatDescDir = value; }
		}
		// Dossier des références (inutilisé ici : pas de tables tarifaires)
		public string RefDir
		{
			get { return sRefDir; }
			set { sRefDir = value; }
		}
		// Dossier de travail (inutilisé ici)
		public string WorkingDirectory
		{
			get { return sWorkingDirectory; }
			set { sWorkingDirectory = value; }
		}
		// Dossier des comptes rendus
		public string LogDirectory
		{
			get { return sLogDirectory; }
			set { sLogDirectory = value; }
		}
		public string RSA_FileName
		{
			get { return sRSA_FileName; }
			set { sRSA_FileName = value; }
		}
		public string RSFA_FileName
		{
			get { return sRSFA_FileName; }
			set { sRSFA_FileName = value; }
		}
		public string RSF_FileName
		{
			get { return sRSF_FileName; }
			set { sRSF_FileName = value; }
		}
		public string TRA_FileName
		{
			get { return sTRA_FileName; }
			set { sTRA_FileName = value; }
		}

		/**********************************************************************/
		/* Contrôle de la valorisation                                        */
		/**********************************************************************/
		public void ProcessControl()
		{
			string sFicTra = FichierExistant(sTRA_FileName, "de correspondance (TRA)");
			string sFicRsf = FichierExistant(sRSF_FileName, "de factures (RSF)");
			string sFicRsa = FichierExistant(sRSA_FileName, "des RSA");
			string sFicRsfa = FichierExistant(sRSFA_FileName, "des RSFA");
			if (sLogDirectory == null || sLogDirectory.Trim().Length == 0)
				throw new Exception("Dossier des comptes rendus de la valorisation non renseigné");
			string sDirLog = CheminWindows.Local(sLogDirectory);
			if (!Directory.Exists(sDirLog))
				Directory.CreateDirectory(sDirLog);

			// Séjours du fichier de correspondance, dans leur ordre
			List<string> lstSejours = new List<string>();
			Dictionary<string, bool> dicSejours = new Dictionary<string, bool>();
			long lNbDoublons = 0, lNbTraIllisibles = 0;
			StreamReader srTra = new StreamReader(sFicTra, Encoding.Default);
			try
			{
				string sLigne;
				while ((sLigne = srTra.ReadLine()) != null)
				{
					if (sLigne.Trim().Length == 0)
						continue;
					// Plus longue qu'une ligne TRA : elle porte le numéro d'ordre de 10 chiffres
					string sTra = (sLigne.Length > LG_TRA) ? sLigne.Substring(10) : sLigne;
					string sNumRss = (sTra.Length >= 7) ? sTra.Substring(0, 7).Trim() : string.Empty;
					if (sNumRss.Length == 0)
					{
						lNbTraIllisibles++;
						continue;
					}
					if (dicSejours.ContainsKey(sNumRss))
					{
						lNbDoublons++;
						continue;
					}
					dicSejours[sNumRss] = true;
					lstSejours.Add(sNumRss);
				}
			}
			finally
			{
				srTra.Close();
			}

			// Total facturé (en centimes) par N° de RSS
			Dictionary<string, long> dicMontants = new Dictionary<string, long>();
			long lNbEnrRsf = 0, lNbRsfIllisibles = 0, lNbMontantsIllisibles = 0, lTotal = 0;
			StreamReader srRsf = new StreamReader(sFicRsf, Encoding.Default);
			try
			{
				string sLigne;
				long lNumLigne = 0;
				while ((sLigne = srRsf.ReadLine()) != null)
				{
					lNumLigne++;
					if (lNumLigne == 1 && sLigne.Length == LG_ENTETE_RSF)
						continue;
					if (sLigne.Trim().Length == 0)
						continue;
					if (sLigne.Length < 17 || sLigne.Substring(10, 7).Trim().Length == 0)
					{
						lNbRsfIllisibles++;
						continue;
					}
					lNbEnrRsf++;
					string sNumRss = sLigne.Substring(10, 7).Trim();
					long lMontant = 0;
					if (sLigne.Length < 27 || !Int64.TryParse(sLigne.Substring(17, 10).Trim(), out lMontant) || lMontant < 0)
					{
						lNbMontantsIllisibles++;
						lMontant = 0;
					}
					if (dicMontants.ContainsKey(sNumRss))
						dicMontants[sNumRss] += lMontant;
					else
						dicMontants[sNumRss] = lMontant;
					lTotal += lMontant;
				}
			}
			finally
			{
				srRsf.Close();
			}

			long lNbLignesRsa = Fichier.CompteLignes(sFicRsa);
			long lNbLignesRsfa = Fichier.CompteLignes(sFicRsfa);

			// Rapprochement et détail des séjours écartés
			long lNbValorises = 0, lNbSansFacture = 0, lNbMontantNul = 0, lNbFactSansSejour = 0;
			StreamWriter swDetail = new StreamWriter(sDirLog + Path.DirectorySeparatorChar + "ctl_mt2a.detail.log.csv", false, Encoding.Default);
			try
			{
				swDetail.WriteLine("NUMRSS;MOTIF");
				foreach (string sNumRss in lstSejours)
				{
					if (!dicMontants.ContainsKey(sNumRss))
					{
						lNbSansFacture++;
						swDetail.WriteLine(sNumRss + ";Pas de facture");
					}
					else if (dicMontants[sNumRss] == 0)
					{
						lNbMontantNul++;
						swDetail.WriteLine(sNumRss + ";Montant nul");
					}
					else
						lNbValorises++;
				}
			}
			finally
			{
				swDetail.Close();
			}
			foreach (string sNumRss in dicMontants.Keys)
			{
				if (!dicSejours.ContainsKey(sNumRss))
					lNbFactSansSejour++;
			}

			// Synthèse
			StreamWriter swSynth = new StreamWriter(sDirLog + Path.DirectorySeparatorChar + "ctl_mt2a.synth.log.txt", false, Encoding.Default);
			try
			{
				swSynth.WriteLine("Contrôle de la valorisation des séjours (remplaçant : rapprochement séjours - factures, sans tables tarifaires)");
				swSynth.WriteLine("Séjours du fichier de correspondance : " + lstSejours.Count);
				swSynth.WriteLine("Séjours valorisés : " + lNbValorises);
				swSynth.WriteLine("Séjours non pris en compte dans la valorisation : " + (lNbSansFacture + lNbMontantNul));
				swSynth.WriteLine("   dont sans facture : " + lNbSansFacture);
				swSynth.WriteLine("   dont montant facturé nul : " + lNbMontantNul);
				if (lNbDoublons > 0 || lNbTraIllisibles > 0)
					swSynth.WriteLine("Lignes du fichier de correspondance en double ou sans N° de RSS (ignorées) : " + (lNbDoublons + lNbTraIllisibles));
				swSynth.WriteLine("Enregistrements de facture lus : " + lNbEnrRsf);
				if (lNbRsfIllisibles > 0 || lNbMontantsIllisibles > 0)
					swSynth.WriteLine("Enregistrements de facture sans N° de RSS (ignorés) : " + lNbRsfIllisibles + ", montants illisibles (comptés nuls) : " + lNbMontantsIllisibles);
				swSynth.WriteLine("Séjours facturés : " + dicMontants.Count + ", dont absents du fichier de correspondance : " + lNbFactSansSejour);
				swSynth.WriteLine("Montant total facturé : " + Euros(lTotal) + " euros");
				swSynth.WriteLine("Lignes du fichier des RSA : " + lNbLignesRsa);
				swSynth.WriteLine("Lignes du fichier des RSFA : " + lNbLignesRsfa);
			}
			finally
			{
				swSynth.Close();
			}
		}

		/**********************************************************************/
		/* Outils                                                             */
		/**********************************************************************/
		// Chemin système d'un fichier d'entrée, exception en français s'il manque
		private static string FichierExistant(string sFic, string sLibelle)
		{
			if (sFic == null || sFic.Trim().Length == 0)
				throw new Exception("Nom du fichier " + sLibelle + " non renseigné");
			string sChemin = CheminWindows.Local(sFic);
			if (!File.Exists(sChemin))
				throw new Exception("Fichier " + sLibelle + " introuvable : " + sFic);
			return sChemin;
		}

		// Montant en centimes écrit en euros avec la virgule décimale
		private static string Euros(long lCentimes)
		{
			return (lCentimes / 100).ToString() + "," + (lCentimes % 100).ToString("00");
		}
	}
}
