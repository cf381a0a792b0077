using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace tests.Outils
{
	/// <summary>
	/// Répond, à la place de l'utilisateur, aux boîtes de message et aux dialogues modaux que le code
	/// ouvre pendant un test : chaque fenêtre modale reçoit la réponse suivante de la liste (OK ensuite),
	/// et le texte de chaque message est gardé pour les vérifications.
	/// </summary>
	public class Repondeur : IDisposable
	{
		/// <summary>
		/// Action propre à une fenêtre : rend vrai si elle s'en charge (elle tourne hors du minuteur).
		/// </summary>
		public delegate bool ActionFenetre(Form OForm);

		Timer OTimer = new Timer();
		ActionFenetre OAction;
		ArrayList LstTraitees = new ArrayList();
		// Fenêtres déjà répondues : une fenêtre de dialogue réutilisée est répondue à chaque affichage
		ArrayList LstRepondues = new ArrayList();
		ArrayList LstVues = new ArrayList();
		Queue LstReponses = new Queue();
		ArrayList LstMessages = new ArrayList();

		public Repondeur(params DialogResult[] tReponses)
			: this(null, tReponses)
		{
		}

		public Repondeur(ActionFenetre OActionFenetre, params DialogResult[] tReponses)
		{
			OAction = OActionFenetre;
			foreach (DialogResult dr in tReponses)
			{
				LstReponses.Enqueue(dr);
			}
			OTimer.Interval = 50;
			OTimer.Tick += new EventHandler(Repond);
			OTimer.Start();
		}

		/// <summary>
		/// Messages vus, dans l'ordre.
		/// </summary>
		public ArrayList Messages
		{
			get
			{
				return LstMessages;
			}
		}

		/// <summary>
		/// Vrai si un message vu contient le texte donné.
		/// </summary>
		public bool AVu(string sTexte)
		{
			foreach (string sMsg in LstMessages)
			{
				if (sMsg.IndexOf(sTexte) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		private void Repond(object sender, EventArgs e)
		{
			foreach (Form OForm in (ArrayList)LstRepondues.Clone())
			{
				if (!OForm.Visible)
				{
					LstRepondues.Remove(OForm);
				}
			}
			foreach (Form OForm in Application.OpenForms)
			{
				if (OForm.Modal && OForm.Visible && !LstRepondues.Contains(OForm) && !LstTraitees.Contains(OForm))
				{
					LstRepondues.Add(OForm);
					if (!LstVues.Contains(OForm))
					{
						LstVues.Add(OForm);
					}
					if (OAction != null && OAction(OForm))
					{
						LstTraitees.Add(OForm);
						LstVues.Add(OForm);
						return;
					}
					FieldInfo fiTexte = OForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					LstMessages.Add(fiTexte != null ? (string)fiTexte.GetValue(OForm) : OForm.Text);
					DialogResult drReponse = LstReponses.Count > 0 ? (DialogResult)LstReponses.Dequeue() : DialogResult.OK;
					// Une fenêtre du programme est validée par son bouton, pour que son code tourne ;
					// une boîte de Windows Forms reçoit directement la réponse.
					if (drReponse == DialogResult.OK && OForm.AcceptButton != null && OForm.GetType().Assembly != typeof(Form).Assembly)
					{
						OForm.AcceptButton.PerformClick();
					}
					else
					{
						OForm.DialogResult = drReponse;
					}
					return;
				}
			}
		}

		/// <summary>
		/// Arrête de répondre et libère les boîtes de message et les fenêtres du programme fermées
		/// (les boîtes d'abord) : sous Mono, une fenêtre fermée mais non libérée, laissée au
		/// ramasse-miettes avec la fenêtre qui la possède, fait planter le processus.
		/// </summary>
		public void Dispose()
		{
			OTimer.Stop();
			OTimer.Dispose();
			foreach (bool bBoites in new bool[] { true, false })
			{
				foreach (Form OForm in LstVues)
				{
					bool bBoite = OForm.GetType().Name == "MessageBoxForm";
					if (bBoite == bBoites && !OForm.Visible && (bBoite || OForm.GetType().Assembly != typeof(Form).Assembly))
					{
						OForm.Dispose();
					}
				}
			}
		}
	}
}
