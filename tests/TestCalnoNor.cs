using System;
using System.Collections.Generic;
using System.IO;
using QUATEVIA.API.PP.Commun.Utils;

namespace tests
{
	/// <summary>
	/// Bibliothèque zip CalnoNor (QUATEVIAZipLib64) : L1 zipper un dossier, L2 zipper une liste de fichiers,
	/// L3 dézipper, L4 contrôler une archive ; puis ses propres règles et erreurs.
	/// </summary>
	[csUnit.TestFixture]
	public class TestCalnoNor
	{
		private const string sMDP = "S3cret!";

		private delegate void Appel();

		[csUnit.Test]
		public void ZipDossierNomsSeulsAvecOuSansMotDePasse()
		{
			string sRac = PrepareDossiers();
			try
			{
				CalnoNor OCal = new CalnoNor();
				OCal.FolderToZip = Path.Combine(sRac, "src");
				OCal.ZipFileName = Path.Combine(sRac, "dossier.zip");
				OCal.ZipFolder();
				// Fichiers du sous-dossier compris, enregistrés sous leur nom seul
				csUnit.Assert.Equals("a.txt;b.txt;c.txt", Contenu(OCal.ZipFileName, null, sRac), "ZipFolder");

				// Le niveau de compression est transmis à ZipForge : None n'en fait aucune
				OCal.NiveaudeCompression = CalnoNor.CompressionLevel.None;
				OCal.ZipFolder();
				csUnit.Assert.True(new FileInfo(OCal.ZipFileName).Length > 3 * ContenuAttendu("a.txt").Length, "None ne compresse pas");

				OCal.ZipFileName = Path.Combine(sRac, "dossier_mdp.zip");
				OCal.Password = sMDP;
				OCal.ZipFolderWithPassword();
				csUnit.Assert.Equals("a.txt;b.txt;c.txt", Contenu(OCal.ZipFileName, sMDP, sRac), "ZipFolderWithPassword");
				VerifieChiffree(OCal.ZipFileName, sRac);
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
				CalnoNor OCal = new CalnoNor();
				OCal.FolderToZip = Path.Combine(sRac, "src");
				OCal.BaseDir = sRac;
				OCal.ZipFileName = Path.Combine(sRac, "chemin.zip");
				OCal.ZipFolderWithPath();
				// Chemins relatifs au BaseDir, fichiers du premier niveau seulement ; UnzipWithPath les recrée
				csUnit.Assert.Equals("src/a.txt;src/b.txt", Contenu(OCal.ZipFileName, null, sRac), "ZipFolderWithPath");

				OCal.ZipFileName = Path.Combine(sRac, "chemin_mdp.zip");
				OCal.Password = sMDP;
				OCal.ZipFolderWithPathWithPassword();
				csUnit.Assert.Equals("src/a.txt;src/b.txt", Contenu(OCal.ZipFileName, sMDP, sRac), "ZipFolderWithPathWithPassword");
				VerifieChiffree(OCal.ZipFileName, sRac);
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
				CalnoNor OCal = new CalnoNor();
				OCal.ZipFileName = Path.Combine(sRac, "liste.zip");
				OCal.AddFileToZip(Path.Combine(Path.Combine(sRac, "src"), "a.txt"));
				OCal.AddFileToZip(Path.Combine(sRac, "autre" + Path.DirectorySeparatorChar + "d.txt"));
				OCal.Zip();
				csUnit.Assert.Equals("a.txt;d.txt", Contenu(OCal.ZipFileName, null, sRac), "Zip");

				// Liste vidée puis même nom d'archive : seul le nouveau fichier y est
				OCal.EmptyLOF();
				OCal.AddFileToZip(Path.Combine(Path.Combine(Path.Combine(sRac, "src"), "sous"), "c.txt"));
				OCal.Password = sMDP;
				OCal.ZipWithPassword();
				csUnit.Assert.Equals("c.txt", Contenu(OCal.ZipFileName, sMDP, sRac), "ZipWithPassword");
				VerifieChiffree(OCal.ZipFileName, sRac);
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
				CalnoNor OCal = new CalnoNor();
				OCal.FolderToZip = Path.Combine(sRac, "src");
				OCal.BaseDir = sRac;
				OCal.ZipFileName = Path.Combine(sRac, "chemin_mdp.zip");
				OCal.Password = sMDP;
				OCal.ZipFolderWithPathWithPassword();

				// Unzip crée le dossier de sortie et ignore les dossiers enregistrés
				OCal.OutputFolder = Path.Combine(Path.Combine(sRac, "sortie"), "plat");
				OCal.Unzip();
				csUnit.Assert.Equals("a.txt;b.txt", Liste(OCal.OutputFolder), "Unzip sans chemins");

				OCal.Password = "faux";
				OCal.OutputFolder = Path.Combine(sRac, "faux");
				Leve(delegate { OCal.Unzip(); }, "Unzip avec un mot de passe faux");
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
				CalnoNor OCal = new CalnoNor();
				OCal.OutputFolder = Path.Combine(sRac, "controle");
				OCal.ZipFileName = Path.Combine(Path.Combine(sRac, "autre"), "d.txt");
				csUnit.Assert.False(OCal.IsValideArchive(), "un fichier texte n'est pas une archive");

				OCal.FolderToZip = Path.Combine(sRac, "src");
				OCal.ZipFileName = Path.Combine(sRac, "dossier_mdp.zip");
				OCal.Password = sMDP;
				OCal.ZipFolderWithPassword();
				csUnit.Assert.True(OCal.IsValideArchive(), "archive valide");
				csUnit.Assert.True(OCal.IsPasswordValid(sMDP), "bon mot de passe");
				csUnit.Assert.False(OCal.IsPasswordValid("faux"), "mauvais mot de passe");
				csUnit.Assert.Equals(3L, OCal.FileCount(), "nombre de fichiers");
			}
			finally
			{
				Directory.Delete(sRac, true);
			}
		}

		[csUnit.Test]
		public void ErreursDeCalnoNor()
		{
			string sRac = PrepareDossiers();
			try
			{
				CalnoNor OCal = new CalnoNor();
				Appel[] tZip = new Appel[] { OCal.ZipFolder, OCal.ZipFolderWithPassword, OCal.ZipFolderWithPath,
					OCal.ZipFolderWithPathWithPassword, OCal.Zip, OCal.ZipWithPassword };
				OCal.FolderToZip = Path.Combine(sRac, "src");
				foreach (Appel OAppel in tZip)
				{
					VerifieMessage(Leve(OAppel, OAppel.Method.Name + " sans nom"), "Veuillez donner un nom au ZIP.");
				}

				// Les quatre zips de dossier refusent un dossier absent
				OCal.ZipFileName = Path.Combine(sRac, "x.zip");
				OCal.FolderToZip = Path.Combine(sRac, "absent");
				for (int i = 0; i < 4; i++)
				{
					VerifieMessage(Leve(tZip[i], tZip[i].Method.Name + " dossier absent"), "Le dossier à zipper n'existe pas !");
				}

				VerifieMessage(Leve(delegate { OCal.FileCount(); }, "FileCount sans OutputFolder"), "OutputFolder obligatoire");
				VerifieMessage(Leve(delegate { OCal.IsPasswordValid(sMDP); }, "IsPasswordValid sans OutputFolder"), "OutputFolder obligatoire");

				// Fichier absent à l'ajout, ou disparu entre l'ajout et le zip
				Exception e = Leve(delegate { OCal.AddFileToZip(Path.Combine(sRac, "absent.txt")); }, "AddFileToZip fichier absent");
				csUnit.Assert.True(e is FileNotFoundException, e.GetType().Name);
				string sFic = Path.Combine(Path.Combine(sRac, "autre"), "d.txt");
				OCal.AddFileToZip(sFic);
				File.Delete(sFic);
				e = Leve(OCal.Zip, "Zip d'un fichier disparu");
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
			string sRac = Path.Combine(Path.GetTempPath(), "agraf_calnonor_" + System.Diagnostics.Process.GetCurrentProcess().Id);
			if (Directory.Exists(sRac))
			{
				Directory.Delete(sRac, true);
			}
			Directory.CreateDirectory(Path.Combine(Path.Combine(sRac, "src"), "sous"));
			Directory.CreateDirectory(Path.Combine(sRac, "autre"));
			foreach (string sFic in new string[] { "src/a.txt", "src/b.txt", "src/sous/c.txt", "autre/d.txt" })
			{
				File.WriteAllText(Path.Combine(sRac, sFic), ContenuAttendu(Path.GetFileName(sFic)));
			}
			return sRac;
		}

		private static string ContenuAttendu(string sNom)
		{
			return new string('x', 2000) + " contenu de " + sNom;
		}

		// Extrait l'archive avec UnzipWithPath dans un nouveau dossier, vérifie le contenu de chaque fichier
		// et renvoie leurs chemins relatifs triés
		private static string Contenu(string sZip, string sMotDePasse, string sRac)
		{
			CalnoNor OCal = new CalnoNor();
			OCal.ZipFileName = sZip;
			OCal.Password = sMotDePasse;
			OCal.OutputFolder = Path.Combine(Path.Combine(sRac, "sortie"), Path.GetFileNameWithoutExtension(sZip));
			if (Directory.Exists(OCal.OutputFolder))
			{
				Directory.Delete(OCal.OutputFolder, true);
			}
			OCal.UnzipWithPath();
			return Liste(OCal.OutputFolder);
		}

		private static string Liste(string sDossier)
		{
			List<string> lNoms = new List<string>();
			foreach (string sFic in Directory.GetFiles(sDossier, "*", SearchOption.AllDirectories))
			{
				csUnit.Assert.Equals(ContenuAttendu(Path.GetFileName(sFic)), File.ReadAllText(sFic), sFic);
				lNoms.Add(sFic.Substring(sDossier.Length + 1).Replace(Path.DirectorySeparatorChar, '/'));
			}
			lNoms.Sort(StringComparer.Ordinal);
			return string.Join(";", lNoms.ToArray());
		}

		// L'archive est bien chiffrée : un autre mot de passe est refusé
		private static void VerifieChiffree(string sZip, string sRac)
		{
			CalnoNor OCal = new CalnoNor();
			OCal.ZipFileName = sZip;
			OCal.OutputFolder = Path.Combine(sRac, "controle");
			csUnit.Assert.False(OCal.IsPasswordValid("faux"), sZip + " doit être chiffrée");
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
			csUnit.Assert.Fail(sCas + " : exception attendue");
			return null;
		}

		private static void VerifieMessage(Exception e, string sAttendu)
		{
			csUnit.Assert.True(e.Message.IndexOf(sAttendu) >= 0, e.Message);
		}
	}
}
