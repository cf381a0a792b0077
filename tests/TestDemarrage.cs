/*
 * Checks start-up and exit of the main window, the installation checks done by OConfig, and the
 * choice of input files from a folder named on the command line. The signature and completeness
 * tests change installed files in place. They restore those files in finally blocks, so a failing
 * assertion leaves the installation as it was for later tests.
 */
using System;
using System.IO;
using System.Windows.Forms;
using configuration;
using ETAPESTT;
using commun;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// Démarrage et Quitter : la fenêtre principale, la signature de l'installation, les fichiers
	/// d'entrée passés en argument.
	/// </summary>
	[csUnit.TestFixture]
	public class TestDemarrage
	{
		[csUnit.Test]
		public void DemarrePuisQuitte()
		{
			using (Repondeur ORep = new Repondeur())
			{
				// An empty argument array starts the window with no input folder. The Repondeur is
				// opened first so it also records any message raised during construction or the
				// first event pump.
				traitement.frTraitement OFr = new traitement.frTraitement(new string[0]);
				OFr.Show();
				Application.DoEvents();
				csUnit.Assert.True(OFr.Text.StartsWith("AGRAF " + new OConfig(Installation.sExe).RenvoiVersionLogiciel()), "titre : " + OFr.Text);
				csUnit.Assert.Equals(0, ORep.Messages.Count, "aucun message au démarrage");
				Prive.Clic(OFr, "btRet_Click");
				csUnit.Assert.True(OFr.IsDisposed, "Quitter ferme la fenêtre");
			}
		}

		[csUnit.Test]
		public void SignatureAccepteePuisRefuseeApresModification()
		{
			OConfig OCnf = Installation.NouvConfig();
			EtapTrait OEtap = new EtapTrait();
			OEtap.OCnfCur = OCnf;
			OCnf.VerifDossiers();
			// The untouched installation must pass VerifDossiers and VerifSig here. The later
			// exception can then only come from the appended space.
			OCnf.VerifSig(OEtap.CalcCtlVersion());

			string sFmt = OCnf.sDirFmt + "\\um_typum.fmt";
			// The original bytes are kept so that finally can write the file back even when an
			// assertion throws.
			byte[] tOrigine = File.ReadAllBytes(sFmt);
			try
			{
				File.AppendAllText(sFmt, " ");
				OCnf.VerifSig(OEtap.CalcCtlVersion());
				csUnit.Assert.Fail("un fichier signé modifié doit être refusé");
			}
			catch (OException e)
			{
				csUnit.Assert.True(e.Message.IndexOf("Signature de l'application incorrecte") >= 0, e.Message);
			}
			finally
			{
				File.WriteAllBytes(sFmt, tOrigine);
			}
		}

		[csUnit.Test]
		public void InstallationIncompleteRefusee()
		{
			OConfig OCnf = Installation.NouvConfig();
			// Each required file is hidden by renaming it, checked, then renamed back in finally.
			// Only one file is hidden at a time, so each message is tested on its own.
			string[] tFic = new string[] { OCnf.sDirSys + "/agraf.sig", OCnf.sDirBd + "/agraf.mdb" };
			string[] tMsg = new string[] { "fichier SIG manquant", "fichier MDB manquant" };
			for (int i = 0; i < tFic.Length; i++)
			{
				File.Move(tFic[i], tFic[i] + ".cache");
				try
				{
					OCnf.VerifDossiers();
					csUnit.Assert.Fail(tMsg[i]);
				}
				catch (OException e)
				{
					csUnit.Assert.True(e.Message.IndexOf(tMsg[i]) >= 0, e.Message);
				}
				finally
				{
					File.Move(tFic[i] + ".cache", tFic[i]);
				}
			}
		}

		[csUnit.Test]
		public void FichiersDuDossierPasseEnArgument()
		{
			// The process id keeps the folder name unique between runs. The folder is created
			// under CommonApplicationData, but only its bare name is passed to the window.
			string sDossier = "agraf_test_" + System.Diagnostics.Process.GetCurrentProcess().Id;
			string sDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/" + sDossier;
			Directory.CreateDirectory(sDir);
			try
			{
				File.Copy(Installation.Donnee("rss_groupe.txt"), sDir + "/rss_groupe.txt");
				File.Copy(Installation.Donnee("rsf_factures.txt"), sDir + "/rsf_factures.txt");
				File.Copy(Installation.Donnee("um_info.txt"), sDir + "/um_info.txt");
				// With one stay file, one invoice file and one unit file in the folder, the
				// constructor fills the three input paths; only the endings of those paths are
				// checked.
				traitement.frTraitement OFr = new traitement.frTraitement(new string[] { sDossier });
				csUnit.Assert.True(OFr.sFicRSSEnt.EndsWith("rss_groupe.txt"), OFr.sFicRSSEnt);
				csUnit.Assert.True(OFr.sFicRSFEnt.EndsWith("rsf_factures.txt"), OFr.sFicRSFEnt);
				csUnit.Assert.True(OFr.sFicUMEnt.EndsWith("um_info.txt"), OFr.sFicUMEnt);

				File.Copy(Installation.Donnee("rss_doublon.txt"), sDir + "/rss_doublon.txt");
				try
				{
					// A second stay file in the same folder makes RecupFicEnt throw OException
					// instead of picking one of the two.
					OFr.RecupFicEnt(new string[] { sDossier });
					csUnit.Assert.Fail("deux fichiers de séjour doivent être refusés");
				}
				catch (OException e)
				{
					csUnit.Assert.True(e.Message.IndexOf("plusieurs fichiers de séjour") >= 0, e.Message);
				}
				Poste.Ferme(OFr);
			}
			finally
			{
				Directory.Delete(sDir, true);
			}
		}
	}
}
