using System;
using System.IO;
using System.Windows.Forms;
using configuration;
using Ini;

namespace tests.Outils
{
	/// <summary>
	/// Accès des tests à l'installation : le lanceur csUnit tourne dans une copie neuve du dossier
	/// d'installation (build/run/agraf), le dossier courant (build/run) tient les données de test,
	/// la disquette "A:\IMAGE" et les dossiers "F:" de la fixture QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test.
	/// </summary>
	public class Installation
	{
		public static string sExe
		{
			get
			{
				return Application.ExecutablePath;
			}
		}

		public static string sDirApp
		{
			get
			{
				return Path.GetDirectoryName(Application.ExecutablePath);
			}
		}

		public static string sDirDonnees
		{
			get
			{
				return Path.Combine(Directory.GetCurrentDirectory(), "donnees");
			}
		}

		public static string Donnee(string sNom)
		{
			return Path.Combine(sDirDonnees, sNom);
		}

		public static OConfig NouvConfig()
		{
			return new OConfig(sExe);
		}

		/// <summary>
		/// Fixe les paramètres de traitement lus par NomFicTt : FINESS, année, période.
		/// </summary>
		public static void Parametre(OConfig OCnf, string sFiness, string sAnnee, string sPeriodeTri)
		{
			IniFile OIni = new IniFile(OCnf.sFicIni);
			OIni.IniWriteValue("Param", "Finess", sFiness);
			OIni.IniWriteValue("Param", "Annee", sAnnee);
			OIni.IniWriteValue("Param", "PeriodeTri", sPeriodeTri);
			OIni.IniWriteValue("Param", "Periode", "du 1er Janvier au 31 Janvier (M1)");
		}

		/// <summary>
		/// Ecrit un fichier texte de travail (Windows-1252) dans le dossier courant et rend son chemin.
		/// </summary>
		public static string EcritFichier(string sNom, string[] sLignes)
		{
			string sFic = Path.Combine(Directory.GetCurrentDirectory(), sNom);
			StreamWriter sw = new StreamWriter(sFic, false, System.Text.Encoding.Default);
			foreach (string sLigne in sLignes)
			{
				sw.WriteLine(sLigne);
			}
			sw.Close();
			return sFic;
		}
	}
}
