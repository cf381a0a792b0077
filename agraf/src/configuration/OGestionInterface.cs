using System;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using System.Configuration;
using Ini;

namespace configuration
{
	/// <summary>
	/// Ensemble de méthodes se rapportant aux traitements graphiques de l'application
	/// </summary>
	public class OGestionInterface
	{
		/// <summary>
		/// Référence de la configuration en cours
		/// </summary>
		private OConfig ConfCurr;
		
		/// <summary>
		/// Accès au fichier INI de l'application
		/// </summary>
		private IniFile OIni;

		// Propriétés
		
		/// <summary>
		/// Configuration associé à la gestion de l'interface
		/// </summary>
		public configuration.OConfig OConfCurr
		{
			get{return ConfCurr;}
			set{ConfCurr = value;}
		}

		// Constructeur
		
		/// <summary>
		/// Constructeur l'interface graphique
		/// </summary>
		public OGestionInterface()
		{
		}
		
		/// <summary>
		/// Peuplement de la liste des périodes suivant la variable de periodicité
		/// </summary>
		/// <param name="OPeriode">Liste des périodes </param>
		/// <param name="OAnnee">Liste des annees</param>
		public void CreaPeriode(ComboBox OPeriode,ComboBox OAnnee)
		{
			string sPeriode = string.Empty, sSymbole = string.Empty;
			int nPeriodicite = 0;
			try
			{
				sPeriode = RecupPer();
				sSymbole = RecupSymb(sPeriode);
				nPeriodicite = Convert.ToInt32(sPeriode);

				int i = 0;
				while(i < format.OFmtInterface.Mois.Length)
				{
					// Every entry starts on 1 January and runs to the end of month i+n, so the
					// periods are cumulative. For quarters: "du 1er Janvier au 31 Mars (T1)", then
					// June T2, September T3 and December T4. February's day count depends on the
					// selected year, so OAnnee must already be filled.
					OPeriode.Items.Add("du 1er " + format.OFmtInterface.Mois[0] + " au "
						+ DateTime.DaysInMonth(Convert.ToInt32(RenvoiAnnee(OAnnee)),i+nPeriodicite) + " " 
						+  format.OFmtInterface.Mois[i+nPeriodicite-1] + " (" + sSymbole 
						+ Convert.ToString((i+nPeriodicite)/nPeriodicite)  + ")");
					i += nPeriodicite;
				}
				// The test period is always the last item. RenvoiPer relies on this position to
				// return 0.
				OPeriode.Items.Add("Période de test (" + sSymbole + "0)");
			}
			catch(Exception except)
			{
				throw new commun.OException("Initialisation des périodes de traitement interrompue" + System.Environment.NewLine + except.Message, except.InnerException);
			}
		}
		
		/// <summary>
		/// Peuplement de la liste des années de traitement
		/// </summary>
		/// <param name="OAnnee">Liste des années à peupler</param>
		public void CreaAnnee(ComboBox OAnnee)
		{
			int nAnneeRef = 0;
			
			try
			{
				nAnneeRef = Convert.ToInt32(RecupAnRef());
				int i = nAnneeRef;
				// The list runs from the reference year to next year inclusive. If annee_ref is
				// later than that, the list stays empty.
				while(i <= DateTime.Now.Year+1)
				{
					OAnnee.Items.Add(i.ToString());
					i++;
				}

			}
			catch(Exception except)
			{
				throw new commun.OException("Initialisation de l'année de traitement interrompue" 
					+ System.Environment.NewLine + except.Message, except.InnerException);
			}
		}
		
		private string RecupPer()
		{
			string sPeriode = RecupVariableSetting("periode");
			// Only monthly (1), quarterly (3) and half-yearly (6) are accepted. Any other
			// value, including a missing one, falls back to monthly, for the period list and
			// for the month RenvoiPer computes from it.
			if(sPeriode != "6" && sPeriode != "3" && sPeriode != "1")
			{
				sPeriode = "1";
			}
			return sPeriode;
		}
		private string RecupAnRef()
		{
			return RecupVariableSetting("annee_ref");
		}
		
		private string RecupSymb(string sPeriode)
		{
			string symbole = string.Empty;
			
			switch(sPeriode)
			{
				case "1":
					symbole = "M";
					break;
				case "3":
					symbole = "T";			
					break;
				case "6":
					symbole = "S";
					break;
				default:
					symbole = "M";
					break;
			}
			return symbole;
		}
		
		/// <summary>
		/// Récupère l'année sélectionnée dans la liste des années
		/// </summary>
		/// <param name="OAnnee">Liste des années</param>
		/// <returns>Libellé de l'année sélectionnée</returns>
		public string RenvoiAnnee(ComboBox OAnnee)
		{
			return RenvoiLib(OAnnee);
		}
		
		/// <summary>
		/// Récupère la période sélectionnée dans la liste des périodes
		/// </summary>
		/// <param name="OPeriode">Liste des périodes</param>
		/// <returns>Valeur numérique représentant la période sélectionnée</returns>
		public string RenvoiPer(ComboBox OPeriode)
		{
			string nom = OPeriode.Text;
			int valeur;
			if((nom.Trim() != string.Empty) && (OPeriode.Items.Contains(nom)))
			{
				// The value is the number of the period's end month. With quarters, the second
				// item gives (1+1)*3 = 6. An item typed in the text takes precedence over
				// SelectedIndex.
				valeur = (OPeriode.Items.IndexOf(nom)+1)*Convert.ToInt32(RecupPer());
			}
			else
			{
				valeur = (OPeriode.SelectedIndex+1)*Convert.ToInt32(RecupPer());
			}
			// With no selection, SelectedIndex is -1 and the product is 0, so this branch is
			// reached only for negative results.
			if(valeur < 0)
			{
				valeur = 1;
			}
			// Selecting the last item, which is the test period, always gives 0 and overrides the
			// computation.
			if(OPeriode.SelectedIndex == OPeriode.Items.Count-1)
			{
				valeur = 0;
			}
			return valeur.ToString();
		}

		/// <summary>
		/// Récupère le libellé de la période sélectionnée dans la liste des périodes
		/// </summary>
		/// <param name="OPeriode">Liste des périodes</param>
		/// <returns>libellé de la période sélectionnée</returns>
		public string RenvoiPerLib(ComboBox OPeriode)
		{
			return RenvoiLib(OPeriode);
		}
		
		/// <summary>
		/// Renvoi la valeur du paramètre passé en fonction de celle trouvée dans le fichier inimagic.ini associé à l'application.
		/// </summary>
		/// <param name="sParametre">Nom du paramètre à retrouver</param>
		/// <returns>Valeur du paramètre recherché</returns>
		public string RenvoiVariableIni(string sParametre)
		{
			// The INI reader is created lazily because OConfCurr is set after construction. It
			// must be non-null at the first INI access.
			if(OIni == null)
			{
				OIni = new IniFile(OConfCurr.sFicIni);
			}
			return OIni.IniReadValue("Param",sParametre);
		}
		/// <summary>
		/// Ecrit la valeur d'un paramètre du fichier ini
		/// </summary>
		/// <param name="sParametre"></param>
		/// <param name="sValeur"></param>
		public void EcritVariableIni(string sParametre, string sValeur)
		{
			if(OIni == null)
			{
				OIni = new IniFile(OConfCurr.sFicIni);
			}
			OIni.IniWriteValue("Param",sParametre, sValeur);
		}
		/// <summary>
		/// Renvoi du libellé d'une liste déroulante passée en paramètre.
		/// </summary>
		/// <param name="OCombo">Liste déroulante à interroger</param>
		/// <returns>>Libellé de la liste déroulante sélectionnée</returns>
		private string RenvoiLib(ComboBox OCombo)
		{
			string libelle = OCombo.Text;
			int index = OCombo.SelectedIndex;
			// Typed text that matches an item wins. Otherwise the current selection is used, or
			// the first item when nothing is selected. An empty list throws.
			if(libelle.Trim() != string.Empty && OCombo.Items.Contains(libelle))
			{
				libelle = OCombo.Items[OCombo.Items.IndexOf(libelle)].ToString();
			}
			else if(index < 0)
			{
				libelle = OCombo.Items[0].ToString();
			}
			else
			{
				libelle = OCombo.Items[OCombo.SelectedIndex].ToString();		
			}
			return libelle;
		}

		/// <summary>
		/// Récupère la couleur de fond par défaut suivant ce qui est indiqué dans le fichier de configuration de l'application
		/// </summary>
		/// <returns>Couleur de fond par défaut</returns>
		public Color RecupBackGrdCfg()
		{
			
			Color defaultColor = Color.FromKnownColor(KnownColor.Control);
			try
			{
				// "background" is expected as "R,G,B" bytes, for example "236,233,216". A missing
				// key or a malformed value keeps the Control colour.
				string[] colorStr = RecupVariableSetting("background").Split(',');
				defaultColor = Color.FromArgb(Convert.ToByte(colorStr[0]),Convert.ToByte(colorStr[1]),Convert.ToByte(colorStr[2]));
			}
			catch
			{}
			return defaultColor;
		}
		
		/// <summary>
		/// Récupère la valeur du paramètre du fichier de configuration (app.exe.config) passé en paramètre
		/// </summary>
		/// <param name="sBalise">Paramètre à récupérer</param>
		/// <returns>Valeur du paramètre</returns>
		public string RecupVariableSetting(string sBalise)
		{
			return ConfigurationSettings.AppSettings[sBalise];
		}
		
		/// <summary>
		/// Libère les ressources allouées.
		/// </summary>
		public void Dispose()
		{
			OIni = null;
		}
	}
}
