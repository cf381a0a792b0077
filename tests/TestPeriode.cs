/*
 * Checks how OGestionInterface fills the year and period lists for each periodicity setting, and
 * how RenvoiPer turns the chosen period into its end month. It then checks that the period menu of
 * the main window stores its choice and refuses early 2007 periods. Settings changed through
 * Reglages are restored in finally.
 */
using System;
using System.Windows.Forms;
using configuration;
using Ini;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// Paramètres > Période de traitement : années, périodes cumulées selon la périodicité,
	/// enregistrement dans inimagic.ini et refus des périodes 1 et 2 de 2007.
	/// </summary>
	[csUnit.TestFixture]
	public class TestPeriode
	{
		[csUnit.Test]
		public void AnneesEtPeriodesSelonLaPeriodicite()
		{
			OGestionInterface OGst = new OGestionInterface();
			OGst.OConfCurr = Installation.NouvConfig();
			// Périodicité absente : mensuelle, pour la liste comme pour le mois de fin
			string[] tPer = new string[] { "1", "3", "6", null };
			int[] tNb = new int[] { 12, 4, 2, 12 };
			string[] tDeuxieme = new string[] { "du 1er Janvier au 29 Février (M2)", "du 1er Janvier au 30 Juin (T2)", "du 1er Janvier au 31 Décembre (S2)", "du 1er Janvier au 29 Février (M2)" };
			string[] tMoisFin = new string[] { "2", "6", "12", "2" };
			try
			{
				for (int i = 0; i < tPer.Length; i++)
				{
					Reglages.Fixe("periode", tPer[i]);
					ComboBox cbAnnee = new ComboBox();
					ComboBox cbPeriode = new ComboBox();
					OGst.CreaAnnee(cbAnnee);
					// The list holds one entry for each year from 2007 through next year
					// inclusive, hence the current year + 1 - 2007 + 1 items.
					csUnit.Assert.Equals(DateTime.Now.Year + 1 - 2007 + 1, cbAnnee.Items.Count, "années de annee_ref à l'an prochain");
					csUnit.Assert.Equals("2007", cbAnnee.Items[0], "première année");
					cbAnnee.Text = "2008";
					OGst.CreaPeriode(cbPeriode, cbAnnee);
					// One extra item follows the periods: the test period, always last, for which
					// RenvoiPer returns 0.
					csUnit.Assert.Equals(tNb[i] + 1, cbPeriode.Items.Count, "périodes et période de test");
					csUnit.Assert.Equals(tDeuxieme[i], cbPeriode.Items[1], "deuxième période");
					cbPeriode.SelectedIndex = 1;
					csUnit.Assert.Equals(tMoisFin[i], OGst.RenvoiPer(cbPeriode), "mois de fin de la deuxième période");
					cbPeriode.SelectedIndex = cbPeriode.Items.Count - 1;
					csUnit.Assert.Equals("0", OGst.RenvoiPer(cbPeriode), "période de test");
				}
			}
			finally
			{
				Reglages.Retablit();
			}
		}

		[csUnit.Test]
		public void ChoixEnregistreEtPeriodesDe2007Refusees()
		{
			OConfig OCnf = Installation.NouvConfig();
			IniFile OIni = new IniFile(OCnf.sFicIni);
			traitement.frTraitement OFr = Poste.Ouvre(null, null, null);
			try
			{
				string[] tPeriode = new string[] { "du 1er Janvier au 31 Janvier (M1)", "du 1er Janvier au 31 Mars (M3)" };
				bool[] bRefus = new bool[] { true, false };
				for (int i = 0; i < tPeriode.Length; i++)
				{
					// Year and period are written to the ini file before the click, so the menu
					// handler starts from them and must write them back unchanged.
					OIni.IniWriteValue("Param", "Annee", "2007");
					OIni.IniWriteValue("Param", "Periode", tPeriode[i]);
					using (Repondeur ORep = new Repondeur())
					{
						Prive.Clic(OFr, "mnPeriode_Click");
						csUnit.Assert.Equals(tPeriode[i], OIni.IniReadValue("Param", "Periode"), "Periode enregistrée");
						// PeriodeTri is the end month: M1 gives 1 and M3 gives 3, hence 2 * i + 1.
						// Of the two, only M1 of 2007 must be refused.
						csUnit.Assert.Equals((2 * i + 1).ToString(), OIni.IniReadValue("Param", "PeriodeTri"), "PeriodeTri enregistrée");
						csUnit.Assert.Equals("2007", OIni.IniReadValue("Param", "Annee"), "Annee enregistrée");
						csUnit.Assert.Equals(bRefus[i], ORep.AVu("Le traitement ne peut se faire pour cette période"), tPeriode[i]);
					}
				}
			}
			finally
			{
				Poste.Ferme(OFr);
			}
		}
	}
}
