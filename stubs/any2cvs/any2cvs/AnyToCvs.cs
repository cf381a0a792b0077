// Stand-in (remplaçant) de l'outil de découpage « any2cvs » (classe any2cvs.AnyToCvs de any2csv.dll).
// Ce n'est pas le produit réel : ce code est écrit d'après le seul besoin de l'appelant
// (TraitUM.CreaFicCsv, puis TraitUM.CreaTabIni qui importe le résultat par BDLib.ImporterFichier).
// Ce qu'il fait :
//  - lit le fichier de format .fmt (XML de FileTransformer.OutilsTransformation : éléments
//    <champ type="recopie" libelle="NOM" pos_source="p" long_source="n" .../>, positions à partir de 1,
//    long_source="-1" : jusqu'à la fin de la ligne) ;
//  - découpe chaque ligne non vide du fichier d'entrée (ANSI) en ces champs, sans les espaces
//    de début et de fin (un champ au-delà de la fin de la ligne est vide) ;
//  - écrit sDossier\sNomFicSortie en texte délimité par ';' (Encoding.Default, sans BOM) ;
//  - écrit dans sDossier\schema.ini la section [sNomFicSortie] (pilote texte Jet), en remplaçant
//    seulement une ancienne section du même nom et en gardant les autres.

using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Remplacants;

namespace any2cvs
{
	public class AnyToCvs
	{
		public AnyToCvs()
		{
		}

		// ******************
		// Transformation d'un fichier à positions fixes en fichier délimité par ';' avec son schema.ini
		// IN  : string sFicEntree : fichier à découper
		// IN  : string sNomFicSortie : nom (sans dossier) du fichier délimité à créer
		// IN  : string sDossier : dossier du fichier créé et du schema.ini
		// IN  : string sFicFmt : fichier de format XML (.fmt)
		// Les erreurs (fichier absent, format illisible ou vide) remontent en exception.

		public void lance_any2cvs(string sFicEntree, string sNomFicSortie, string sDossier, string sFicFmt)
		{
			ArrayList tLibelles = new ArrayList();
			ArrayList tPos = new ArrayList();
			ArrayList tLong = new ArrayList();
			LitFormat(CheminWindows.Local(sFicFmt), tLibelles, tPos, tLong);
			string sRep = CheminWindows.Local(sDossier).TrimEnd('\\', '/');
			string sFicSortie = sRep + Path.DirectorySeparatorChar + sNomFicSortie;
			string sLigne;
			StringBuilder sbLigneSortie = new StringBuilder();

			StreamReader srEntree = new StreamReader(CheminWindows.Local(sFicEntree), Encoding.Default);
			StreamWriter swSortie = null;
			try
			{
				swSortie = new StreamWriter(sFicSortie, false, Encoding.Default);
				while ((sLigne = srEntree.ReadLine()) != null)
				{
					sLigne = sLigne.TrimEnd('\r', '\x1A');
					if (sLigne.Trim().Length == 0)
					{
						continue;
					}

					sbLigneSortie.Length = 0;
					for (int i = 0; i < tLibelles.Count; i++)
					{
						if (i > 0)
						{
							sbLigneSortie.Append(';');
						}
						sbLigneSortie.Append(sExtraitChamp(sLigne, (int)tPos[i], (int)tLong[i]));
					}
					swSortie.WriteLine(sbLigneSortie.ToString());
				}
			}
			finally
			{
				srEntree.Close();
				if (swSortie != null)
				{
					swSortie.Close();
				}
			}

			EcritSchema(sRep + Path.DirectorySeparatorChar + "schema.ini", sNomFicSortie, tLibelles, tLong);
		}

		// Zone [iPos, iPos + iLong[ de la ligne (position à partir de 1), sans espaces autour
		private static string sExtraitChamp(string sLigne, int iPos, int iLong)
		{
			int iDebut = iPos - 1;
			if (iDebut >= sLigne.Length)
			{
				return string.Empty;
			}
			if (iLong < 0 || iDebut + iLong > sLigne.Length)
			{
				iLong = sLigne.Length - iDebut;
			}
			return sLigne.Substring(iDebut, iLong).Trim();
		}

		// Lecture des champs "recopie" du fichier de format, dans l'ordre du document :
		// libellés, positions (à partir de 1) et longueurs (-1 : jusqu'en fin de ligne)
		private static void LitFormat(string sFicFmt, ArrayList tLibelles, ArrayList tPos, ArrayList tLong)
		{
			XmlTextReader xmlTxtReader = new XmlTextReader(sFicFmt);
			xmlTxtReader.XmlResolver = null;
			try
			{
				while (xmlTxtReader.Read())
				{
					if (xmlTxtReader.NodeType == XmlNodeType.Element && xmlTxtReader.Name == "champ")
					{
						if (xmlTxtReader.GetAttribute("type") != "recopie")
						{
							throw new Exception("Type de champ non pris en charge [" + xmlTxtReader.GetAttribute("type") +
								"] dans " + sFicFmt);
						}
						string sLibelle = xmlTxtReader.GetAttribute("libelle");
						int iPos = Convert.ToInt32(xmlTxtReader.GetAttribute("pos_source"));
						int iLong = Convert.ToInt32(xmlTxtReader.GetAttribute("long_source"));
						if (sLibelle == null || sLibelle.Trim().Length == 0 || iPos < 1 || iLong == 0 || iLong < -1)
						{
							throw new Exception("Champ incorrect n°" + (tLibelles.Count + 1).ToString() + " dans " + sFicFmt);
						}
						tLibelles.Add(sLibelle.Trim());
						tPos.Add(iPos);
						tLong.Add(iLong);
					}
				}
			}
			finally
			{
				xmlTxtReader.Close();
			}
			if (tLibelles.Count == 0)
			{
				throw new Exception("Aucun champ dans le format " + sFicFmt);
			}
		}

		// Ecriture de la section [sNomFic] du schema.ini ; les autres sections sont conservées
		private static void EcritSchema(string sFicSchema, string sNomFic, ArrayList tLibelles, ArrayList tLong)
		{
			StringBuilder sbAutres = new StringBuilder();
			string sLigne;
			bool bDansSection = false;

			if (File.Exists(sFicSchema))
			{
				StreamReader srSchema = new StreamReader(sFicSchema, Encoding.Default);
				try
				{
					while ((sLigne = srSchema.ReadLine()) != null)
					{
						string sLigneNette = sLigne.Trim();
						if (sLigneNette.StartsWith("["))
						{
							bDansSection = String.Compare(sLigneNette, "[" + sNomFic + "]", true) == 0;
						}
						if (!bDansSection)
						{
							sbAutres.Append(sLigne);
							sbAutres.Append(Environment.NewLine);
						}
					}
				}
				finally
				{
					srSchema.Close();
				}
			}

			StreamWriter swSchema = new StreamWriter(sFicSchema, false, Encoding.Default);
			try
			{
				swSchema.Write(sbAutres.ToString());
				swSchema.WriteLine("[" + sNomFic + "]");
				swSchema.WriteLine("ColNameHeader=False");
				swSchema.WriteLine("Format=Delimited(;)");
				swSchema.WriteLine("MaxScanRows=10");
				swSchema.WriteLine("CharacterSet=ANSI");
				for (int i = 0; i < tLibelles.Count; i++)
				{
					// largeur inconnue (jusqu'en fin de ligne) : 255, le maximum d'un Char Jet
					int iLargeur = (int)tLong[i] > 0 ? (int)tLong[i] : 255;
					swSchema.WriteLine("col" + (i + 1).ToString() + "=" + tLibelles[i] + " Char Width " + iLargeur.ToString());
				}
			}
			finally
			{
				swSchema.Close();
			}
		}
	}
}
