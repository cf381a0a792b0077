/*
 * The About dialog shows the product name and version, support contact text and three clickable
 * links. The constructor creates the interface helper and builds the controls. The caller then
 * sets OConf and calls Initialise, which fills the product label, passes the configuration to the
 * helper and attaches link targets read from the application settings. On Load the dialog copies
 * its owner's colour and icon. A link click marks the link visited and hands its stored target to
 * Process.Start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using commun;

namespace configuration
{
	/// <summary>
	/// Fenêtre de description de l'application
	/// </summary>
	public class Apropos : System.Windows.Forms.Form
	{
		#region Contrôles
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lbRef;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lbRef1;
		private System.Windows.Forms.Label lbRef2;
		private System.Windows.Forms.LinkLabel lkSite;
		private System.Windows.Forms.LinkLabel lkSupport;
		private System.Windows.Forms.LinkLabel lkDemo;
		private System.Windows.Forms.GroupBox gbRef;
		private System.Windows.Forms.Label lbDemo;
		private System.Windows.Forms.PictureBox pictureBox1;
		#endregion
		
		/// <summary>
		/// Référence de la configuration courante.
		/// </summary>
		private OConfig Conf;
		
		/// <summary>
		/// Instance de gestion d'interface.
		/// </summary>
		private OGestionInterface OGestCurr;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Constructeur
		/// </summary>
		public Apropos()
		{
			// The helper is created here without a configuration; Initialise assigns one to it
			// later.
			this.OGestCurr = new OGestionInterface();
			InitializeComponent();
		}
		
		/// <summary>
		/// Méthode de lecture du champ Conf
		/// </summary>
		public configuration.OConfig OConf
		{
			// This must be set before Initialise, which reads the product name and version through
			// it.
			get{return this.Conf;}
			set{Conf = value;}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			OGestCurr = null;
			
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Gère les propriétés de la description d'application.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Apropos));
			this.btnOK = new System.Windows.Forms.Button();
			this.lbRef = new System.Windows.Forms.Label();
			this.lblProduct = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lkSite = new System.Windows.Forms.LinkLabel();
			this.lbRef1 = new System.Windows.Forms.Label();
			this.lbRef2 = new System.Windows.Forms.Label();
			this.lkSupport = new System.Windows.Forms.LinkLabel();
			this.lkDemo = new System.Windows.Forms.LinkLabel();
			this.gbRef = new System.Windows.Forms.GroupBox();
			this.lbDemo = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.gbRef.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(408, 296);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lbRef
			// 
			this.lbRef.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbRef.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef.Location = new System.Drawing.Point(16, 104);
			this.lbRef.Name = "lbRef";
			this.lbRef.Size = new System.Drawing.Size(208, 64);
			this.lbRef.TabIndex = 3;
			this.lbRef.Text = "Pour tout problème concernant ce logiciel, veuillez contacter le support technique" +
				" de l\'QUATEVIA : ";
			this.lbRef.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblProduct
			// 
			this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProduct.ForeColor = System.Drawing.Color.Navy;
			this.lblProduct.Location = new System.Drawing.Point(224, 24);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(248, 32);
			this.lblProduct.TabIndex = 4;
			this.lblProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(8, 8);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(85, 59);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 5;
			this.pictureBox2.TabStop = false;
			// 
			// lkSite
			// 
			this.lkSite.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkSite.BackColor = System.Drawing.Color.Transparent;
			this.lkSite.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkSite.Location = new System.Drawing.Point(8, 312);
			this.lkSite.Name = "lkSite";
			this.lkSite.Size = new System.Drawing.Size(280, 16);
			this.lkSite.TabIndex = 7;
			this.lkSite.TabStop = true;
			this.lkSite.Text = "Dernières nouvelles du PMSI (site de l\' QUATEVIA )";
			this.lkSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkSite_LinkClicked);
			// 
			// lbRef1
			// 
			this.lbRef1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbRef1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef1.Location = new System.Drawing.Point(16, 176);
			this.lbRef1.Name = "lbRef1";
			this.lbRef1.Size = new System.Drawing.Size(208, 40);
			this.lbRef1.TabIndex = 8;
			this.lbRef1.Text = "par téléphone au 01 02 03 04 05 (de 9h à 12h)";
			this.lbRef1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbRef1.Click += new System.EventHandler(this.lbRef1_Click);
			// 
			// lbRef2
			// 
			this.lbRef2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbRef2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRef2.Location = new System.Drawing.Point(16, 224);
			this.lbRef2.Name = "lbRef2";
			this.lbRef2.Size = new System.Drawing.Size(208, 32);
			this.lbRef2.TabIndex = 9;
			this.lbRef2.Text = "ou par courrier électronique à :";
			this.lbRef2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lkSupport
			// 
			this.lkSupport.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkSupport.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkSupport.Location = new System.Drawing.Point(16, 256);
			this.lkSupport.Name = "lkSupport";
			this.lkSupport.Size = new System.Drawing.Size(208, 23);
			this.lkSupport.TabIndex = 10;
			this.lkSupport.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lkSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkSupport_LinkClicked);
			// 
			// lkDemo
			// 
			this.lkDemo.ActiveLinkColor = System.Drawing.Color.IndianRed;
			this.lkDemo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lkDemo.Location = new System.Drawing.Point(8, 80);
			this.lkDemo.Name = "lkDemo";
			this.lkDemo.Size = new System.Drawing.Size(216, 23);
			this.lkDemo.TabIndex = 12;
			this.lkDemo.TabStop = true;
			this.lkDemo.Text = "Aller voir ...";
			this.lkDemo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkDemo_LinkClicked);
			// 
			// gbRef
			// 
			this.gbRef.Controls.Add(this.lbDemo);
			this.gbRef.Controls.Add(this.lkDemo);
			this.gbRef.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gbRef.Location = new System.Drawing.Point(240, 104);
			this.gbRef.Name = "gbRef";
			this.gbRef.Size = new System.Drawing.Size(240, 112);
			this.gbRef.TabIndex = 13;
			this.gbRef.TabStop = false;
			this.gbRef.Text = "INFOS";
			// 
			// lbDemo
			// 
			this.lbDemo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbDemo.Location = new System.Drawing.Point(8, 16);
			this.lbDemo.Name = "lbDemo";
			this.lbDemo.Size = new System.Drawing.Size(224, 56);
			this.lbDemo.TabIndex = 13;
			this.lbDemo.Text = "L\'espace de téléchargement présente toutes les mises à jour du logiciel disponible" +
				"s ...";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox1.Location = new System.Drawing.Point(120, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(72, 64);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			// 
			// Apropos
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(504, 334);
			this.Controls.Add(this.gbRef);
			this.Controls.Add(this.lkSupport);
			this.Controls.Add(this.lbRef2);
			this.Controls.Add(this.lbRef1);
			this.Controls.Add(this.lkSite);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lbRef);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Apropos";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "A propos";
			this.Load += new System.EventHandler(this.Apropos_Load);
			this.gbRef.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Evènement sur le clic du bouton OK : fermeture de la fenêtre.
		/// </summary>
		/// <param name="sender">L'expéditeur de l'évènement.</param>
		/// <param name="e">Argument de l'évènement.</param>
		private void btnOK_Click(object sender, EventArgs e)
		{
			Close();
		}
		
		/// <summary>
		/// Evènement lors du chargement de l'application
		/// </summary>
		/// <param name="sender">L'expéditeur de l'évènement.</param>
		/// <param name="e">Argument de l'évènement.</param>
		private void Apropos_Load(object sender, EventArgs e)
		{
			// Owner is used without a check, so the dialog must be shown with an owner or Load
			// throws.
			this.BackColor = Owner.BackColor;
		    this.Icon = Owner.Icon;
			// The owner's icon is also drawn as a bitmap in pictureBox1, stretched to its 72x64
			// size.
			this.pictureBox1.Image = Owner.Icon.ToBitmap();
		}
		
		/// <summary>
		/// Initialisation des liens hypertexte.
		/// </summary>
		private void InitializeMyLinkLabel()
		{
			string mailTo = ""; 
			string sAdresseInfo = "", sAdressePMSI = "";

            try
			{
				// Each link spans the whole label text (start 0, length Text.Length), so a click
				// anywhere on the label opens the stored target.
				mailTo = OGestCurr.RecupVariableSetting("mail_support");
				sAdresseInfo =  OGestCurr.RecupVariableSetting("adresse_info");
				sAdressePMSI =  OGestCurr.RecupVariableSetting("adresse_quatevia_PMSI");
				lkSite.Links.Add(0, lkSite.Text.Length, sAdressePMSI);
				// The support label shows the address itself. The link is sized after the text
				// changes so it covers the new length, and the mailto: prefix makes Process.Start
				// open a mail client.
				lkSupport.Text = mailTo;
				lkSupport.Links.Add(0,lkSupport.Text.Length,"mailto:" + mailTo);
				lkDemo.Links.Add(0,lkDemo.Text.Length,sAdresseInfo);
			}
			catch(Exception except)
			{
				// The caught exception's own InnerException, not the caught exception, becomes the
				// inner exception of the new one.
				throw new commun.OException("Initialisation des liens :" + System.Environment.NewLine + except.Message, except.InnerException);
			}
		}
		
		/// <summary>
		/// Evènement sur le clic du lien du site web
		/// </summary>
		/// <param name="sender">L'expéditeur de l'évènement.</param>
		/// <param name="e">Argument de l'évènement.</param>
		private void lkSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			LinkLabel ctl = sender as LinkLabel;
			
			// The link is looked up in the control's collection to mark it visited, and LinkData
			// is the string added in InitializeMyLinkLabel.
			ctl.Links[ctl.Links.IndexOf(e.Link)].Visited = true;
			Process.Start(e.Link.LinkData.ToString());
		}
		/// <summary>
		/// Evènement sur le clic du lien du support par mail
		/// </summary>
		/// <param name="sender">L'expéditeur de l'évènement.</param>
		/// <param name="e">Argument de l'évènement.</param>

		private void lkSupport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			LinkLabel ctl = sender as LinkLabel;
			
			// This has the same handling as the site link, with LinkData being the mailto: target.
			ctl.Links[ctl.Links.IndexOf(e.Link)].Visited = true;
			Process.Start(e.Link.LinkData.ToString());
		}
		/// <summary>
		/// Evènement sur le clic du lien de la page de téléchargement pour la version démo
		/// </summary>
		/// <param name="sender">L'expéditeur de l'évènement.</param>
		/// <param name="e">Argument de l'évènement.</param>
		private void lkDemo_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			LinkLabel ctl = sender as LinkLabel;
			
			ctl.Links[ctl.Links.IndexOf(e.Link)].Visited = true;
			// This has the same handling, with LinkData being the download page setting.
			Process.Start(e.Link.LinkData.ToString());

		}
		/// <summary>
		/// Initialisation les différents libellés présents sur la fenêtre de description
		/// </summary>
		public void Initialise()
		{
			// The name and version come from the application settings and are joined by one space.
			lblProduct.Text = OConf.RenvoiNomLogiciel()+ " " + OConf.RenvoiVersionLogiciel();
			OGestCurr.OConfCurr = OConf;
			try
			{
				InitializeMyLinkLabel();
			}
			catch(Exception e)
			{
				// A failure while setting up the links is shown as a warning and closes the dialog
				// instead of being thrown further.
				MessageBox.Show(e.Message,"Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				this.Close();
			}
		}

		private void lbRef1_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
