/*
 * Modal dialog where the user picks a processing period and a year. On load it fills both combo
 * boxes through the shared interface helper and preselects the values last stored in the ini
 * settings. On OK it writes the choice back to those settings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using configuration;


namespace traitement
{
	/// <summary>
	/// Choix de la période de traitement.
	/// </summary>
	public class frPeriode : System.Windows.Forms.Form
	{
		// Declarations
		// Formulaire
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btAnnuler;
		private System.Windows.Forms.ComboBox cbPeriode;
		private System.Windows.Forms.ComboBox cbAnnee;


		// Variable pour les classes outils


		OGestionInterface GstTt;
		OConfig CnfCur;

		private System.ComponentModel.Container components = null;

		#region Constucteur et Destructeur
		public frPeriode()
		{
			InitializeComponent();
		}
		

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Accesseurs

		/// <summary>
		/// Both helpers must be assigned before the form is shown, because the Load handler and the
		/// OK handler both call OGstCur.
		/// </summary>
		public OConfig OCnfCur {get {return CnfCur;} set {CnfCur=value;}}
		public OGestionInterface OGstCur {get {return GstTt;} set {GstTt=value;}}
		#endregion
		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.btOK = new System.Windows.Forms.Button();
			this.btAnnuler = new System.Windows.Forms.Button();
			this.cbPeriode = new System.Windows.Forms.ComboBox();
			this.cbAnnee = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btOK.Location = new System.Drawing.Point(64, 72);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btAnnuler
			// 
			this.btAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btAnnuler.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btAnnuler.Location = new System.Drawing.Point(336, 72);
			this.btAnnuler.Name = "btAnnuler";
			this.btAnnuler.TabIndex = 3;
			this.btAnnuler.Text = "Annuler";
			// 
			// cbPeriode
			// 
			this.cbPeriode.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbPeriode.Location = new System.Drawing.Point(8, 24);
			this.cbPeriode.Name = "cbPeriode";
			this.cbPeriode.Size = new System.Drawing.Size(288, 28);
			this.cbPeriode.TabIndex = 0;
			// 
			// cbAnnee
			// 
			this.cbAnnee.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbAnnee.Location = new System.Drawing.Point(312, 24);
			this.cbAnnee.Name = "cbAnnee";
			this.cbAnnee.Size = new System.Drawing.Size(104, 28);
			this.cbAnnee.TabIndex = 1;
			// 
			// frPeriode
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btAnnuler;
			this.ClientSize = new System.Drawing.Size(426, 104);
			this.Controls.Add(this.cbAnnee);
			this.Controls.Add(this.cbPeriode);
			this.Controls.Add(this.btAnnuler);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frPeriode";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Période de traitement";
			this.Load += new System.EventHandler(this.frPeriode_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Evenements
		private void btOK_Click(object sender, System.EventArgs e)
		{			
			// Stores two forms of the period, under PeriodeTri and under Periode, plus the year.
			// The form then closes with DialogResult.OK, because btOK carries that result.
			OGstCur.EcritVariableIni("PeriodeTri",OGstCur.RenvoiPer(cbPeriode));
			OGstCur.EcritVariableIni("Periode",OGstCur.RenvoiPerLib(cbPeriode));
			OGstCur.EcritVariableIni("Annee",OGstCur.RenvoiAnnee(cbAnnee));
		}

		private void frPeriode_Load(object sender, System.EventArgs e)
		{
			// Needs an owner form, for example ShowDialog(owner), because the form copies its
			// colour and icon from it.
			BackColor = this.Owner.BackColor;
			this.Icon=this.Owner.Icon;
			// The years are filled first because CreaPeriode also receives cbAnnee.
			OGstCur.CreaAnnee(cbAnnee);
			OGstCur.CreaPeriode(cbPeriode,cbAnnee);
			
			cbAnnee.Text=OGstCur.RenvoiVariableIni("Annee");
			cbPeriode.Text=OGstCur.RenvoiVariableIni("Periode");
		}
		#endregion

	}
}
