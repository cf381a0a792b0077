// Bibliothèque LIBTTFICPAT : traitement des fichiers complémentaires (FICHCOMP) des patients.
// Creer_RSS_Admin : lit le fichier de transfert (TRA) produit par le groupage et charge la table des
// séjours RSS_ADMIN (N° RSS, N° administratif de séjour) dans la base de travail.
// tt_MED, tt_DMI : lisent un fichier de suppléments (MED : médicaments coûteux, DMI : dispositifs
// médicaux implantables) dont chaque ligne désigne le séjour par son N° administratif, y remplacent
// ce N° (20 caractères) par le N° RSS (7 caractères) trouvé dans RSS_ADMIN et écrivent, dans le
// répertoire de travail, FINESS.ANNEE.MOIS.med.txt (ou .dmi.txt) ; les lignes dont le séjour est
// inconnu vont dans FINESS.ANNEE.MOIS.med.err.txt (ou .dmi.err.txt), écrit même vide.
// Les positions des champs (NORSS, NOADM) sont lues dans les fichiers .fmt (XML de FileTransformer).

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using QUATEVIA.API.PP.UTILS.BD;

namespace QUATEVIA.API.PP.GENRSA
{
	public class CFichComp
	{
		private const string sTABLE_ADMIN = "RSS_ADMIN";	// Table des séjours (N° RSS, N° administratif)
		private const string sFIC_ADMIN = "rss_admin.txt";	// Fichier de travail importé dans la table
		private const int iLONG_NORSS = 7;	// Longueur du N° RSS
		private const int iLONG_NOADM = 20;	// Longueur du N° administratif de séjour
		private const int iACCESS = 1;	// Mode d'importation de BDLib

		private BDLib OConn;

		// IN  : string sDataConnexion : chaîne de connexion à la base de travail (Jet)
		public CFichComp(string sDataConnexion)
		{
			OConn = new BDLib(sDataConnexion);
		}

		// ******************
		// Création de la table des séjours RSS_ADMIN à partir du fichier de transfert
		// IN  : string sFicTra : fichier de transfert (TRA)
		// IN  : string sFicFmt : format donnant la place des champs NORSS et NOADM dans le TRA
		// IN  : string sRepWks : répertoire de travail (créé s'il manque)
		public void Creer_RSS_Admin(string sFicTra, string sFicFmt, string sRepWks)
		{
			sFicTra = Chemin(sFicTra);
			sRepWks = Chemin(sRepWks);
			if (!File.Exists(sFicTra))
			{
				throw new FileNotFoundException("Le fichier de transfert n'existe pas : " + sFicTra, sFicTra);
			}
			int iPosRss, iLongRss, iPosAdm, iLongAdm;
			LireChamp(sFicFmt, "NORSS", out iPosRss, out iLongRss);
			LireChamp(sFicFmt, "NOADM", out iPosAdm, out iLongAdm);
			Directory.CreateDirectory(sRepWks);

			// Fichier de travail à largeur fixe : N° RSS (7) puis N° administratif (20), un séjour par ligne
			string sFicAdmin = Path.Combine(sRepWks, sFIC_ADMIN);
			Dictionary<string, bool> dDejaVu = new Dictionary<string, bool>();
			int iLongMin = Math.Max(iPosRss - 1 + iLongRss, iPosAdm - 1 + iLongAdm);
			StreamReader srFic = new StreamReader(sFicTra, Encoding.Default);
			StreamWriter swFic = new StreamWriter(sFicAdmin, false, Encoding.Default);
			try
			{
				string sLigne;
				while ((sLigne = srFic.ReadLine()) != null)
				{
					if (sLigne.Trim().Length == 0)
					{
						continue;
					}
					// Les blancs de fin de ligne ont pu être ôtés
					sLigne = sLigne.PadRight(iLongMin);
					string sNoRss = Cadrer(sLigne.Substring(iPosRss - 1, iLongRss).Trim(), iLONG_NORSS);
					string sNoAdm = Cadrer(sLigne.Substring(iPosAdm - 1, iLongAdm).Trim(), iLONG_NOADM);
					if (sNoRss.Trim().Length == 0 || dDejaVu.ContainsKey(sNoRss + sNoAdm))
					{
						continue;
					}
					dDejaVu.Add(sNoRss + sNoAdm, true);
					swFic.WriteLine(sNoRss + sNoAdm);
				}
			}
			finally
			{
				srFic.Close();
				swFic.Close();
			}

			// Importation par le pilote texte (schema.ini à côté du fichier)
			string sFicSchema = Path.Combine(sRepWks, "schema.ini");
			StreamWriter swSchema = new StreamWriter(sFicSchema, false, Encoding.Default);
			swSchema.WriteLine("[" + sFIC_ADMIN + "]");
			swSchema.WriteLine("ColNameHeader=False");
			swSchema.WriteLine("Format=FixedLength");
			swSchema.WriteLine("MaxScanRows=10");
			swSchema.WriteLine("CharacterSet=ANSI");
			swSchema.WriteLine("col1=NORSS Char Width " + iLONG_NORSS);
			swSchema.WriteLine("col2=NOADM Char Width " + iLONG_NOADM);
			swSchema.Close();
			try
			{
				if (OConn.TableExists(sTABLE_ADMIN))
				{
					OConn.doREQ_ACT("DROP TABLE " + sTABLE_ADMIN);
				}
				OConn.ImporterFichier(sFicAdmin, sTABLE_ADMIN, iACCESS);
				if (!OConn.TableExists(sTABLE_ADMIN))
				{
					throw new Exception("Problème lors de l'importation de la table [" + sTABLE_ADMIN + "]");
				}
				OConn.doREQ_ACT("UPDATE " + sTABLE_ADMIN + " SET NORSS = TRIM(NORSS), NOADM = TRIM(NOADM)");
				OConn.doREQ_ACT("CREATE INDEX ID_NOADM ON " + sTABLE_ADMIN + " (NOADM)");
			}
			finally
			{
				File.Delete(sFicSchema);
			}
		}

		// ******************
		// Traitement du fichier des médicaments coûteux
		// IN  : string sFiness, sAnnee, sMois : nomment le fichier produit FINESS.ANNEE.MOIS.med.txt
		// IN  : string sFicMed : fichier des médicaments (N° administratif de séjour)
		// IN  : string sFicFmt : format donnant la place du champ NOADM
		// IN  : string sRepWks : répertoire de travail (créé s'il manque)
		public void tt_MED(string sFiness, string sAnnee, string sMois, string sFicMed, string sFicFmt, string sRepWks)
		{
			TraiterSupplement("med", sFiness, sAnnee, sMois, sFicMed, sFicFmt, sRepWks);
		}

		// ******************
		// Traitement du fichier des dispositifs médicaux implantables (même principe, fichiers .dmi)
		public void tt_DMI(string sFiness, string sAnnee, string sMois, string sFicDmi, string sFicFmt, string sRepWks)
		{
			TraiterSupplement("dmi", sFiness, sAnnee, sMois, sFicDmi, sFicFmt, sRepWks);
		}

		// ******************
		// Remplacement du N° administratif par le N° RSS dans un fichier de suppléments
		// IN  : string sType : "med" ou "dmi" (nom des fichiers produits)
		private void TraiterSupplement(string sType, string sFiness, string sAnnee, string sMois,
			string sFicEnt, string sFicFmt, string sRepWks)
		{
			sFicEnt = Chemin(sFicEnt);
			sRepWks = Chemin(sRepWks);
			if (!File.Exists(sFicEnt))
			{
				throw new FileNotFoundException("Le fichier de suppléments n'existe pas : " + sFicEnt, sFicEnt);
			}
			int iPosAdm, iLongAdm;
			LireChamp(sFicFmt, "NOADM", out iPosAdm, out iLongAdm);
			Dictionary<string, string> dNoRss = ChargerSejours();
			Directory.CreateDirectory(sRepWks);

			string sNomFic = sFiness + "." + sAnnee + "." + sMois + "." + sType;
			StreamReader srFic = new StreamReader(sFicEnt, Encoding.Default);
			StreamWriter swFic = new StreamWriter(Path.Combine(sRepWks, sNomFic + ".txt"), false, Encoding.Default);
			StreamWriter swErr = new StreamWriter(Path.Combine(sRepWks, sNomFic + ".err.txt"), false, Encoding.Default);
			try
			{
				string sLigne;
				while ((sLigne = srFic.ReadLine()) != null)
				{
					if (sLigne.Trim().Length == 0)
					{
						continue;
					}
					// Ligne trop courte pour contenir le N° administratif : séjour inconnu
					if (sLigne.Length < iPosAdm)
					{
						swErr.WriteLine(sLigne);
						continue;
					}
					string sNoAdm = sLigne.PadRight(iPosAdm - 1 + iLongAdm).Substring(iPosAdm - 1, iLongAdm).Trim();
					string sNoRss;
					if (sNoAdm.Length == 0 || !dNoRss.TryGetValue(sNoAdm, out sNoRss))
					{
						swErr.WriteLine(sLigne);
						continue;
					}
					string sFin = sLigne.Length > iPosAdm - 1 + iLongAdm ? sLigne.Substring(iPosAdm - 1 + iLongAdm) : "";
					swFic.WriteLine(sLigne.Substring(0, iPosAdm - 1) + Cadrer(sNoRss, iLONG_NORSS) + sFin);
				}
			}
			finally
			{
				srFic.Close();
				swFic.Close();
				swErr.Close();
			}
		}

		// ******************
		// Chargement de la table RSS_ADMIN : N° administratif -> N° RSS (le premier N° RSS l'emporte)
		private Dictionary<string, string> ChargerSejours()
		{
			DataTable dtSejours;
			try
			{
				dtSejours = OConn.doREQ_SEL_DT("SELECT NORSS, NOADM FROM " + sTABLE_ADMIN + " ORDER BY NORSS", sTABLE_ADMIN);
			}
			catch (Exception e)
			{
				throw new Exception("La table des séjours [" + sTABLE_ADMIN + "] est illisible (Creer_RSS_Admin non lancé ?)" +
					Environment.NewLine + e.Message, e);
			}
			Dictionary<string, string> dNoRss = new Dictionary<string, string>();
			foreach (DataRow drSejour in dtSejours.Rows)
			{
				if (drSejour["NORSS"] == DBNull.Value || drSejour["NOADM"] == DBNull.Value)
				{
					continue;
				}
				string sNoAdm = drSejour["NOADM"].ToString().Trim();
				if (sNoAdm.Length > 0 && !dNoRss.ContainsKey(sNoAdm))
				{
					dNoRss.Add(sNoAdm, drSejour["NORSS"].ToString().Trim());
				}
			}
			return dNoRss;
		}

		// ******************
		// Lecture de la position d'un champ "recopie" dans un fichier .fmt
		// IN  : string sFicFmt : fichier .fmt (<format><champ type="recopie" libelle pos_source long_source/>)
		// IN  : string sLibelle : libellé du champ cherché
		// OUT : int iPos (1 = premier caractère), int iLong
		private static void LireChamp(string sFicFmt, string sLibelle, out int iPos, out int iLong)
		{
			sFicFmt = Chemin(sFicFmt);
			if (!File.Exists(sFicFmt))
			{
				throw new FileNotFoundException("Le fichier de format n'existe pas : " + sFicFmt, sFicFmt);
			}
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(sFicFmt);
			foreach (XmlElement xmlChamp in xmlDoc.GetElementsByTagName("champ"))
			{
				if (xmlChamp.GetAttribute("type") == "recopie"
					&& String.Compare(xmlChamp.GetAttribute("libelle"), sLibelle, true) == 0)
				{
					iPos = Int32.Parse(xmlChamp.GetAttribute("pos_source").Trim());
					iLong = Int32.Parse(xmlChamp.GetAttribute("long_source").Trim());
					if (iPos < 1 || iLong < 1)
					{
						break;
					}
					return;
				}
			}
			throw new Exception("Le champ " + sLibelle + " est absent ou invalide dans le format " + sFicFmt);
		}

		// Cadre une valeur à gauche sur une longueur fixe (tronque si trop longue)
		private static string Cadrer(string sValeur, int iLong)
		{
			return sValeur.Length > iLong ? sValeur.Substring(0, iLong) : sValeur.PadRight(iLong);
		}

		// Chemin Windows (F:\TRAVAIL\...) en chemin de répertoires (F:/TRAVAIL/...)
		private static string Chemin(string sChemin)
		{
			return sChemin.Replace('\\', '/');
		}
	}
}
