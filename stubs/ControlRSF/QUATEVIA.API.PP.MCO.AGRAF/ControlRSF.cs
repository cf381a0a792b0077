// Stand-in (remplaçant) du contrôle des factures RSF (classe QUATEVIA.API.PP.MCO.AGRAF.ControlRSF
// de ctrlrsf.dll) : ce n'est pas le produit réel. Il vérifie seulement que chaque enregistrement
// du fichier à contrôler a la longueur que donne le format de son type (FormatDescDir\rsf_<type>.fmt,
// fin du dernier champ), recopie les enregistrements acceptés dans ResultFile et écrit dans OutputDir :
//   - rsf<type>.log.txt : enregistrements rejetés d'un type (écrit seulement s'il y a des rejets) ;
//   - rsfinconnu.log.txt : enregistrements d'un type sans format (écrit seulement s'il y en a) ;
//   - verifrsf.log.txt : les comptes, en français (recopié dans un rapport XML).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Remplacants;

namespace QUATEVIA.API.PP.MCO.AGRAF
{
	public class ControlRSF
	{
		// Longueur de l'en-tête du fichier de factures, ignoré s'il est en première ligne
		private const int LG_ENTETE = 59;

		private string sFormatDescDir = string.Empty;
		private string sOutputDir = string.Empty;
		private string sReferenceDir = string.Empty;
		private string sTemporyDir = string.Empty;
		private string sFileToControl = string.Empty;
		private string sResultFile = string.Empty;

		// Dossier des formats rsf_<type>.fmt
		public string FormatDescDir
		{
			get { return sFormatDescDir; }
			set { sFormatDescDir = value; }
		}
		// Dossier des comptes rendus
		public string OutputDir
		{
			get { return sOutputDir; }
			set { sOutputDir = value; }
		}
		// Dossier des références (inutilisé ici)
		public string ReferenceDir
		{
			get { return sReferenceDir; }
			set { sReferenceDir = value; }
		}
		// Dossier temporaire (inutilisé ici)
		public string TemporyDir
		{
			get { return sTemporyDir; }
			set { sTemporyDir = value; }
		}
		// Fichier de factures à contrôler
		public string FileToControl
		{
			get { return sFileToControl; }
			set { sFileToControl = value; }
		}
		// Fichier des enregistrements acceptés
		public string ResultFile
		{
			get { return sResultFile; }
			set { sResultFile = value; }
		}

		/**********************************************************************/
		/* Contrôle du fichier de factures                                    */
		/**********************************************************************/
		public void VerifierRSF()
		{
			if (sFileToControl == null || !File.Exists(CheminWindows.Local(sFileToControl)))
				throw new Exception("Fichier de factures à contrôler introuvable : " + sFileToControl);
			string sDirSortie = CheminWindows.Local(sOutputDir);
			if (!Directory.Exists(sDirSortie))
				Directory.CreateDirectory(sDirSortie);

			// Par type : longueur attendue (-1 : pas de format), comptes et rejets
			Dictionary<char, int> dicLongueur = new Dictionary<char, int>();
			Dictionary<char, long[]> dicComptes = new Dictionary<char, long[]>();
			Dictionary<char, List<string>> dicRejets = new Dictionary<char, List<string>>();
			List<string> lstInconnus = new List<string>();
			long lNbLus = 0, lNbAcceptes = 0, lNbRejetes = 0, lNbVides = 0;
			bool bEnTete = false;

			StreamReader srFic = new StreamReader(CheminWindows.Local(sFileToControl), Encoding.Default);
			StreamWriter swRes = null;
			try
			{
				swRes = new StreamWriter(CheminWindows.Local(sResultFile), false, Encoding.Default);
				string sLigne;
				long lNumLigne = 0;
				while ((sLigne = srFic.ReadLine()) != null)
				{
					lNumLigne++;
					if (lNumLigne == 1 && sLigne.Length == LG_ENTETE)
					{
						bEnTete = true;
						continue;
					}
					if (sLigne.Trim().Length == 0)
					{
						lNbVides++;
						continue;
					}
					lNbLus++;
					char cType = sLigne[0];
					int iLgAttendue = -1;
					if (cType >= 'A' && cType <= 'Z')
					{
						if (!dicLongueur.ContainsKey(cType))
							dicLongueur[cType] = LitLongueurFormat(cType);
						iLgAttendue = dicLongueur[cType];
					}
					if (iLgAttendue < 0)
					{
						lNbRejetes++;
						lstInconnus.Add("Ligne " + lNumLigne + " - type d'enregistrement inconnu (" + cType + ") - " + sLigne);
						continue;
					}
					if (!dicComptes.ContainsKey(cType))
					{
						dicComptes[cType] = new long[3];
						dicRejets[cType] = new List<string>();
					}
					long[] tComptes = dicComptes[cType];
					tComptes[0]++;
					if (sLigne.Length != iLgAttendue)
					{
						tComptes[2]++;
						lNbRejetes++;
						dicRejets[cType].Add("Ligne " + lNumLigne + " - longueur " + sLigne.Length + " au lieu de " + iLgAttendue + " - " + sLigne);
					}
					else
					{
						tComptes[1]++;
						lNbAcceptes++;
						swRes.WriteLine(sLigne);
					}
				}
			}
			finally
			{
				srFic.Close();
				if (swRes != null)
					swRes.Close();
			}

			// Comptes rendus des rejets
			List<char> lstTypes = new List<char>(dicComptes.Keys);
			lstTypes.Sort();
			foreach (char cType in lstTypes)
			{
				if (dicRejets[cType].Count > 0)
					EcritRejets(sDirSortie + Path.DirectorySeparatorChar + "rsf" + Char.ToLower(cType) + ".log.txt", "Enregistrements de type " + cType + " rejetés", dicRejets[cType]);
			}
			if (lstInconnus.Count > 0)
				EcritRejets(sDirSortie + Path.DirectorySeparatorChar + "rsfinconnu.log.txt", "Enregistrements de type inconnu", lstInconnus);

			// Compte rendu général
			StreamWriter swLog = new StreamWriter(sDirSortie + Path.DirectorySeparatorChar + "verifrsf.log.txt", false, Encoding.Default);
			try
			{
				swLog.WriteLine("Contrôle des factures (remplaçant : contrôle de la longueur des enregistrements)");
				swLog.WriteLine("Fichier contrôlé : " + sFileToControl);
				swLog.WriteLine("En-tête : " + (bEnTete ? "présent, ignoré" : "absent"));
				swLog.WriteLine("Lignes vides ignorées : " + lNbVides);
				swLog.WriteLine("Enregistrements lus : " + lNbLus);
				swLog.WriteLine("Enregistrements acceptés : " + lNbAcceptes);
				swLog.WriteLine("Enregistrements rejetés : " + lNbRejetes);
				swLog.WriteLine("Enregistrements de type inconnu : " + lstInconnus.Count);
				foreach (char cType in lstTypes)
				{
					long[] tComptes = dicComptes[cType];
					swLog.WriteLine("Type " + cType + " (" + dicLongueur[cType] + " caractères) : lus " + tComptes[0] + ", acceptés " + tComptes[1] + ", rejetés " + tComptes[2]);
				}
			}
			finally
			{
				swLog.Close();
			}
		}

		// Longueur d'un enregistrement du type : fin du dernier champ du format, -1 sans format
		private int LitLongueurFormat(char cType)
		{
			string sFicFmt = CheminWindows.Local(sFormatDescDir) + Path.DirectorySeparatorChar + "rsf_" + Char.ToLower(cType) + ".fmt";
			if (!File.Exists(sFicFmt))
				return -1;
			int iLongueur = 0;
			XmlTextReader xrFmt = new XmlTextReader(new FileStream(sFicFmt, FileMode.Open, FileAccess.Read));
			try
			{
				while (xrFmt.Read())
				{
					if (xrFmt.NodeType == XmlNodeType.Element && xrFmt.Name == "champ")
					{
						int iPos = Int32.Parse(xrFmt.GetAttribute("pos_source"));
						int iLong = Int32.Parse(xrFmt.GetAttribute("long_source"));
						if (iPos + iLong - 1 > iLongueur)
							iLongueur = iPos + iLong - 1;
					}
				}
			}
			catch (Exception e)
			{
				throw new Exception("Format de facture illisible : " + sFicFmt + Environment.NewLine + e.Message);
			}
			finally
			{
				xrFmt.Close();
			}
			if (iLongueur == 0)
				throw new Exception("Format de facture sans champ : " + sFicFmt);
			return iLongueur;
		}

		private void EcritRejets(string sFic, string sTitre, List<string> lstRejets)
		{
			StreamWriter swFic = new StreamWriter(sFic, false, Encoding.Default);
			try
			{
				swFic.WriteLine(sTitre + " : " + lstRejets.Count);
				foreach (string sRejet in lstRejets)
					swFic.WriteLine(sRejet);
			}
			finally
			{
				swFic.Close();
			}
		}
	}
}
