/*
 * Checks that RechParamFiness reads the FINESS from a grouped stay file whether or not its first
 * line is a header. It also checks that the value is stored under Param/Finess in the ini file and
 * that a new main window shows it in brackets through RecupParam. A file holding only the header
 * line must raise OException.
 */
using System;
using System.IO;
using configuration;
using ETAPESTT;
using commun;
using Ini;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// Fichiers d'entrée : le FINESS du fichier de RSS groupé, avec ou sans ligne d'en-tête,
	/// va dans inimagic.ini et dans le titre.
	/// </summary>
	[csUnit.TestFixture]
	public class TestFichiersEntree
	{
		[csUnit.Test]
		public void FinessLuAvecEtSansEnTete()
		{
			OConfig OCnf = Installation.NouvConfig();
			IniFile OIni = new IniFile(OCnf.sFicIni);
			// The FINESS is emptied here and again before each file, so the value read back can
			// only come from RechParamFiness.
			Installation.Parametre(OCnf, "", "2008", "1");
			EtapTrait OEtap = new EtapTrait();
			OEtap.OCnfCur = OCnf;
			string[] tLignes = File.ReadAllLines(Installation.Donnee("rss_groupe.txt"));
			string[] tSansEnTete = new string[tLignes.Length - 1];
			Array.Copy(tLignes, 1, tSansEnTete, 0, tSansEnTete.Length);
			string[] tFic = new string[] { Installation.Donnee("rss_groupe.txt"), Installation.EcritFichier("rss_sans_entete.txt", tSansEnTete) };
			foreach (string sFic in tFic)
			{
				OIni.IniWriteValue("Param", "Finess", "");
				OEtap.RechParamFiness(sFic);
				csUnit.Assert.Equals("123456789", OIni.IniReadValue("Param", "Finess"), sFic);
			}
			traitement.frTraitement OFr = new traitement.frTraitement(new string[0]);
			csUnit.Assert.True(OFr.RecupParam().IndexOf("[123456789]") > 0, OFr.RecupParam());
			Poste.Ferme(OFr);

			try
			{
				OEtap.RechParamFiness(Installation.EcritFichier("rss_entete_seul.txt", new string[] { tLignes[0] }));
				csUnit.Assert.Fail("un fichier sans séjour n'a pas de FINESS");
			}
			catch (OException e)
			{
				csUnit.Assert.True(e.Message.IndexOf("Recherche FINESS impossible") >= 0, e.Message);
			}
		}
	}
}
