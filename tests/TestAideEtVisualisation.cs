/*
 * Drives the main window through its private click handlers. It checks that every report menu
 * warns when no processing has run, and that the about box, the manual and the help button behave.
 * Each check wraps the clicks in a Repondeur, whose recorded message texts are then read through
 * AVu and Messages.
 */
using System;
using System.Windows.Forms;
using configuration;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// Visualisation avant tout traitement et Aide : A propos, manuel d'utilisation, bouton d'aide.
	/// </summary>
	[csUnit.TestFixture]
	public class TestAideEtVisualisation
	{
		[csUnit.Test]
		public void AucunRapportAvantTraitement()
		{
			traitement.frTraitement OFr = Poste.Ouvre(null, null, null);
			// Each name is a private handler that Prive.Clic invokes. A new Repondeur for each
			// menu keeps one menu's message from satisfying another menu's assertion.
			string[] tMenus = new string[] { "mnCRGenrsap_Click", "mniDblSej_Click", "mnDiffGrp_Click", "mnContFact_Click", "mnErrFact_Click", "mnErrCouplage_Click", "mniValo_Click" };
			foreach (string sMenu in tMenus)
			{
				using (Repondeur ORep = new Repondeur())
				{
					Prive.Clic(OFr, sMenu);
					csUnit.Assert.True(ORep.AVu("Aucun traitement lancé"), sMenu);
				}
			}
			Poste.Ferme(OFr);
		}

		[csUnit.Test]
		public void AProposManuelEtAide()
		{
			traitement.frTraitement OFr = Poste.Ouvre(null, null, null);
			OConfig OCnf = Installation.NouvConfig();
			Apropos OApp = new Apropos();
			OApp.OConf = OCnf;
			OApp.Initialise();
			OApp.Show(OFr);
			csUnit.Assert.Equals("AGRAF " + OCnf.RenvoiVersionLogiciel(), ((Label)Prive.Champ(OApp, "lblProduct")).Text, "nom et version");
			csUnit.Assert.Equals(System.Configuration.ConfigurationSettings.AppSettings["mail_support"], ((LinkLabel)Prive.Champ(OApp, "lkSupport")).Text, "adresse du support");
			using (Ouvreurs OOuv = new Ouvreurs())
			{
				LinkLabel lkDemo = (LinkLabel)Prive.Champ(OApp, "lkDemo");
				// The event args carry the last link of lkDemo. Inside the Ouvreurs scope, Recu
				// then reports the argument handed to the opener for that click.
				Prive.Appelle(OApp, "lkDemo_LinkClicked", lkDemo, new LinkLabelLinkClickedEventArgs(lkDemo.Links[lkDemo.Links.Count - 1]));
				csUnit.Assert.Equals(System.Configuration.ConfigurationSettings.AppSettings["adresse_info"], OOuv.Recu("xdg-open"), "adresse donnée à l'ouvreur");
				csUnit.Assert.True(OApp.Visible, "A propos reste ouverte");
			}
			OApp.Close();
			using (Repondeur ORep = new Repondeur())
			{
				Prive.Clic(OFr, "mnManuel_Click");
				Prive.Clic(OFr, "btAide_Click");
				// Both clicks share one Repondeur, so exactly one message in total means the
				// manual showed none and the help showed one. The joined message texts are shown
				// if the count is wrong.
				csUnit.Assert.Equals(1, ORep.Messages.Count, "le manuel s'ouvre sans message, l'aide en montre un : " + String.Join(" | ", (string[])ORep.Messages.ToArray(typeof(string))));
				csUnit.Assert.True(ORep.AVu("Ajout dans le panier d'e-POP"), "message d'aide");
			}
			Poste.Ferme(OFr);
		}
	}
}
