using System;
using System.IO;
using System.Windows.Forms;
using configuration;
using Ini;

namespace tests.Outils
{
	/// <summary>
	/// Le poste de l'utilisateur : la fenêtre principale ouverte avec des fichiers d'entrée et une période,
	/// puis les étapes 1 et 2 lancées par ses boutons, les fenêtres et messages recevant les réponses
	/// d'un Repondeur.
	/// </summary>
	public class Poste
	{
		public const string NomTt = "123456789.2008.1";

		/// <summary>
		/// Ouvre la fenêtre principale, période janvier 2008, avec les fichiers de données donnés (ou aucun).
		/// </summary>
		public static traitement.frTraitement Ouvre(string sRss, string sUm, string sRsf)
		{
			OConfig OCnf = Installation.NouvConfig();
			Installation.Parametre(OCnf, "", "2008", "1");
			traitement.frTraitement OFr = new traitement.frTraitement(new string[0]);
			using (Repondeur ORep = new Repondeur())
			{
				OFr.Show();
				Application.DoEvents();
				csUnit.Assert.Equals(0, ORep.Messages.Count, "message au démarrage : " + String.Join(" | ", (string[])ORep.Messages.ToArray(typeof(string))));
			}
			OFr.sFicRSSEnt = sRss == null ? "" : Installation.Donnee(sRss);
			OFr.sFicUMEnt = sUm == null ? "" : Installation.Donnee(sUm);
			OFr.sFicRSFEnt = sRsf == null ? "" : Installation.Donnee(sRsf);
			OFr.InitFicEnt();
			return OFr;
		}

		/// <summary>
		/// Action de Repondeur : la fenêtre de saisie des UM est validée par son bouton Validation
		/// (ou fermée par Annuler si la validation ne la ferme pas).
		/// </summary>
		public static bool ValideSaisieUm(Form OForm)
		{
			if (!(OForm is UtilRecUM.frEnrgt))
			{
				return false;
			}
			OForm.BeginInvoke(new MethodInvoker(delegate
			{
				Prive.Clic(OForm, "btValid_Click");
				if (!OForm.IsDisposed && OForm.Visible)
				{
					Prive.Clic(OForm, "btAnnuler_Click");
				}
			}));
			return true;
		}

		/// <summary>
		/// "1- Gestion des unités médicales", saisie validée.
		/// </summary>
		public static Repondeur Etape1(traitement.frTraitement OFr)
		{
			Repondeur ORep = new Repondeur(new Repondeur.ActionFenetre(ValideSaisieUm));
			Prive.Clic(OFr, "btTraitChoixUm_Click");
			ORep.Dispose();
			return ORep;
		}

		/// <summary>
		/// "2- Lancement", la disquette FOIN présente (OK à chaque message).
		/// </summary>
		public static Repondeur Etape2(traitement.frTraitement OFr)
		{
			Repondeur ORep = new Repondeur();
			Prive.Clic(OFr, "btLanct_Click");
			ORep.Dispose();
			return ORep;
		}

		/// <summary>
		/// Ferme la fenêtre principale et les fenêtres qu'elle possède encore (Période, A propos) : sous
		/// Mono, une fenêtre possédée laissée au ramasse-miettes plante quand sa propriétaire est déjà libérée.
		/// </summary>
		public static void Ferme(traitement.frTraitement OFr)
		{
			foreach (Form OForm in OFr.OwnedForms)
			{
				OForm.Dispose();
			}
			OFr.Dispose();
		}

		public static string[] Lignes(string sFic)
		{
			return File.ReadAllLines(sFic, System.Text.Encoding.Default);
		}
	}
}
