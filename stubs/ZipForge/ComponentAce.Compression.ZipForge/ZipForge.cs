// Stand-in (remplaçant) de la classe ZipForge de la bibliothèque ZipForge (ComponentAce).
// Ce n'est pas le produit réel : seuls les membres appelés par QUATEVIAZipLib64 sont fournis,
// et le travail sur les archives est confié à ICSharpCode.SharpZipLib (GAC Mono).
// Fonctionnement :
//  - OpenArchive(FileMode.Create), ou OpenArchive() sans fichier existant : nouvelle archive vide ;
//    OpenArchive() sur un fichier existant : ouverture en lecture ;
//  - AddFiles met des fichiers en attente (fichier seul ou masque cherché dans les sous-dossiers),
//    CloseArchive écrit la nouvelle archive (entrées chiffrées ZipCrypto si Password est renseigné) ;
//    Dispose ferme sans rien écrire ; l'ajout dans une archive existante n'est pas géré ;
//  - ExtractFiles, IsValidArchiveFile, IsFilePasswordValid et FileCount lisent le fichier sur disque.
// Les chemins absolus écrits avec des '\' sont convertis en '/'.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Checksums;
using ICSharpCode.SharpZipLib.Zip;
using ComponentAce.Compression.Archiver;
using Remplacants;

namespace ComponentAce.Compression.ZipForge
{
	/// <summary>
	/// Archive zip : création, extraction et contrôles, une archive à la fois.
	/// </summary>
	public class ZipForge : IDisposable
	{
		private string sFileName = string.Empty;
		private string sBaseDir = string.Empty;
		private string sPassword = string.Empty;
		private CompressionLevel eNiveau = CompressionLevel.Normal;
		private Zip64Mode eZip64 = Zip64Mode.Disabled;
		private SpanningMode eDecoupage = SpanningMode.None;
		private ArchiverOptions OOptions = new ArchiverOptions();
		private SpanningOptions ODecoupage = new SpanningOptions();

		// Etat de l'archive ouverte
		private bool bOuverte = false;
		private bool bNouvelle = false;
		private string sCheminArchive = string.Empty;
		// Entrées en attente d'écriture : object[] { fichier source, nom d'entrée, mot de passe, niveau deflate }
		private ArrayList LstAjouts = new ArrayList();

		public ZipForge()
		{
		}

		/// <summary>
		/// Chemin du fichier archive.
		/// </summary>
		public string FileName
		{
			get { return sFileName; }
			set { sFileName = value; }
		}

		/// <summary>
		/// Dossier de base : origine des masques et des chemins relatifs à l'ajout, destination à l'extraction.
		/// </summary>
		public string BaseDir
		{
			get { return sBaseDir; }
			set { sBaseDir = value; }
		}

		/// <summary>
		/// Mot de passe : chiffre les fichiers ajoutés ensuite, déchiffre à l'extraction. Vide : pas de chiffrement.
		/// </summary>
		public string Password
		{
			get { return sPassword; }
			set { sPassword = value; }
		}

		/// <summary>
		/// Niveau de compression des fichiers ajoutés ensuite.
		/// </summary>
		public CompressionLevel CompressionLevel
		{
			get { return eNiveau; }
			set { eNiveau = value; }
		}

		/// <summary>
		/// Conservé sans effet : SharpZipLib passe seul en Zip64 quand une entrée l'exige.
		/// </summary>
		public Zip64Mode Zip64Mode
		{
			get { return eZip64; }
			set { eZip64 = value; }
		}

		/// <summary>
		/// Conservé sans effet : l'archive est toujours écrite en un seul fichier.
		/// </summary>
		public SpanningMode SpanningMode
		{
			get { return eDecoupage; }
			set { eDecoupage = value; }
		}

		public ArchiverOptions Options
		{
			get { return OOptions; }
		}

		public SpanningOptions SpanningOptions
		{
			get { return ODecoupage; }
		}

		/// <summary>
		/// Nombre d'entrées fichiers (les entrées dossiers ne comptent pas).
		/// </summary>
		public int FileCount
		{
			get
			{
				if (bOuverte && bNouvelle)
					return LstAjouts.Count;

				int iNb = 0;
				ZipFile OZip = OuvreZip(CheminLecture());
				try
				{
					foreach (ZipEntry OEntree in OZip)
					{
						if (OEntree.IsFile)
							iNb++;
					}
				}
				finally
				{
					OZip.Close();
				}
				return iNb;
			}
		}

		/// <summary>
		/// Ouvre l'archive existante, ou en commence une nouvelle si le fichier n'existe pas.
		/// </summary>
		public void OpenArchive()
		{
			OpenArchive(FileMode.OpenOrCreate);
		}

		/// <summary>
		/// Create : nouvelle archive ; OpenOrCreate : archive existante sinon nouvelle.
		/// </summary>
		public void OpenArchive(FileMode eMode)
		{
			if (bOuverte)
				throw new InvalidOperationException("L'archive est déjà ouverte : " + sCheminArchive);

			string sChemin = CheminArchive();
			bNouvelle = (eMode == FileMode.Create) || !File.Exists(sChemin);

			// Une archive existante doit être un zip lisible
			if (!bNouvelle)
				OuvreZip(sChemin).Close();

			sCheminArchive = sChemin;
			LstAjouts.Clear();
			bOuverte = true;
		}

		/// <summary>
		/// Ecrit la nouvelle archive avec les fichiers en attente puis ferme. Sans archive ouverte : rien.
		/// </summary>
		public void CloseArchive()
		{
			if (!bOuverte)
				return;
			try
			{
				if (bNouvelle)
					EcritArchive();
			}
			finally
			{
				Ferme();
			}
		}

		/// <summary>
		/// Ferme l'archive sans écrire les fichiers en attente.
		/// </summary>
		public void Dispose()
		{
			Ferme();
		}

		/// <summary>
		/// Met en attente un fichier (chemin absolu ou relatif au BaseDir) ou tous les fichiers répondant
		/// à un masque (*, ?) dans le dossier du masque et ses sous-dossiers.
		/// </summary>
		public void AddFiles(string sMasque)
		{
			VerifieOuverte();
			if (!bNouvelle)
				throw new NotSupportedException("Ajout dans une archive existante non géré (remplaçant ZipForge) : " + sCheminArchive);
			if (sMasque == null || sMasque == string.Empty)
				throw new ArgumentException("Masque de fichiers vide.");

			string sChemin = CheminAbsolu(sMasque);
			string sNomMasque = Path.GetFileName(sChemin);
			if (sNomMasque.IndexOfAny(new char[] { '*', '?' }) >= 0)
			{
				string sDossier = Path.GetDirectoryName(sChemin);
				if (!Directory.Exists(sDossier))
					throw new DirectoryNotFoundException("Dossier introuvable : " + sDossier);

				Regex OMasque = RegexMasque(sNomMasque);
				string[] sFichiers = Directory.GetFiles(sDossier, "*", SearchOption.AllDirectories);
				Array.Sort(sFichiers, StringComparer.Ordinal);
				foreach (string sFichier in sFichiers)
				{
					// L'archive elle-même n'est jamais ajoutée
					if (OMasque.IsMatch(Path.GetFileName(sFichier))
						&& string.Compare(Path.GetFullPath(sFichier), sCheminArchive, StringComparison.OrdinalIgnoreCase) != 0)
						AjouteEntree(Path.GetFullPath(sFichier));
				}
			}
			else
			{
				if (!File.Exists(sChemin))
					throw new FileNotFoundException("Fichier introuvable : " + sChemin, sChemin);
				AjouteEntree(sChemin);
			}
		}

		/// <summary>
		/// Extrait dans BaseDir les fichiers répondant au masque ; Options.CreateDirs recrée les dossiers
		/// enregistrés, sinon chaque fichier est extrait sous son nom seul. Mot de passe faux : exception.
		/// </summary>
		public void ExtractFiles(string sMasque)
		{
			VerifieOuverte();
			if (bNouvelle)
			{
				if (!File.Exists(sCheminArchive))
					throw new FileNotFoundException("Archive introuvable : " + sCheminArchive, sCheminArchive);
				return;
			}

			string sDestination = DossierBase();
			Directory.CreateDirectory(sDestination);
			ZipFile OZip = OuvreZip(sCheminArchive);
			try
			{
				if (sPassword != null && sPassword != string.Empty)
					OZip.Password = sPassword;

				foreach (ZipEntry OEntree in OZip)
				{
					string sNomEntree = OEntree.Name.Replace('\\', '/');
					if (!CorrespondMasque(sMasque, sNomEntree))
						continue;

					if (OEntree.IsDirectory)
					{
						if (OOptions.CreateDirs)
							Directory.CreateDirectory(CheminCible(sDestination, sNomEntree));
						continue;
					}

					string sCible;
					if (OOptions.CreateDirs)
						sCible = CheminCible(sDestination, sNomEntree);
					else
						sCible = CheminCible(sDestination, NomCourt(sNomEntree));
					Directory.CreateDirectory(Path.GetDirectoryName(sCible));

					FileStream fsCible = null;
					try
					{
						Stream sEntree = OuvreEntree(OZip, OEntree);
						fsCible = new FileStream(sCible, FileMode.Create, FileAccess.Write);
						bool bCrcOk = CopieEntree(sEntree, OEntree, fsCible);
						fsCible.Close();
						if (!bCrcOk)
							throw new ZipException("Contenu altéré ou mot de passe incorrect : " + OEntree.Name);
					}
					catch
					{
						// Pas de fichier partiel ou mal déchiffré
						if (fsCible != null)
						{
							fsCible.Close();
							File.Delete(sCible);
						}
						throw;
					}
					File.SetLastWriteTime(sCible, OEntree.DateTime);
				}
			}
			finally
			{
				OZip.Close();
			}
		}

		/// <summary>
		/// true si FileName désigne une archive zip lisible (l'archive n'a pas à être ouverte).
		/// </summary>
		public bool IsValidArchiveFile()
		{
			try
			{
				string sChemin = CheminLecture();
				if (!File.Exists(sChemin))
					return false;
				ZipFile OZip = new ZipFile(sChemin);
				try
				{
					return OZip.TestArchive(false);
				}
				finally
				{
					OZip.Close();
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// true si le mot de passe déchiffre les entrées chiffrées répondant au masque : contrôle d'en-tête
		/// pour chacune et lecture complète (CRC) de la plus petite. Sans entrée chiffrée : true.
		/// </summary>
		public bool IsFilePasswordValid(string sMasque, string sMotDePasse)
		{
			ZipFile OZip = OuvreZip(CheminLecture());
			try
			{
				if (sMotDePasse != null && sMotDePasse != string.Empty)
					OZip.Password = sMotDePasse;

				ZipEntry OPlusPetite = null;
				foreach (ZipEntry OEntree in OZip)
				{
					if (!OEntree.IsFile || !OEntree.IsCrypted || !CorrespondMasque(sMasque, OEntree.Name.Replace('\\', '/')))
						continue;
					try
					{
						OZip.GetInputStream(OEntree).Close();
					}
					catch (Exception)
					{
						return false;
					}
					if (OPlusPetite == null || OEntree.CompressedSize < OPlusPetite.CompressedSize)
						OPlusPetite = OEntree;
				}
				if (OPlusPetite == null)
					return true;
				try
				{
					return CopieEntree(OZip.GetInputStream(OPlusPetite), OPlusPetite, Stream.Null);
				}
				catch (Exception)
				{
					return false;
				}
			}
			finally
			{
				OZip.Close();
			}
		}

		/**********************************************************************/
		// Ecriture de la nouvelle archive dans un fichier temporaire, renommé à la fin
		private void EcritArchive()
		{
			string sTemp = sCheminArchive + ".tmp";
			FileStream fsSortie = new FileStream(sTemp, FileMode.Create, FileAccess.Write);
			try
			{
				ZipOutputStream zosSortie = new ZipOutputStream(fsSortie);
				byte[] bTampon = new byte[65536];
				foreach (object[] OAjout in LstAjouts)
				{
					string sSource = (string)OAjout[0];
					string sMotDePasse = (string)OAjout[2];
					if (sMotDePasse == null || sMotDePasse == string.Empty)
						zosSortie.Password = null;
					else
						zosSortie.Password = sMotDePasse;
					zosSortie.SetLevel((int)OAjout[3]);

					FileInfo fiSource = new FileInfo(sSource);
					ZipEntry OEntree = new ZipEntry((string)OAjout[1]);
					OEntree.DateTime = fiSource.LastWriteTime;
					zosSortie.PutNextEntry(OEntree);
					FileStream fsSource = new FileStream(sSource, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					try
					{
						int iLu;
						while ((iLu = fsSource.Read(bTampon, 0, bTampon.Length)) > 0)
							zosSortie.Write(bTampon, 0, iLu);
					}
					finally
					{
						fsSource.Close();
					}
					zosSortie.CloseEntry();
				}
				zosSortie.Finish();
				zosSortie.Close();
			}
			catch
			{
				fsSortie.Close();
				File.Delete(sTemp);
				throw;
			}
			if (File.Exists(sCheminArchive))
				File.Delete(sCheminArchive);
			File.Move(sTemp, sCheminArchive);
		}

		// Mise en attente d'un fichier ; une entrée de même nom remplace la précédente
		private void AjouteEntree(string sFichier)
		{
			string sNom;
			if (OOptions.StorePath == StorePathMode.RelativePath)
				sNom = NomRelatif(sFichier);
			else
				sNom = Path.GetFileName(sFichier);

			for (int i = LstAjouts.Count - 1; i >= 0; i--)
			{
				if (string.Compare((string)((object[])LstAjouts[i])[1], sNom, StringComparison.OrdinalIgnoreCase) == 0)
					LstAjouts.RemoveAt(i);
			}
			LstAjouts.Add(new object[] { sFichier, sNom, sPassword, NiveauDeflate(eNiveau) });
		}

		private static int NiveauDeflate(CompressionLevel eNiv)
		{
			switch (eNiv)
			{
				case CompressionLevel.None:
					return 0;
				case CompressionLevel.Fastest:
					return 1;
				case CompressionLevel.Max:
					return 9;
				default:
					return 6;
			}
		}

		// Chemin relatif au BaseDir avec des '/' ; nom seul pour un fichier hors du BaseDir
		private string NomRelatif(string sFichier)
		{
			string sBase = DossierBase().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (sFichier.StartsWith(sBase, StringComparison.OrdinalIgnoreCase))
				return sFichier.Substring(sBase.Length).Replace(Path.DirectorySeparatorChar, '/');
			return Path.GetFileName(sFichier);
		}

		// Ouverture du flux d'une entrée, erreur explicite si le mot de passe manque ou est faux
		private static Stream OuvreEntree(ZipFile OZip, ZipEntry OEntree)
		{
			try
			{
				return OZip.GetInputStream(OEntree);
			}
			catch (ZipException ex)
			{
				throw new ZipException("Lecture impossible de l'entrée " + OEntree.Name + " : " + ex.Message);
			}
		}

		// Copie du contenu d'une entrée, renvoie true si le CRC est correct
		private static bool CopieEntree(Stream sEntree, ZipEntry OEntree, Stream sSortie)
		{
			Crc32 OCrc = new Crc32();
			byte[] bTampon = new byte[65536];
			try
			{
				int iLu;
				while ((iLu = sEntree.Read(bTampon, 0, bTampon.Length)) > 0)
				{
					OCrc.Update(bTampon, 0, iLu);
					sSortie.Write(bTampon, 0, iLu);
				}
			}
			finally
			{
				sEntree.Close();
			}
			return OCrc.Value == (OEntree.Crc & 0xFFFFFFFFL);
		}

		// Masque appliqué au nom seul de l'entrée, ou au nom complet si le masque contient un dossier
		private static bool CorrespondMasque(string sMasque, string sNomEntree)
		{
			if (sMasque == null || sMasque == string.Empty)
				sMasque = "*.*";
			sMasque = sMasque.Replace('\\', '/');
			if (sMasque.IndexOf('/') >= 0)
				return RegexMasque(sMasque).IsMatch(sNomEntree.TrimEnd('/'));
			return RegexMasque(sMasque).IsMatch(NomCourt(sNomEntree));
		}

		// Masque de type Windows : * et ? ; "*.*" désigne tous les fichiers, même sans extension
		private static Regex RegexMasque(string sMasque)
		{
			if (sMasque == "*.*" || sMasque.EndsWith("/*.*"))
				sMasque = sMasque.Substring(0, sMasque.Length - 2);
			string sMotif = "^" + Regex.Escape(sMasque).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			return new Regex(sMotif, RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		// Dernier élément d'un nom d'entrée
		private static string NomCourt(string sNomEntree)
		{
			string sNom = sNomEntree.TrimEnd('/');
			return sNom.Substring(sNom.LastIndexOf('/') + 1);
		}

		// Chemin de destination d'une entrée, sans remonter au-dessus du dossier de destination
		private static string CheminCible(string sDestination, string sNomEntree)
		{
			string sCible = sDestination;
			foreach (string sPartie in sNomEntree.Split('/'))
			{
				if (sPartie != string.Empty && sPartie != "." && sPartie != ".." && sPartie.IndexOf(':') < 0)
					sCible = Path.Combine(sCible, sPartie);
			}
			return sCible;
		}

		private ZipFile OuvreZip(string sChemin)
		{
			if (!File.Exists(sChemin))
				throw new FileNotFoundException("Archive introuvable : " + sChemin, sChemin);
			try
			{
				return new ZipFile(sChemin);
			}
			catch (Exception ex)
			{
				throw new ZipException("Archive zip invalide : " + sChemin + " (" + ex.Message + ")");
			}
		}

		private void VerifieOuverte()
		{
			if (!bOuverte)
				throw new InvalidOperationException("Aucune archive ouverte (OpenArchive).");
		}

		private void Ferme()
		{
			bOuverte = false;
			bNouvelle = false;
			LstAjouts.Clear();
		}

		// Archive ouverte, sinon FileName
		private string CheminLecture()
		{
			if (bOuverte)
				return sCheminArchive;
			return CheminArchive();
		}

		private string CheminArchive()
		{
			if (sFileName == null || sFileName == string.Empty)
				throw new ArgumentException("Nom de l'archive (FileName) non renseigné.");
			return Path.GetFullPath(CheminWindows.Local(sFileName));
		}

		private string DossierBase()
		{
			if (sBaseDir == null || sBaseDir == string.Empty)
				return Directory.GetCurrentDirectory();
			return Path.GetFullPath(CheminWindows.Local(sBaseDir));
		}

		private string CheminAbsolu(string sChemin)
		{
			string sResultat = CheminWindows.Local(sChemin);
			if (!Path.IsPathRooted(sResultat))
				sResultat = CheminWindows.Local(Path.Combine(DossierBase(), sResultat));
			return Path.GetFullPath(sResultat);
		}
	}
}
