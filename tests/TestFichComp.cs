using System;
using System.IO;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// LIBTTFICPAT : Test1_DMI de la fixture QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test, appelé directement, et la règle des
	/// lignes dont le N° administratif est inconnu.
	/// </summary>
	[csUnit.TestFixture]
	public class TestFichComp
	{
		const string Wks = "F:/TRAVAIL/MCO/2007/M9/libttficpat/wks/";

		[csUnit.Test]
		public void DmiAppeleDirectementEtSejourInconnuEnErreur()
		{
			QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test.Test OFixture = new QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test.Test();
			OFixture.SetUp();
			OFixture.Test1_DMI();
			OFixture.TearDown();
			string[] tDmi = File.ReadAllLines(Wks + "000000001.2007.12.dmi.txt");
			string[] tErr = File.ReadAllLines(Wks + "000000001.2007.12.dmi.err.txt");
			string[] tEntree = File.ReadAllLines("F:/TRAVAIL/MCO/2007/M9/libttficpat/tests/dmi_test1.txt");
			csUnit.Assert.Equals(tEntree.Length, tDmi.Length + tErr.Length, "chaque ligne va au fichier DMI ou en erreur");
			csUnit.Assert.Equals(1, tErr.Length, "un séjour inconnu");
			csUnit.Assert.True(tErr[0].IndexOf("07000999") >= 0, tErr[0]);
			// Le N° administratif (20) est remplacé par le N° RSS (7) de tra_test1.txt, le reste est gardé
			csUnit.Assert.Equals("0000001", tDmi[0].Substring(9, 7), tDmi[0]);
			csUnit.Assert.Equals(tEntree[0].Length - 13, tDmi[0].Length, "longueur");
		}
	}
}
