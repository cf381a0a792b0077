using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using commun;

namespace configuration
{
	/// <summary>
	/// Gère la configuration matérielle de l'application
	/// </summary>
	public class OConfig
	{
		/* Déclaration des variables relatives à la configuration */
		
		/// <summary> Dossier de l'application. </summary>
		private string DirApp;
		/// <summary> Dossier SYS. </summary>
		private string DirSys;
		/// <summary> Dossier des espaces de travail. </summary>
		private string DirWks;
		/// <summary> Dossier des manifests. </summary>
		private string DirMnf;
		/// <summary> Dossier des fichiers format. </summary>
		private string DirFmt;
		/// <summary> Dossier des manuels</summary>
		private string DirDoc;
		/// <summary> Dossier des tables</summary>
		private string DirTab;
		/// <summary> Manuel de l'application</summary>
		private string FicDoc;
		/// <summary> Fichier signé</summary>
		private string FicSig;
		/// <summary> Fichier INI</summary>
		private string FicIni;
		/// <summary> Dossier des logs</summary>
		private string DirLog;
		/// <summary> Dossier d'export</summary>
		private string DirExp;
		/// <summary> Dossier de sauvegarde</summary>
		private string DirSauv;
		/// <summary> Dossier de sauvegarde des contrôles</summary>
		private string DirCtl;
		/// <summary> Dossier des référentiels</summary>
		private string DirRef;
		/// <summary> Dossier de la base de donnée </summary>
		private string DirBd;
		/// <summary> Base de donnée </summary>
		private string FicBd;
		
		/* Définition des proprietes*/

		/// <summary>
		/// Méthode de lecture du champ DirApp
		/// </summary>
		public string sDirApp
		{
			get{return DirApp;}
		}
		/// <summary>
		/// Méthode de lecture du champ DirSauv
		/// </summary>
		public string sDirSauv
		{
			// The sauvegarde, export, wks, ctl, mnf and log getters create their folder on first
			// access. The sys, fmt, tables, ref and bd getters throw instead, because those
			// folders must come with the install.
			get{	
				if(!Directory.Exists(this.DirSauv))
				{
					Directory.CreateDirectory(this.DirSauv);
				}
				return DirSauv;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirExp
		/// </summary>
		public string sDirExp
		{
			get{	
				if(!Directory.Exists(this.DirExp))
				{
					Directory.CreateDirectory(this.DirExp);
				}
				return DirExp;
			}
		}	
		/// <summary>
		/// Méthode de lecture du champ DirWks
		/// </summary>
		public string sDirWks
		{
			get{
				if(!Directory.Exists(this.DirWks))
				{
					Directory.CreateDirectory(this.DirWks);
				}

				return DirWks;
			}
		}
		
		/// <summary>
		/// Méthode de lecture du dossier sauvin de l'espace de travail
		/// </summary>
		public string sDirSauvIn
		{
			get{	
				// This goes through sDirWks, so the wks folder is created before its sauvin
				// subfolder.
				if(!Directory.Exists(this.sDirWks + "\\sauvin"))
				{
					Directory.CreateDirectory(this.sDirWks + "\\sauvin");
				}
				return sDirWks + "\\sauvin";
			}
		}	
		/// <summary>
		/// Méthode de lecture du dossier sauvout de l'espace de travail
		/// </summary>
		public string sDirSauvOut
		{
			get{	
				if(!Directory.Exists(this.sDirWks + "\\sauvout"))
				{
					Directory.CreateDirectory(this.sDirWks + "\\sauvout");
				}
				return sDirWks + "\\sauvout";
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirCtl
		/// </summary>
		public string sDirCtl
		{
			get{
				if(!Directory.Exists(this.DirCtl))
				{
					Directory.CreateDirectory(this.DirCtl);
				}
				return DirCtl;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirMnf
		/// </summary>
		public string sDirMnf
		{
			get{
				if(!Directory.Exists(this.DirMnf))
				{
					Directory.CreateDirectory(this.DirMnf);
				}
				return DirMnf;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ FicDoc
		/// </summary>
		public string sFicDoc
		{
			get{
				// The doc, database and signature file getters throw an OException when the file
				// is absent, so every caller must handle a missing install.
				if(!File.Exists(FicDoc))
				{
					throw new commun.OException("Manuel de documentation absent");
				}
				return FicDoc;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ FicBd
		/// </summary>
		public string sFicBd
		{
			get{
				if(!File.Exists(FicBd))
				{
					throw new commun.OException("Base de donnée absente : " + FicBd);
				}
				return FicBd;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ FicIni
		/// </summary>
		public string sFicIni
		{
			get{return FicIni;}
		}
		/// <summary>
		/// Méthode de lecture du champ FicSig
		/// </summary>
		public string sFicSig
		{
			get{				
				if (!File.Exists(FicSig))
				{
					throw new commun.OException("Fichier de configuration absent : " + FicSig);
				}
				return FicSig;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirSys
		/// </summary>
		public string sDirSys
		{
			get{
				if (!Directory.Exists(DirSys))
				{
					throw new commun.OException("INSTALLATION INCOMPLETE: dossier SYS manquant");
				}
				return DirSys;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirFmt
		/// </summary>
		public string sDirFmt
		{
			get{
				if (!Directory.Exists(DirFmt))
				{
					throw new commun.OException("INSTALLATION INCOMPLETE: dossier FMT manquant");
				}
				return DirFmt;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirTab
		/// </summary>
		public string sDirTab
		{
			get{
				if (!Directory.Exists(DirTab))
				{
					throw new commun.OException("INSTALLATION INCOMPLETE: dossier TABLES manquant");
				}
				return DirTab;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirRef
		/// </summary>
		public string sDirRef
		{
			get{
				if (!Directory.Exists(DirRef))
				{
					throw new commun.OException("INSTALLATION INCOMPLETE: dossier REF manquant");
				}
				return DirRef;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirBd
		/// </summary>
		public string sDirBd
		{
			get{
				if (!Directory.Exists(DirBd))
				{
					throw new commun.OException("INSTALLATION INCOMPLETE: dossier BD manquant");
				}
				return DirBd;
			}
		}
		/// <summary>
		/// Méthode de lecture du champ DirLog
		/// </summary>
		public string sDirLog
		{
			get{
				if(!Directory.Exists(this.DirLog))
				{
					Directory.CreateDirectory(this.DirLog);
				}
				return DirLog;
			}
		}

		/// <summary>
		/// Met à jour la structure des dossiers de l'aapplication.
		/// </summary>
		public void RefreshDossiers()
		{
			// Only files matching the pattern in the folder itself are deleted. Subfolders stay.
			// Reading the properties also recreates any missing folder. Called only when a new
			// treatment starts, so sauvin and sauvout then hold only that treatment's files.
			SupprDir(this.sDirLog,"*.*");
			SupprDir(this.sDirExp,"*.*");
			SupprDir(this.sDirSauvIn,"*.*");
			SupprDir(this.sDirSauvOut,"*.*");
		}
		
		/// <summary>
		/// Supprime la structures des dossiers de l'application.
		/// </summary>
		public void DeleteDossiers()
		{
			// sDirWks is cleared without recursion, so its ctl and mnf subfolders survive and are
			// emptied separately. The sauvin and sauvout subfolders are emptied by RefreshDossiers.
			SupprDir(this.sDirCtl,"*.*");
			SupprDir(this.sDirWks,"*.*");
			SupprDir(this.sDirMnf,"*.*");
			
		}
		/// <summary>
		/// Vérifie l'existence des fichiers exécutables pour l'application
		/// </summary>
		public void VerifDossiers()
		{
			// The install needs at least one .sig file in sys and one .mdb file in sys\bd. Any
			// name passes, and a missing folder throws first in the getter.
			if(new DirectoryInfo(sDirSys).GetFiles("*.sig").Length < 1)
			{
				throw new commun.OException("INSTALLATION INCOMPLETE: fichier SIG manquant");
			}
			if(new DirectoryInfo(sDirBd).GetFiles("*.mdb").Length < 1)
			{
				throw new commun.OException("INSTALLATION INCOMPLETE: fichier MDB manquant");
			}
		}
		
		private void SupprDir(string sDir, string sPattern)
		{
			DirectoryInfo oDir = new DirectoryInfo(sDir);
			FileInfo[] fis = oDir.GetFiles(sPattern);
			// The loop stops at the first file that cannot be deleted, so files after it remain. A
			// single warning is shown and nothing is rethrown.
			try
			{
				foreach(FileInfo fi in fis)
				{
					fi.Delete();
				}
			}
			catch
			{
				MessageBox.Show("Erreur dans la suppression des fichiers du dossier " + oDir.Name,"Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}	
		}
		/// <summary>
		/// Renvoie le nom de l'application en cours.
		/// </summary>
		/// <returns>Nom du logiciel</returns>
		public string RenvoiNomLogiciel()
		{
			// Returns null when the key is missing from the app config. The constructor and
			// VerifSig call ToLower on this value and would then throw NullReferenceException.
			return System.Configuration.ConfigurationSettings.AppSettings["nom_appli"];
		}
		/// <summary>
		/// Renvoi la version de l'application en cours.
		/// </summary>
		/// <returns>Version du logiciel</returns>
		public string RenvoiVersionLogiciel()
		{
			return System.Configuration.ConfigurationSettings.AppSettings["version"];
		}

		/// <summary>
		/// Verifie que la signature de l'application passé en paramètre et celle reférencée dans le fichier logiciel.sig est identique.
		/// </summary>
		/// <param name="sSgnACmp">Signature de l'application </param>
		public void VerifSig(string sSgnACmp)
		{
			string sSgnRef = "";
			
			// DTD and external resolution are turned off by the null resolver. The element name is
			// compared case-sensitively with the lowercased application name.
			XmlTextReader XReader = new XmlTextReader(sFicSig);
			XReader.XmlResolver = null;
			while(XReader.Read()) 
			{
				// If several elements match, the last one read supplies the reference signature.
				if(XReader.Name.Equals(RenvoiNomLogiciel().ToLower())  && XReader.NodeType == XmlNodeType.Element)
				{
					sSgnRef = XReader.GetAttribute("signature");					
				}
			}
			XReader.Close();
			
			// The comparison is ordinal and case-sensitive.
			if(sSgnRef != sSgnACmp)
			{
				throw new commun.OException("CONFIGURATION :" + Environment.NewLine + "Signature de l'application incorrecte, veuillez reeffectuer la mise à jour");
			}
		}

		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="sExecutable">Chemin du répertoire de l'application</param>
		public OConfig(string sExecutable)
		{
			FileInfo FicExe = new FileInfo(sExecutable);
			string sNom = RenvoiNomLogiciel();
			DirApp = FicExe.DirectoryName;
			DirSys = DirApp + "\\sys";
			DirDoc = DirApp + "\\doc";
			FicDoc = DirDoc + "\\" + sNom.ToLower() + ".pdf";
			FicIni = DirApp + "\\inimagic.ini";
			// This goes through the sDirSys getter, so the constructor throws an OException when
			// the sys folder is missing. The other paths are only computed here. For an app named
			// "Foo", the signature file is sys\foo.sig and the database is sys\bd\foo.mdb.
			FicSig = sDirSys + "\\" + sNom.ToLower() + ".sig";
			DirWks = DirApp + "\\wks";
			DirCtl = DirWks + "\\ctl";
			DirMnf = DirWks + "\\mnf";
			DirLog = DirApp + "\\log";
			DirTab = DirApp + "\\tables";
			DirExp = DirApp + "\\export";
			DirSauv = DirApp + "\\sauvegarde";
			DirRef = DirSys + "\\ref";
			DirFmt = DirSys + "\\fmt";
			DirBd = DirSys + "\\bd";
			FicBd = DirBd + "\\" + sNom.ToLower() + ".mdb";
		
		}
		
		/// <summary>
		/// Libère les ressources allouées.
		/// </summary>
		public void Dispose()
		{
			// Only some paths are cleared, and properties used afterwards operate on null paths.
			DirApp = null;
			DirSys = null;
			DirWks = null;
			DirMnf = null;
			DirDoc = null;
			FicDoc = null;
			DirLog = null;
			
			DirExp = null;
			DirSauv = null;
			DirCtl = null;
		}
	}
}
