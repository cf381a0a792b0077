/*
 * Exercises the export and add-to-basket buttons of the main window without a processing run.
 * FenetreApresLancement writes a small archive file and sets sFicExport and bLancementVal, so the
 * handlers act as after a valid run. Exporte presets the folder dialog path and answers the
 * dialogs in order through a Repondeur. The tests then check the copied file, the ini keys written
 * and the messages shown.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using configuration;
using Ini;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// Export de l'archive dans un dossier choisi (hors du dossier d'installation) et ajout dans le
	/// panier d'e-POP, par les gestionnaires de la fenêtre principale.
	/// </summary>
	[csUnit.TestFixture]
	public class TestExport
	{
		private static traitement.frTraitement FenetreApresLancement(string sArchive)
		{
			traitement.frTraitement OFr = Poste.Ouvre(null, null, null);
			File.WriteAllText(sArchive, "archive");
			Prive.FixeChamp(OFr, "sFicExport", sArchive);
			Prive.FixeChamp(OFr, "bLancementVal", true);
			return OFr;
		}

		private static Repondeur Exporte(traitement.frTraitement OFr, string sDossier, params DialogResult[] tReponses)
		{
			((FolderBrowserDialog)Prive.Champ(OFr, "fbdExp")).SelectedPath = sDossier;
			// The Repondeur answers each dialog in turn from tReponses. It is disposed before
			// returning, and its recorded messages stay readable for the caller.
			Repondeur ORep = new Repondeur(tReponses);
			Prive.Clic(OFr, "btExp_Click");
			ORep.Dispose();
			return ORep;
		}

		[csUnit.Test]
		public void ExportDansUnDossierChoisi()
		{
			string sDir = Path.Combine(Directory.GetCurrentDirectory(), "export_choisi");
			Directory.CreateDirectory(sDir);
			traitement.frTraitement OFr = Poste.Ouvre(null, null, null);
			// A freshly opened window has had no valid run, so the export handler must refuse.
			using (Repondeur ORepAvant = new Repondeur())
			{
				Prive.Clic(OFr, "btExp_Click");
				csUnit.Assert.True(ORepAvant.AVu("il n'a pas été fait de traitement valide"), "export avant lancement");
			}
			Poste.Ferme(OFr);

			OFr = FenetreApresLancement(Path.Combine(Directory.GetCurrentDirectory(), Poste.NomTt + ".ano_rsa_rsfa.zip"));
			// The first export into an empty folder succeeds. The second finds the archive already
			// there, and answering No to the replace question cancels it.
			Repondeur ORep = Exporte(OFr, sDir, DialogResult.OK, DialogResult.OK);
			csUnit.Assert.True(File.Exists(sDir + "/" + Poste.NomTt + ".ano_rsa_rsfa.zip"), "archive copiée");
			csUnit.Assert.True(ORep.AVu("L'export a réussi"), "message de réussite");
			ORep = Exporte(OFr, sDir, DialogResult.OK, DialogResult.No);
			csUnit.Assert.True(ORep.AVu("voulez-vous le remplacer"), "remplacement demandé");
			csUnit.Assert.True(ORep.AVu("Exportation annulée"), "remplacement refusé");
			Poste.Ferme(OFr);
		}

		[csUnit.Test]
		public void ExportRefuseDansLeDossierInstallation()
		{
			traitement.frTraitement OFr = FenetreApresLancement(Path.Combine(Directory.GetCurrentDirectory(), Poste.NomTt + ".ano_rsa_rsfa.zip"));
			// A single answer is enough because choosing the install folder sDirApp makes the
			// handler refuse before any copy is made.
			Repondeur ORep = Exporte(OFr, Installation.NouvConfig().sDirApp, DialogResult.OK);
			csUnit.Assert.True(ORep.AVu("dans le dossier d'installation du logiciel"), String.Join(" | ", (string[])ORep.Messages.ToArray(typeof(string))));
			Poste.Ferme(OFr);
		}

		[csUnit.Test]
		public void AjoutDansLePanierEpop()
		{
			OConfig OCnf = Installation.NouvConfig();
			IniFile OIni = new IniFile(OCnf.sFicIni);
			string sEpop = Path.Combine(Directory.GetCurrentDirectory(), "ePOP");
			string sArchive = Path.Combine(Directory.GetCurrentDirectory(), Poste.NomTt + ".ano_rsa_rsfa.zip");
			traitement.frTraitement OFr = FenetreApresLancement(sArchive);

			// e-POP absent du dossier par défaut : message puis choix d'un dossier, refusé sans e-POP.exe
			OIni.IniWriteValue("Param", "RepEpop", "");
			((FolderBrowserDialog)Prive.Champ(OFr, "fbdExp")).SelectedPath = Directory.GetCurrentDirectory();
			// RepEpop was cleared, so the handler looks in its default folder first. The working
			// directory chosen next does not hold the executable it checks for, so both messages
			// must appear.
			using (Repondeur ORep = new Repondeur())
			{
				Prive.Clic(OFr, "btExpEpop_Click");
				csUnit.Assert.True(ORep.AVu("ne se trouve pas dans le répertoire par défaut"), "e-POP absent");
				csUnit.Assert.True(ORep.AVu("Le répertoire e-POP ne se trouve pas dans le répertoire indiqué"), "dossier sans e-POP.exe");
			}

			// e-POP choisi : nom de l'archive dans son epop.ini, RepEpop enregistré, client lancé
			((FolderBrowserDialog)Prive.Champ(OFr, "fbdExp")).SelectedPath = sEpop;
			using (Repondeur ORep = new Repondeur())
			{
				Prive.Clic(OFr, "btExpEpop_Click");
				csUnit.Assert.False(ORep.AVu("EXPORTATION"), "aucune erreur : " + String.Join(" | ", (string[])ORep.Messages.ToArray(typeof(string))));
			}
			// The chosen folder is saved as RepEpop. The full archive path is written under
			// export/nomfic in the epop.ini of that folder.
			csUnit.Assert.Equals(sEpop, OIni.IniReadValue("Param", "RepEpop"), "RepEpop");
			csUnit.Assert.Equals(sArchive, new IniFile(sEpop + "/epop.ini").IniReadValue("export", "nomfic"), "epop.ini");
			string sPanier = sEpop + "/panier/" + Poste.NomTt + ".ano_rsa_rsfa.zip";
			// The archive appears in the panier folder only some time after the handler returns.
			// The test polls up to 50 times, 100 ms apart, about five seconds, before asserting.
			for (int i = 0; i < 50 && !File.Exists(sPanier); i++)
			{
				Thread.Sleep(100);
			}
			csUnit.Assert.True(File.Exists(sPanier), "archive dans le panier d'e-POP");
			Poste.Ferme(OFr);
		}
	}
}
