/*
 * Runs step 2 of processing end to end through the main window and checks its outputs. These are
 * the export archive with its nested data.zip, the fixed-width output files, the XML general
 * report, and the messages for refused or cancelled runs. Other tests call the private methods
 * CreaFicRsfTmp and CompListFact directly. One drives OSauvegarde to show that its signature
 * covers sSgnCNAM and every saved file. Poste.Etape1 has to run before Poste.Etape2 on the same
 * window; the second test shows step 2 refusing otherwise.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using configuration;
using ETAPESTT;
using sauvegarde;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// "2- Lancement" : groupage, correspondances et doublons, factures, disquette FOIN et couplage,
	/// UM définitives, valorisation, rapport général, sauvegarde signée et archive d'export ; les refus.
	/// </summary>
	[csUnit.TestFixture]
	public class TestEtape2
	{
		/// <summary>
		/// Returns every entry name followed by a space. Callers can then search for a full name
		/// plus a trailing space, so a name that only starts the same way does not match.
		/// </summary>
		private static string Noms(string sZip)
		{
			ZipFile OZip = new ZipFile(sZip);
			string sNoms = "";
			foreach (ZipEntry OEntree in OZip)
			{
				sNoms += OEntree.Name + " ";
			}
			OZip.Close();
			return sNoms;
		}

		[csUnit.Test]
		public void LancementComplet()
		{
			traitement.frTraitement OFr = Poste.Ouvre("rss_groupe.txt", "um_info.txt", "rsf_factures.txt");
			OConfig OCnf = Installation.NouvConfig();
			// Un fichier laissé par le traitement d'un autre établissement
			File.WriteAllText(OCnf.sDirSauvOut + "/987654321.2008.1.rsa", "");
			// The file written just above must later be absent from both the data.zip of the
			// export and the backup zip.
			Poste.Etape1(OFr);
			// This file is written after step 1 and before step 2, so the assertion below shows
			// that step 2 is what clears older products from sDirSauv.
			File.WriteAllText(OCnf.sDirSauv + "/ancien.rsa", "");
			Repondeur ORep = Poste.Etape2(OFr);
			csUnit.Assert.True(ORep.AVu("Insérer la disquette Image FOIN"), "disquette demandée");
			csUnit.Assert.False(File.Exists(OCnf.sDirSauv + "/ancien.rsa"), "ancien fichier produit retiré de la sauvegarde");
			csUnit.Assert.True(ORep.AVu("certain nombre d'erreur au niveau de la correspondance"), "séjour sans facture et facture sans séjour");
			csUnit.Assert.True(ORep.AVu("Traitement terminé"), String.Join(" | ", (string[])ORep.Messages.ToArray(typeof(string))));

			// Archive d'export : data.zip et son descripteur ; data.zip tient les fichiers produits et la signature DATIM
			string sExport = OCnf.sDirExp + "/" + Poste.NomTt + ".ano_rsa_rsfa.zip";
			csUnit.Assert.True(File.Exists(sExport), sExport);
			ZipFile OZip = new ZipFile(sExport);
			// The nested data.zip is copied out to the working directory because Noms opens
			// archives only by path.
			string sData = Path.Combine(Directory.GetCurrentDirectory(), "data.zip");
			using (Stream sEntree = OZip.GetInputStream(OZip.GetEntry("data.zip")))
			using (FileStream fs = File.Create(sData))
			{
				// Buffered copy of the entry stream; a Read that returns 0 marks the end of the
				// entry.
				byte[] tOctets = new byte[4096];
				int iLus;
				while ((iLus = sEntree.Read(tOctets, 0, tOctets.Length)) > 0)
				{
					fs.Write(tOctets, 0, iLus);
				}
			}
			OZip.Close();
			string sNoms = Noms(sData);
			// The trailing space on each extension matches the separator Noms appends, so each
			// extension must end an entry name.
			foreach (string sExt in new string[] { ".ano ", ".ium ", ".rsa ", ".ctl ", ".rsfa ", ".datim " })
			{
				csUnit.Assert.True(sNoms.IndexOf(Poste.NomTt + sExt) >= 0, sExt + " dans " + sNoms);
			}
			csUnit.Assert.True(sNoms.IndexOf("987654321.") < 0, "autre traitement hors de l'export : " + sNoms);
			csUnit.Assert.True(Noms(OCnf.sDirSauv + "/" + Poste.NomTt + ".zip").IndexOf("987654321.") < 0, "autre traitement hors de la sauvegarde");

			// RSA et chaînage des séjours facturés (1003 n'a pas de facture), TRA renuméroté à largeurs fixes
			csUnit.Assert.Equals(3, Poste.Lignes(OCnf.sDirSauvOut + "/" + Poste.NomTt + ".rsa").Length, "RSA transmis");
			// Three stay lines in the test data have invoices, so the RSA and the chaining file
			// each hold exactly three lines.
			csUnit.Assert.Equals(3, Poste.Lignes(OCnf.sDirSauvOut + "/" + Poste.NomTt + ".ano").Length, "chaînage");
			string[] tTra = Poste.Lignes(OCnf.sDirSauvOut + "/" + Poste.NomTt + ".tra.txt");
			csUnit.Assert.Equals(3, tTra.Length, "séjours sans facture retirés du TRA");
			foreach (string sTra in tTra)
			{
				// Every TRA line must be 61 characters long. The 10 characters from offset 17 must
				// hold no padding, and the 7 characters from offset 10 must never be stay 1003.
				csUnit.Assert.Equals(61, sTra.Length, sTra);
				csUnit.Assert.True(sTra.Substring(17, 10).Trim().Length == 10, "NUMLIG sur 10 caractères : " + sTra);
				csUnit.Assert.False(sTra.Substring(10, 7).Trim() == "1003", "1003 sans facture : " + sTra);
			}
			// The first line of the control file must be the invoice that matched no stay. Its
			// layout is the one checked in EnTeteDeFactureEtListeDesFacturesEnErreur: prefix, then
			// the invoice list line.
			csUnit.Assert.Equals("1234567892008011009   00010000045000", Poste.Lignes(OCnf.sDirSauvOut + "/" + Poste.NomTt + ".ctl")[0], "facture sans séjour");

			// Rapport général et visualisation
			string sRapport = File.ReadAllText(OCnf.sDirFmt + "/result_log.xml", System.Text.Encoding.Default);
			// The report is read with the system default encoding. Each numbered TAGNOM section
			// must appear somewhere after the first character.
			foreach (string sSection in new string[] { "<TAGNOM>1</TAGNOM>", "<TAGNOM>2</TAGNOM>", "<TAGNOM>3</TAGNOM>", "<TAGNOM>6</TAGNOM>", "<TAGNOM>5</TAGNOM>" })
			{
				csUnit.Assert.True(sRapport.IndexOf(sSection) > 0, sSection);
			}
			// Un compte rendu qui contient "<" ou "&" laisse le rapport lisible
			File.AppendAllText(new Ini.IniFile(OCnf.sFicIni).IniReadValue("AGRAF", "FicCtlRsf"), "Montants < 0 & rejets\n");
			// The added text goes into the file named by FicCtlRsf in the ini file. GestLog is
			// then run on a fresh EtapTrait to rebuild result_log.xml with it.
			EtapTrait OEtap = new EtapTrait();
			OEtap.OCnfCur = OCnf;
			OEtap.GestLog();
			// Reading to the end throws if the rebuilt report is not well-formed XML, and that is
			// the whole check. Namespaces is off, so an undeclared prefix alone does not fail it.
			System.Xml.XmlTextReader OLecteur = new System.Xml.XmlTextReader(OCnf.sDirFmt + "/result_log.xml");
			OLecteur.Namespaces = false;
			while (OLecteur.Read())
			{
			}
			OLecteur.Close();
			using (Repondeur ORepVisu = new Repondeur())
			using (Ouvreurs OOuv = new Ouvreurs())
			{
				Prive.Clic(OFr, "mnCRGenrsap_Click");
				// Recu returns what was handed to the opener, and it must be the full LogGeneral
				// path read from the ini file, not a shortened one.
				csUnit.Assert.Equals(new Ini.IniFile(OCnf.sFicIni).IniReadValue("AGRAF", "LogGeneral"), OOuv.Recu("Iexplore.exe"), "chemin du rapport général entier");
				Prive.Clic(OFr, "mnErrCouplage_Click");
				Prive.Clic(OFr, "mniValo_Click");
				// Any of the three menus would show a message for a missing report, so zero
				// messages means all three reports exist.
				csUnit.Assert.Equals(0, ORepVisu.Messages.Count, "les rapports existent");
			}
			Poste.Ferme(OFr);
		}

		[csUnit.Test]
		public void LancementRefuseOuInterrompu()
		{
			// Etape 1 non faite
			traitement.frTraitement OFr = Poste.Ouvre("rss_groupe.txt", null, "rsf_factures.txt");
			// The window was opened with no unit file and step 1 was never run, so step 2 must ask
			// for step 1 again.
			Repondeur ORep = Poste.Etape2(OFr);
			csUnit.Assert.True(ORep.AVu("a été erronée, veuillez la refaire"), "étape 1 non validée");

			// ium.res.txt modifié depuis l'étape 1
			Poste.Etape1(OFr);
			// A line appended to the step 1 result in the temp folder after validation must
			// invalidate step 1. The reset bValidUm shows that step 1 has to be redone in full,
			// not only rechecked.
			File.AppendAllText(Installation.NouvConfig().sDirWks + "/temp/ium.res.txt", "0909  01012008   \n");
			ORep = Poste.Etape2(OFr);
			csUnit.Assert.True(ORep.AVu("a été erronée, veuillez la refaire"), "ium.res.txt modifié");
			csUnit.Assert.False((bool)Prive.Champ(OFr, "bValidUm"), "étape 1 à refaire en entier");

			// Annulation à la demande de la disquette
			Poste.Etape1(OFr);
			// Every dialog is answered with Cancel, so the floppy prompt is refused. Dispose is
			// called before AVu, and the recorded messages can still be read afterwards.
			ORep = new Repondeur(DialogResult.Cancel);
			Prive.Clic(OFr, "btLanct_Click");
			ORep.Dispose();
			csUnit.Assert.True(ORep.AVu("Traitement annulé"), "annulation");
			csUnit.Assert.False(ORep.AVu("Traitement terminé"), "pas de fin de traitement");
			Poste.Ferme(OFr);

			// Sans fichier de factures
			OFr = Poste.Ouvre("rss_groupe.txt", null, null);
			Poste.Etape1(OFr);
			ORep = Poste.Etape2(OFr);
			csUnit.Assert.True(ORep.AVu("L'un des fichier n'est pas indiqué"), "RSF absent");

			// Puis un fichier de factures aux enregistrements tous trop longs
			OFr.sFicRSFEnt = Installation.EcritFichier("rsf_trop_long.txt", new string[] { "A1234567891001   " + new string('0', 233) });
			// sFicRSFEnt now names a file whose only record is 17 + 233 = 250 characters.
			// InitFicEnt re-reads the inputs, and with no record of usable length step 2 reports
			// the invoice file as missing or empty.
			OFr.InitFicEnt();
			ORep = Poste.Etape2(OFr);
			csUnit.Assert.True(ORep.AVu("Le fichier de factures n'existe pas ou est vide"), String.Join(" | ", (string[])ORep.Messages.ToArray(typeof(string))));
			Poste.Ferme(OFr);
		}

		[csUnit.Test]
		public void DoublonDeNumeroRssBloquant()
		{
			traitement.frTraitement OFr = Poste.Ouvre("rss_doublon.txt", null, "rsf_factures.txt");
			OConfig OCnf = Installation.NouvConfig();
			Poste.Etape1(OFr);
			Repondeur ORep = Poste.Etape2(OFr);
			csUnit.Assert.True(ORep.AVu("Des erreurs sur l'organisation des séjours"), String.Join(" | ", (string[])ORep.Messages.ToArray(typeof(string))));
			// The duplicates log must hold only its header line and the one repeated stay number
			// with its admission number.
			string[] tDbl = Poste.Lignes(OCnf.sDirLog + "/" + Poste.NomTt + ".dbl.err.txt");
			csUnit.Assert.Equals("NUMRSS;NUMADMIN|1001;ADM1001", String.Join("|", tDbl), "doublons");
			Poste.Ferme(OFr);
		}

		[csUnit.Test]
		public void EnTeteDeFactureEtListeDesFacturesEnErreur()
		{
			OConfig OCnf = Installation.NouvConfig();
			// FINESS 123456789, year 2008 and period 1 are the parameters that build the prefix
			// checked at the end of this test.
			Installation.Parametre(OCnf, "123456789", "2008", "1");
			EtapTrait OEtap = new EtapTrait();
			OEtap.OCnfCur = OCnf;
			// 13 digits plus 46 spaces make a 59-character header line, and the invoice line
			// follows it.
			string sEnTete59 = "1234567892008" + new string(' ', 46);
			string sFic = Installation.EcritFichier("rsf_entete.txt", new string[] { sEnTete59, "A1234567891001   0000150000" });
			// CreaFicRsfTmp returns the path of the temp file it writes. With the 59-character
			// header, only the stay number of the invoice line is left, padded to seven
			// characters.
			csUnit.Assert.Equals("1001   ", String.Join("|", File.ReadAllLines((string)Prive.Appelle(OEtap, "CreaFicRsfTmp", sFic))), "en-tête de 59 caractères sauté");
			sFic = Installation.EcritFichier("rsf_sans_entete.txt", new string[] { sEnTete59.Substring(1), "A1234567891001   0000150000" });
			// Dropping one character gives a 58-character first line, which is kept as data. Both
			// results match the seven characters from offset 10 of each kept line, so this line
			// yields 08 followed by five spaces.
			csUnit.Assert.Equals("08     |1001   ", String.Join("|", File.ReadAllLines((string)Prive.Appelle(OEtap, "CreaFicRsfTmp", sFic))), "première ligne de 58 caractères gardée");

			// The empty second line stops CompListFact, so 1010 after it must not reach the
			// control file.
			string sLst = Installation.EcritFichier("lstfact.sor", new string[] { "100900010000045000", "", "1010" });
			string sCtl = Path.Combine(Directory.GetCurrentDirectory(), "liste.ctl");
			Prive.Appelle(OEtap, "CompListFact", sLst, sCtl);
			// Each kept line is prefixed with the FINESS, the year and the period on two digits:
			// 123456789 + 2008 + 01 + 100900010000045000.
			csUnit.Assert.Equals("123456789200801100900010000045000", String.Join("|", File.ReadAllLines(sCtl)), "préfixe FINESS, année, période et arrêt à la ligne vide");
		}

		[csUnit.Test]
		public void SignatureDatimDesFichiersSauvegardes()
		{
			OConfig OCnf = Installation.NouvConfig();
			// OConfCurr, MajParam and Initialise are set up in this order before any signing. The
			// three CreaFicSignDatim calls below each change one input against the first
			// signature.
			OSauvegarde OSv = new OSauvegarde();
			OSv.OConfCurr = OCnf;
			OSv.MajParam(Poste.NomTt);
			OSv.Initialise();
			OSv.sSgnCNAM = "CNAM";
			string sIn = Installation.EcritFichier("sauv_in.txt", new string[] { "entrée" });
			string sOut = Installation.EcritFichier("sauv_out.txt", new string[] { "sortie" });
			OSv.CreaFicSignDatim(new string[] { sIn }, new string[] { sOut });
			string sSignature = OSv.sSgnDATIM;
			// The first line of sFicSIGDATIM must hold the same signature that sSgnDATIM exposes.
			csUnit.Assert.Equals(sSignature, File.ReadAllLines(OSv.sFicSIGDATIM)[0], "fichier de signature DATIM");
			OSv.sSgnCNAM = "AUTRE";
			OSv.CreaFicSignDatim(new string[] { sIn }, new string[] { sOut });
			csUnit.Assert.False(sSignature == OSv.sSgnDATIM, "la signature CNAM entre dans la signature DATIM");
			// sSgnCNAM is set back first, so only the modified output file differs from the first
			// run.
			OSv.sSgnCNAM = "CNAM";
			File.AppendAllText(sOut, "modifié");
			OSv.CreaFicSignDatim(new string[] { sIn }, new string[] { sOut });
			csUnit.Assert.False(sSignature == OSv.sSgnDATIM, "un fichier sauvegardé modifié change la signature");
		}
	}
}
