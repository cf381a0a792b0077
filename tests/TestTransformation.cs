/*
 * Checks OutilsTransformation in two csUnit tests. The first writes an XML field format and a
 * fixed-position input file, transforms it, and checks the output lines and counters. The second
 * loads a HOSP-PMSI file and checks its counters and the resulting stay-id table.
 */
using System;
using System.IO;
using FileTransformer;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// FileTransformer.OutilsTransformation : transformation d'un fichier à positions fixes par un
	/// format XML, et chargement d'un fichier HOSP-PMSI.
	/// </summary>
	[csUnit.TestFixture]
	public class TestTransformation
	{
		[csUnit.Test]
		public void TransformeParUnFormatXml()
		{
			// Le journal de la transformation va dans le dossier log de l'installation
			Installation.NouvConfig().sDirLog.ToString();
			// Positions are 1-based: from "AB1123", NUMRSS takes "123" and left-pads it with 0 to
			// "00123", then the constant "|" follows, then CODE takes "AB1" and right-pads it with
			// * to "AB1*".
			string sFmt = Installation.EcritFichier("test.fmt", new string[] {
				"<format libelle=\"Essai\">",
				"<champ type=\"recopie\" libelle=\"NUMRSS\" pos_source=\"4\" long_source=\"3\" long_destination=\"5\" pad=\"l\" car_pad=\"0\"/>",
				"<champ type=\"constante\" libelle=\"SEP\" valeur=\"|\"/>",
				"<champ type=\"recopie\" libelle=\"CODE\" pos_source=\"1\" long_source=\"3\" long_destination=\"4\" pad=\"r\" car_pad=\"*\"/>",
				"</format>" });
			string sEntree = Installation.EcritFichier("test_entree.txt", new string[] { "AB1123", "", "CD2456" });
			string sSortie = Path.Combine(Directory.GetCurrentDirectory(), "test_sortie.txt");
			OutilsTransformation OTrans = new OutilsTransformation("");
			csUnit.Assert.Equals("Essai", OTrans.sGetLibelleTransformation(sFmt), "libellé du format");
			csUnit.Assert.True(OTrans.bInitialiseTransformations(sFmt), "lecture du format");
			int iNbLues, iNbOK, iNbKO, iNbIgnorees;
			csUnit.Assert.True(OTrans.bTransformeFichier(sEntree, sSortie, out iNbLues, out iNbOK, out iNbKO, out iNbIgnorees), "transformation");
			csUnit.Assert.Equals("00123|AB1*;00456|CD2*", String.Join(";", File.ReadAllLines(sSortie)), "lignes transformées");
			// The empty input line counts as read and ignored, not as a failure.
			csUnit.Assert.Equals("3 2 0 1", iNbLues + " " + iNbOK + " " + iNbKO + " " + iNbIgnorees, "comptes");
		}

		[csUnit.Test]
		public void ChargeUnFichierHospPmsi()
		{
			string sHosp = Installation.EcritFichier("hosppmsi.txt", new string[] {
				"1000002ADM2", "1000001ADM1", "1000001ADM9", "", "123" });
			OutilsTransformation OTrans = new OutilsTransformation("");
			int iNbLues, iNbOK, iNbKO, iNbDoublons, iNbIgnorees;
			csUnit.Assert.Equals(0, OTrans.iGetHOSPPMSI(sHosp, out iNbLues, out iNbOK, out iNbKO, out iNbDoublons, out iNbIgnorees), "retour");
			// Of five lines read, the empty one is ignored, "123" is rejected and the second
			// 1000001 is a duplicate; with three OK, the duplicate line is also counted as valid.
			csUnit.Assert.Equals("5 3 1 1 1", iNbLues + " " + iNbOK + " " + iNbKO + " " + iNbDoublons + " " + iNbIgnorees, "comptes");
			// The table holds each seven-character id once, in ascending order, even though
			// 1000002 came first in the file.
			csUnit.Assert.Equals("1000001;1000002", String.Join(";", (string[])OTrans.tTableauIdSejour.ToArray(typeof(string))), "séjours triés sans doublon");
		}
	}
}
