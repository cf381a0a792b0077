/*
 * Tests the QUATEVIAZipLib64 class on a fixed temporary tree. Each mode is zipped, then extracted
 * with UnzipWithPath, and every file's content and relative path are compared. The helpers share
 * that tree: PrepareDossiers creates it, Contenu extracts into a fresh folder under sortie, Liste
 * checks contents and returns sorted relative paths, and Leve runs a delegate that must throw.
 * Each test deletes the tree in finally. The root name depends on the process id, so
 * PrepareDossiers first removes any tree left from the same run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUATEVIA.API.PP.Commun.Utils;

namespace tests
{
	/// <summary>
	/// Bibliothèque zip QUATEVIAZipLib64 : zipper un dossier, zipper une liste de fichiers,
	/// dézipper, contrôler une archive ; puis ses propres règles et erreurs.
	/// </summary>
	[csUnit.TestFixture]
	public class TestQUATEVIAZipLib64
	{
		/// <summary>
		/// The password used for every encrypted archive in these tests.
		/// </summary>
		private const string sMDP = "S3cret!";

		/// <summary>
		/// A parameterless delegate, so that zip methods and anonymous blocks can be held in one
		/// array and passed to Leve.
		/// </summary>
		private delegate void Appel();

		[csUnit.Test]
		public void ZipDossierNomsSeulsAvecOuSansMotDePasse()
		{
			string sRac = PrepareDossiers();
			try
			{
				QUATEVIAZipLib64 OZip = new QUATEVIAZipLib64();
				OZip.FolderToZip = Path.Combine(sRac, "src");
				OZip.ZipFileName = Path.Combine(sRac, "dossier.zip");
				// Extracting with paths shows that this archive is flat: c.txt from src/sous comes
				// back as c.txt.
				OZip.ZipFolder();
				// Fichiers du sous-dossier compris, enregistrés sous leur nom seul
				csUnit.Assert.Equals("a.txt;b.txt;c.txt", Contenu(OZip.ZipFileName, null, sRac), "ZipFolder");

				// Le niveau de compression est transmis à ZipForge : None n'en fait aucune
				OZip.NiveaudeCompression = QUATEVIAZipLib64.CompressionLevel.None;
				OZip.ZipFolder();
				// Each file holds over 2000 repeated characters. Any compression would make the
				// archive far smaller than three files' worth of raw content.
				csUnit.Assert.True(new FileInfo(OZip.ZipFileName).Length > 3 * ContenuAttendu("a.txt").Length, "None ne compresse pas");

				OZip.ZipFileName = Path.Combine(sRac, "dossier_mdp.zip");
				OZip.Password = sMDP;
				OZip.ZipFolderWithPassword();
				csUnit.Assert.Equals("a.txt;b.txt;c.txt", Contenu(OZip.ZipFileName, sMDP, sRac), "ZipFolderWithPassword");
				VerifieChiffree(OZip.ZipFileName, sRac);
			}
			finally
			{
				Directory.Delete(sRac, true);
			}
		}

		[csUnit.Test]
		public void ZipDossierCheminsRelatifsAuBaseDir()
		{
			string sRac = PrepareDossiers();
			try
			{
				QUATEVIAZipLib64 OZip = new QUATEVIAZipLib64();
				OZip.FolderToZip = Path.Combine(sRac, "src");
				OZip.BaseDir = sRac;
				OZip.ZipFileName = Path.Combine(sRac, "chemin.zip");
				OZip.ZipFolderWithPath();
				// Chemins relatifs au BaseDir, fichiers du premier niveau seulement ; UnzipWithPath les recrée
				csUnit.Assert.Equals("src/a.txt;src/b.txt", Contenu(OZip.ZipFileName, null, sRac), "ZipFolderWithPath");

				OZip.ZipFileName = Path.Combine(sRac, "chemin_mdp.zip");
				OZip.Password = sMDP;
				OZip.ZipFolderWithPathWithPassword();
				csUnit.Assert.Equals("src/a.txt;src/b.txt", Contenu(OZip.ZipFileName, sMDP, sRac), "ZipFolderWithPathWithPassword");
				VerifieChiffree(OZip.ZipFileName, sRac);
			}
			finally
			{
				Directory.Delete(sRac, true);
			}
		}

		[csUnit.Test]
		public void ZipListeDeFichiersDeDeuxDossiers()
		{
			string sRac = PrepareDossiers();
			try
			{
				QUATEVIAZipLib64 OZip = new QUATEVIAZipLib64();
				OZip.ZipFileName = Path.Combine(sRac, "liste.zip");
				// Files from two different folders are stored by name only, so a.txt and d.txt
				// come back side by side.
				OZip.AddFileToZip(Path.Combine(Path.Combine(sRac, "src"), "a.txt"));
				OZip.AddFileToZip(Path.Combine(sRac, "autre" + Path.DirectorySeparatorChar + "d.txt"));
				OZip.Zip();
				csUnit.Assert.Equals("a.txt;d.txt", Contenu(OZip.ZipFileName, null, sRac), "Zip");

				// Liste vidée puis même nom d'archive : seul le nouveau fichier y est
				OZip.EmptyLOF();
				OZip.AddFileToZip(Path.Combine(Path.Combine(Path.Combine(sRac, "src"), "sous"), "c.txt"));
				OZip.Password = sMDP;
				OZip.ZipWithPassword();
				csUnit.Assert.Equals("c.txt", Contenu(OZip.ZipFileName, sMDP, sRac), "ZipWithPassword");
				VerifieChiffree(OZip.ZipFileName, sRac);
			}
			finally
			{
				Directory.Delete(sRac, true);
			}
		}

		[csUnit.Test]
		public void DezipSansCheminsEtMotDePasseFaux()
		{
			string sRac = PrepareDossiers();
			try
			{
				QUATEVIAZipLib64 OZip = new QUATEVIAZipLib64();
				OZip.FolderToZip = Path.Combine(sRac, "src");
				OZip.BaseDir = sRac;
				OZip.ZipFileName = Path.Combine(sRac, "chemin_mdp.zip");
				OZip.Password = sMDP;
				OZip.ZipFolderWithPathWithPassword();

				// Unzip crée le dossier de sortie et ignore les dossiers enregistrés
				OZip.OutputFolder = Path.Combine(Path.Combine(sRac, "sortie"), "plat");
				OZip.Unzip();
				csUnit.Assert.Equals("a.txt;b.txt", Liste(OZip.OutputFolder), "Unzip sans chemins");

				// A wrong password must make Unzip throw; Leve checks only that some exception is
				// raised.
				OZip.Password = "faux";
				OZip.OutputFolder = Path.Combine(sRac, "faux");
				Leve(delegate { OZip.Unzip(); }, "Unzip avec un mot de passe faux");
			}
			finally
			{
				Directory.Delete(sRac, true);
			}
		}

		[csUnit.Test]
		public void ControleArchiveMotDePasseEtNombreDeFichiers()
		{
			string sRac = PrepareDossiers();
			try
			{
				QUATEVIAZipLib64 OZip = new QUATEVIAZipLib64();
				OZip.OutputFolder = Path.Combine(sRac, "controle");
				// A plain text file is given as the archive, so IsValideArchive must return false.
				// OutputFolder is set first because FileCount and IsPasswordValid throw without
				// it, as the errors test shows.
				OZip.ZipFileName = Path.Combine(Path.Combine(sRac, "autre"), "d.txt");
				csUnit.Assert.False(OZip.IsValideArchive(), "un fichier texte n'est pas une archive");

				OZip.FolderToZip = Path.Combine(sRac, "src");
				OZip.ZipFileName = Path.Combine(sRac, "dossier_mdp.zip");
				OZip.Password = sMDP;
				OZip.ZipFolderWithPassword();
				csUnit.Assert.True(OZip.IsValideArchive(), "archive valide");
				csUnit.Assert.True(OZip.IsPasswordValid(sMDP), "bon mot de passe");
				csUnit.Assert.False(OZip.IsPasswordValid("faux"), "mauvais mot de passe");
				// FileCount returns a long, hence 3L. ZipFolderWithPassword stored all three files
				// of src, including the one in src/sous.
				csUnit.Assert.Equals(3L, OZip.FileCount(), "nombre de fichiers");
			}
			finally
			{
				Directory.Delete(sRac, true);
			}
		}

		[csUnit.Test]
		public void ErreursDeQUATEVIAZipLib64()
		{
			string sRac = PrepareDossiers();
			try
			{
				QUATEVIAZipLib64 OZip = new QUATEVIAZipLib64();
				// The order is fixed: the first four methods zip FolderToZip, and the last two zip
				// the added file list. The indexed loop below relies on that order.
				Appel[] tZip = new Appel[] { OZip.ZipFolder, OZip.ZipFolderWithPassword, OZip.ZipFolderWithPath,
					OZip.ZipFolderWithPathWithPassword, OZip.Zip, OZip.ZipWithPassword };
				OZip.FolderToZip = Path.Combine(sRac, "src");
				foreach (Appel OAppel in tZip)
				{
					// ZipFileName is still unset, so every method must fail on the missing name
					// even though FolderToZip exists. Method.Name labels the failing case.
					VerifieMessage(Leve(OAppel, OAppel.Method.Name + " sans nom"), "Veuillez donner un nom au ZIP.");
				}

				// Les quatre zips de dossier refusent un dossier absent
				OZip.ZipFileName = Path.Combine(sRac, "x.zip");
				OZip.FolderToZip = Path.Combine(sRac, "absent");
				// Only the first four methods read FolderToZip, because Zip and ZipWithPassword
				// work from the file list.
				for (int i = 0; i < 4; i++)
				{
					VerifieMessage(Leve(tZip[i], tZip[i].Method.Name + " dossier absent"), "Le dossier à zipper n'existe pas !");
				}

				// OutputFolder was never set on this instance, so both calls must fail on it.
				VerifieMessage(Leve(delegate { OZip.FileCount(); }, "FileCount sans OutputFolder"), "OutputFolder obligatoire");
				VerifieMessage(Leve(delegate { OZip.IsPasswordValid(sMDP); }, "IsPasswordValid sans OutputFolder"), "OutputFolder obligatoire");

				// Fichier absent à l'ajout, ou disparu entre l'ajout et le zip
				Exception e = Leve(delegate { OZip.AddFileToZip(Path.Combine(sRac, "absent.txt")); }, "AddFileToZip fichier absent");
				// Here the exception type itself is required, for both the check when the file is
				// added and the check when Zip runs.
				csUnit.Assert.True(e is FileNotFoundException, e.GetType().Name);
				string sFic = Path.Combine(Path.Combine(sRac, "autre"), "d.txt");
				OZip.AddFileToZip(sFic);
				// Deleting the file after AddFileToZip shows that Zip checks the listed files
				// again when it runs.
				File.Delete(sFic);
				e = Leve(OZip.Zip, "Zip d'un fichier disparu");
				csUnit.Assert.True(e is FileNotFoundException, e.GetType().Name);
			}
			finally
			{
				Directory.Delete(sRac, true);
			}
		}

		/**********************************************************************/
		// Dossier temporaire : src/a.txt, src/b.txt, src/sous/c.txt, autre/d.txt (contenu compressible)
		private static string PrepareDossiers()
		{
			// An existing root is removed first, so each test starts from exactly the four known
			// files.
			string sRac = Path.Combine(Path.GetTempPath(), "agraf_calnonor_" + System.Diagnostics.Process.GetCurrentProcess().Id);
			if (Directory.Exists(sRac))
			{
				Directory.Delete(sRac, true);
			}
			Directory.CreateDirectory(Path.Combine(Path.Combine(sRac, "src"), "sous"));
			Directory.CreateDirectory(Path.Combine(sRac, "autre"));
			foreach (string sFic in new string[] { "src/a.txt", "src/b.txt", "src/sous/c.txt", "autre/d.txt" })
			{
				// Each file's content depends only on its bare name, which lets Liste check
				// extracted files without knowing their folder.
				File.WriteAllText(Path.Combine(sRac, sFic), ContenuAttendu(Path.GetFileName(sFic)));
			}
			return sRac;
		}

		private static string ContenuAttendu(string sNom)
		{
			// 2000 identical characters make the content very compressible, and the name suffix
			// keeps each file's content distinct.
			return new string('x', 2000) + " contenu de " + sNom;
		}

		// Extrait l'archive avec UnzipWithPath dans un nouveau dossier, vérifie le contenu de chaque fichier
		// et renvoie leurs chemins relatifs triés
		private static string Contenu(string sZip, string sMotDePasse, string sRac)
		{
			QUATEVIAZipLib64 OZip = new QUATEVIAZipLib64();
			OZip.ZipFileName = sZip;
			OZip.Password = sMotDePasse;
			// Extracting into sortie/<archive name> keeps the output of different archives apart.
			// An older folder of the same name is removed first, so stale files are never listed.
			OZip.OutputFolder = Path.Combine(Path.Combine(sRac, "sortie"), Path.GetFileNameWithoutExtension(sZip));
			if (Directory.Exists(OZip.OutputFolder))
			{
				Directory.Delete(OZip.OutputFolder, true);
			}
			OZip.UnzipWithPath();
			return Liste(OZip.OutputFolder);
		}

		private static string Liste(string sDossier)
		{
			List<string> lNoms = new List<string>();
			foreach (string sFic in Directory.GetFiles(sDossier, "*", SearchOption.AllDirectories))
			{
				csUnit.Assert.Equals(ContenuAttendu(Path.GetFileName(sFic)), File.ReadAllText(sFic), sFic);
				// Relative paths are written with '/' whatever the platform. The ordinal sort
				// makes the joined string independent of the order GetFiles returns.
				lNoms.Add(sFic.Substring(sDossier.Length + 1).Replace(Path.DirectorySeparatorChar, '/'));
			}
			lNoms.Sort(StringComparer.Ordinal);
			return string.Join(";", lNoms.ToArray());
		}

		// L'archive est bien chiffrée : un autre mot de passe est refusé
		private static void VerifieChiffree(string sZip, string sRac)
		{
			QUATEVIAZipLib64 OZip = new QUATEVIAZipLib64();
			OZip.ZipFileName = sZip;
			OZip.OutputFolder = Path.Combine(sRac, "controle");
			// This instance has no Password set; only the wrong password passed to IsPasswordValid
			// is tried, and it must be rejected.
			csUnit.Assert.False(OZip.IsPasswordValid("faux"), sZip + " doit être chiffrée");
		}

		// Exécute l'appel, qui doit lever une exception, et la renvoie
		private static Exception Leve(Appel OAppel, string sCas)
		{
			try
			{
				OAppel();
			}
			catch (Exception e)
			{
				return e;
			}
			// Reached only when the call returned without throwing.
			csUnit.Assert.Fail(sCas + " : exception attendue");
			return null;
		}

		private static void VerifieMessage(Exception e, string sAttendu)
		{
			// A substring match, so the exception message may carry more text around the expected
			// part.
			csUnit.Assert.True(e.Message.IndexOf(sAttendu) >= 0, e.Message);
		}
	}
}
