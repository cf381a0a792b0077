using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using configuration;
using ETAPESTT;
using QUATEVIA.API.PP.UTILS.BD;
using tests.Outils;

namespace tests
{
	/// <summary>
	/// "1- Gestion des unités médicales" : analyse du RSS, import du fichier d'UM et ses contrôles,
	/// effectifs par UM, fenêtre de saisie, ium.res.txt et sa signature, réouverture en mode MOD.
	/// </summary>
	[csUnit.TestFixture]
	public class TestEtape1
	{
		private static string[] Champs(DataRow dr, string[] tCol)
		{
			string[] tVal = new string[tCol.Length];
			for (int i = 0; i < tCol.Length; i++)
			{
				tVal[i] = dr[tCol[i]].ToString();
			}
			return tVal;
		}

		[csUnit.Test]
		public void GestionDesUmAvecImport()
		{
			traitement.frTraitement OFr = Poste.Ouvre("rss_groupe.txt", "um_info.txt", "rsf_factures.txt");
			OConfig OCnf = Installation.NouvConfig();
			// La fenêtre de saisie de la première passe est libérée par l'étape 1 elle-même, avant que le
			// Repondeur libère les fenêtres qu'il a vues (sous Mono, laissée au ramasse-miettes, elle plante)
			Form OFrEnrgt = null;
			Repondeur ORep = new Repondeur(delegate(Form OForm)
			{
				if (OForm is UtilRecUM.frEnrgt)
				{
					OFrEnrgt = OForm;
				}
				return Poste.ValideSaisieUm(OForm);
			});
			try
			{
				Prive.Clic(OFr, "btTraitChoixUm_Click");
				csUnit.Assert.True(OFrEnrgt != null && OFrEnrgt.IsDisposed, "fenêtre de saisie des UM libérée");
			}
			finally
			{
				ORep.Dispose();
			}
			csUnit.Assert.True((bool)Prive.Champ(OFr, "bValidUm"), "étape 1 validée : " + String.Join(" | ", (string[])ORep.Messages.ToArray(typeof(string))));

			// Rapport d'import : une ligne par rejet, codes 1 à 4, et la ligne de longueur fausse (9)
			string sErr = String.Join("\n", Poste.Lignes(OCnf.sDirLog + "/" + Poste.NomTt + ".ium.import.err.txt"));
			foreach (string sRejet in new string[] { "9;7;0707", "1;0404;77;01012007;010", "2;0505;01;01012007;0AB", "3;0606;01;31132007;010", "4;0101;03;01012007;030", "2;0808;01;01012007;" })
			{
				csUnit.Assert.True(sErr.IndexOf(sRejet) >= 0, sRejet + " dans " + sErr);
			}
			string sLog = String.Join("\n", Poste.Lignes(OCnf.sDirWks + "/temp/logUM.txt"));
			csUnit.Assert.True(sLog.IndexOf("corrects:   2") > 0 && sLog.IndexOf("erronés :   5") > 0, sLog);

			// Effectifs et pourcentages par UM : 5 RUM, 4 séjours
			TraitUM OTrUm = (TraitUM)Prive.Champ(OFr, "OTtUmCur");
			DataTable dt = OTrUm.RecupDtGridEnrgtFIC();
			string[] tCol = new string[] { "UM", "EFFRUM", "PERCENTRUM", "EFFRSS", "PERCENTRSS" };
			csUnit.Assert.Equals(3, dt.Rows.Count, "une ligne par UM");
			csUnit.Assert.Equals("0101 2 40 2 50", String.Join(" ", Champs(dt.Rows[0], tCol)), "UM 0101");
			csUnit.Assert.Equals("0202 1 20 1 25", String.Join(" ", Champs(dt.Rows[1], tCol)), "UM 0202");
			csUnit.Assert.Equals("0303 2 40 2 50", String.Join(" ", Champs(dt.Rows[2], tCol)), "UM 0303");

			// Fichier des UM : 17 caractères, UM, type (vide pour 99 "Autre"), date d'effet, lits
			string[] tIum = Poste.Lignes(OCnf.sDirWks + "/temp/ium.res.txt");
			csUnit.Assert.Equals("01010101012007020|0202  01012007   |0303  01012008   ", String.Join("|", tIum), "ium.res.txt");
			csUnit.Assert.True(OTrUm.VerifSignFicUm(), "signature de ium.res.txt");
			File.AppendAllText(OCnf.sDirWks + "/temp/ium.res.txt", " ");
			csUnit.Assert.False(OTrUm.VerifSignFicUm(), "ium.res.txt modifié");

			// Deuxième clic : la fenêtre s'ouvre en mode MOD avec les lignes enregistrées
			int iNbLignes = -1;
			using (Repondeur ORepMod = new Repondeur(delegate(Form OForm)
			{
				if (!(OForm is UtilRecUM.frEnrgt))
				{
					return false;
				}
				iNbLignes = ((DataTable)((DataGrid)Prive.Champ(OForm, "dataGrid1")).DataSource).Rows.Count;
				OForm.BeginInvoke(new MethodInvoker(delegate { Prive.Clic(OForm, "btAnnuler_Click"); }));
				return true;
			}))
			{
				Prive.Clic(OFr, "btTraitChoixUm_Click");
			}
			csUnit.Assert.Equals(3, iNbLignes, "lignes du mode MOD");

			// Fichier d'UM effacé : l'étape 1 est refaite en entier, sans import d'UM
			Prive.Clic(OFr, "btClear2_Click");
			Poste.Etape1(OFr);
			csUnit.Assert.False(File.Exists(OCnf.sDirLog + "/" + Poste.NomTt + ".ium.import.err.txt"), "étape 1 refaite sans le fichier d'UM");
			Poste.Ferme(OFr);
		}

		[csUnit.Test]
		public void SaisieControleeEtDatesDeFinDuRecapitulatif()
		{
			traitement.frTraitement OFr = Poste.Ouvre("rss_groupe.txt", null, "rsf_factures.txt");
			// Sans fichier d'UM ni saisie enregistrée, chaque UM du RSS est proposée en "Autre" au 01/01
			new BDLib("provider = Microsoft.Jet.OLEDB.4.0;Data Source= " + Installation.NouvConfig().sFicBd).doREQ_ACT("DROP TABLE LISTE_UM");
			Repondeur ORep = new Repondeur(delegate(Form OForm)
			{
				if (!(OForm is UtilRecUM.frEnrgt))
				{
					return false;
				}
				OForm.BeginInvoke(new MethodInvoker(delegate
				{
					((ComboBox)Prive.Champ(OForm, "cbChoixUM")).Text = "0101";
					ComboBox cbTyp = (ComboBox)Prive.Champ(OForm, "cbTypAct");
					cbTyp.SelectedValue = "01";
					TextBox tbDate = (TextBox)Prive.Champ(OForm, "tbDatEff");
					TextBox tbLits = (TextBox)Prive.Champ(OForm, "tbNbLits");
					string[,] tSaisies = new string[,] { { "32012008", "10" }, { "01062008", "0" }, { "01012008", "12" }, { "01062008", "12" } };
					for (int i = 0; i < tSaisies.GetLength(0); i++)
					{
						tbDate.Text = tSaisies[i, 0];
						tbLits.Text = tSaisies[i, 1];
						Prive.Clic(OForm, "btAjout_Click");
					}
					Prive.Clic(OForm, "btValid_Click");
				}));
				return true;
			});
			try
			{
				Prive.Clic(OFr, "btTraitChoixUm_Click");
			}
			finally
			{
				ORep.Dispose();
			}
			csUnit.Assert.True(ORep.AVu("Format de date non valide"), "date fausse refusée");
			csUnit.Assert.True(ORep.AVu("Volume d'activité autorisé"), "nombre de lits refusé");
			csUnit.Assert.True(ORep.AVu("Date d'effet déjà saisie pour cette UM"), "date saisie deux fois refusée");
			csUnit.Assert.True((bool)Prive.Champ(OFr, "bValidUm"), "étape 1 validée");

			// Récapitulatif : une période de l'UM finit la veille de la suivante, la dernière au 31/12
			DataTable dt = new BDLib(((TraitUM)Prive.Champ(OFr, "OTtUmCur")).sDataConnexion).doREQ_SEL_DT(
				"SELECT DATEDEBUT, DATEFIN FROM SRC_DATAGRID_TEMP WHERE UM = '0101' ORDER BY MID(DATEDEBUT,4,2)", "T");
			csUnit.Assert.Equals(2, dt.Rows.Count, "deux périodes pour l'UM 0101");
			csUnit.Assert.Equals("01/01/2008-31/05/2008", dt.Rows[0]["DATEDEBUT"] + "-" + dt.Rows[0]["DATEFIN"], "première période");
			csUnit.Assert.Equals("01/06/2008-31/12/2008", dt.Rows[1]["DATEDEBUT"] + "-" + dt.Rows[1]["DATEFIN"], "seconde période");
			string[] tIum = Poste.Lignes(Installation.NouvConfig().sDirWks + "/temp/ium.res.txt");
			csUnit.Assert.Equals("01010101062008012|0101  01012008   ", tIum[0] + "|" + tIum[1], "lignes de l'UM 0101 dans ium.res.txt");
			Poste.Ferme(OFr);
		}
	}
}
