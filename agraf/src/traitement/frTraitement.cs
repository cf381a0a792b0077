/*
 * Runs a three-step Windows Forms workflow over a stay file, an optional unit file and a billing
 * file: step 1 builds and edits the medical units, step 2 launches the processing, and step 3
 * hands the resulting archive to an external upload client or copies it to a folder. The form
 * shares one OConfig with its helpers and keeps the current TraitUM and EtapTrait objects as state
 * between steps. Three flags gate the order: bValidUm (step 1 confirmed), bLancementVal (a launch
 * returned) and bImportValLog (log viewers open). The identifier, year and period used to name a
 * run are read from the application ini file and shown in the title. Main lets only one instance
 * start; the constructor loads input paths from a command-line folder, and Load runs the
 * configuration and signature checks before those paths are displayed.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using commun;
using Ini;
using Utilite;


namespace traitement
{	public class frTraitement : Form
	{
		private MenuItem mnVisu;
		private TextBox ztPathRss;
		private Button btPathRss;

		private Label lbPathRss;
		private MainMenu mnNouvTrait;
		private Button btRet;
		private OpenFileDialog oFileDlg;
		private StatusBar sbProg;
		private StatusBarPanel sbEtape;
		/// <summary>
		/// Set only after OEtapTt.Traitement returns in btLanct_Click; both export buttons refuse
		/// to run while it is false.
		/// </summary>
		private bool bLancementVal = false;
		/// <summary>
		/// Guards the Visualisation menu in LogClick; cleared while a unit import runs and set
		/// again by a successful import or a confirmed step 1.
		/// </summary>
		private bool bImportValLog = false;

		//FICHIERS D'ENTRE DE L'APPLICATION
		private string sFicAny2Ansi = "";
		private string sFicRSSIni = "";
		private string sSignature = "";
		/// <summary>
		/// Header line read from the stay file during the full pass of step 1 and copied onto the
		/// EtapTrait of that pass.
		/// </summary>
		private string sEnTete = "";
		/// <summary>
		/// Reset by btPathRss_Click, btParcUmImport_Click, btClear2_Click, mnPeriode_Click and by a
		/// refused launch; clearing the stay or billing path does not reset it.
		/// </summary>
		private bool bValidUm = false;
		private string FicRSSEnt = "";
		private string FicRSFEnt = "";
		private string FicUMEnt = "";
		/// <summary>
		/// Archive path taken from OEtapTt.sFicExp after a launch; both export buttons read it.
		/// </summary>
		private string sFicExport = "";
		private System.ComponentModel.Container components = null;

		private Button btExp;
		private MenuItem mnAide;
		private MenuItem mnApropos;
		private TextBox ztPathFact;
		private Button btPathFact;
		private Label lbPathFact;
		private MenuItem mnCRGenrsap;
		private MenuItem mnErrFact;
		private MenuItem mnErrCouplage;
		private MenuItem mnParam;
		private MenuItem mnPeriode;
		private Button btAide;
		private MenuItem mnManuel;
		private MenuItem mnDiffGrp;

		/// <summary>
		/// Read by step 1, where an empty value stops the pass with a message; set from the file
		/// dialog, from the command-line folder, or cleared by btClear1.
		/// </summary>
		public string sFicRSSEnt
		{
			get
			{
				return this.FicRSSEnt;
			}
			set
			{
				// An empty string is accepted here so the clear buttons can reset the path; any
				// other value must be an existing file, otherwise an OException is thrown.
				if (value == String.Empty || File.Exists(value))
				{
					FicRSSEnt = value;
				}
				else
				{
					throw new OException("Le fichier d'entrée de séjour n'existe pas, veuillez en référer au support technique de l'QUATEVIA");
				}
			}
		}
		/// <summary>
		/// Same rule as the stay path: empty or an existing file, otherwise an OException;
		/// RecupFicEnt lets that exception reach the constructor's handler.
		/// </summary>
		public string sFicRSFEnt
		{
			get
			{
				return this.FicRSFEnt;
			}
			set
			{
				if (value == String.Empty || File.Exists(value))
				{
					FicRSFEnt = value;
				}
				else
				{
					throw new OException("Le fichier d'entrée de facture n'existe pas, veuillez en référer au support technique de l'QUATEVIA");
				}
			}
		}
		public string sFicUMEnt
		{
			get
			{
				return this.FicUMEnt;
			}
			set
			{
				// Unlike the stay and billing setters, a path that does not exist is silently
				// ignored and the previous value is kept.
				if (value == String.Empty || File.Exists(value))
				{
					FicUMEnt = value;
				}
			}
		}

		/// <summary>
		/// Each of the three coloured panels frames one numbered step button.
		/// </summary>
		private Panel pnTraitUm;
		private Button btTraitChoixUm;
		private Panel pnTraitRsa;
		private Button btLanct;
		private Panel pnExp;
		private Button btExpEpop;
		private TextBox tbFicUmImport;
		private Label lbFicUmImport;
		private Button btParcUmImport;
		private FolderBrowserDialog fbdExp;
		//objet de définition des fichiers etc...lecture config etc...
		private configuration.OConfig OCnfTt;
		//objet de sauvegarde des variables locales....
		private configuration.OGestionInterface OGstTt;
		private SaveFileDialog sfdSave;
		//objet de traitement ...
		private ETAPESTT.EtapTrait OEtapTt;

		//INTERFACE DU TRAITEMENT......UM ET RSA
		private ETAPESTT.TraitUM OTtUmCur;
		private MenuItem mniValo;
		private MenuItem mnContFact;
		private MenuItem mniDblSej;
		private Button btClear1;
		private Button btClear2;
		private Button btClear3;

		/// <summary>
		/// The order matters here: the shared config is given to the three helpers before
		/// SuppFicGen runs, and InitializeComponent must run before BackColor is set. Any
		/// exception, including a bad command-line folder, is only shown; the form is still
		/// returned and Application.Run goes on to Load.
		/// </summary>
		public frTraitement(string[] args)
		{
			try
			{
				OCnfTt = new configuration.OConfig(Application.ExecutablePath);
				OGstTt = new configuration.OGestionInterface();

				OEtapTt = new ETAPESTT.EtapTrait();
				OTtUmCur = new ETAPESTT.TraitUM();

				OGstTt.OConfCurr = OCnfTt;
				OEtapTt.OCnfCur = OCnfTt;
				OTtUmCur.OCnfCur = OCnfTt;
				// Generated files from any earlier run are removed before the form is built.
				OEtapTt.SuppFicGen();

				InitializeComponent();
				BackColor = this.OGstTt.RecupBackGrdCfg();
				// The paths passed in from the command line are loaded before Load runs;
				// InitFicEnt copies them into the text boxes once the checks in Load have passed.
				RecupFicEnt(args);
			}
			catch (Exception oExcept)
			{
				MessageBox.Show("AGRAF" + Environment.NewLine + oExcept.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Each click handler is wired here, so renaming a handler means changing its line here
		/// too; the oFileDlg defaults set here are overwritten by every later use.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frTraitement));
			this.mnNouvTrait = new System.Windows.Forms.MainMenu();
			this.mnVisu = new System.Windows.Forms.MenuItem();
			this.mnCRGenrsap = new System.Windows.Forms.MenuItem();
			this.mniDblSej = new System.Windows.Forms.MenuItem();
			this.mnDiffGrp = new System.Windows.Forms.MenuItem();
			this.mnContFact = new System.Windows.Forms.MenuItem();
			this.mnErrFact = new System.Windows.Forms.MenuItem();
			this.mnErrCouplage = new System.Windows.Forms.MenuItem();
			this.mniValo = new System.Windows.Forms.MenuItem();
			this.mnParam = new System.Windows.Forms.MenuItem();
			this.mnPeriode = new System.Windows.Forms.MenuItem();
			this.mnAide = new System.Windows.Forms.MenuItem();
			this.mnApropos = new System.Windows.Forms.MenuItem();
			this.mnManuel = new System.Windows.Forms.MenuItem();
			this.ztPathRss = new System.Windows.Forms.TextBox();
			this.ztPathFact = new System.Windows.Forms.TextBox();
			this.btPathRss = new System.Windows.Forms.Button();
			this.btPathFact = new System.Windows.Forms.Button();
			this.lbPathRss = new System.Windows.Forms.Label();
			this.lbPathFact = new System.Windows.Forms.Label();
			this.btRet = new System.Windows.Forms.Button();
			this.oFileDlg = new System.Windows.Forms.OpenFileDialog();
			this.sbProg = new System.Windows.Forms.StatusBar();
			this.sbEtape = new System.Windows.Forms.StatusBarPanel();
			this.btExp = new System.Windows.Forms.Button();
			this.btAide = new System.Windows.Forms.Button();
			this.pnTraitUm = new System.Windows.Forms.Panel();
			this.btTraitChoixUm = new System.Windows.Forms.Button();
			this.pnTraitRsa = new System.Windows.Forms.Panel();
			this.btLanct = new System.Windows.Forms.Button();
			this.pnExp = new System.Windows.Forms.Panel();
			this.btExpEpop = new System.Windows.Forms.Button();
			this.tbFicUmImport = new System.Windows.Forms.TextBox();
			this.lbFicUmImport = new System.Windows.Forms.Label();
			this.btParcUmImport = new System.Windows.Forms.Button();
			this.fbdExp = new System.Windows.Forms.FolderBrowserDialog();
			this.sfdSave = new System.Windows.Forms.SaveFileDialog();
			this.btClear1 = new System.Windows.Forms.Button();
			this.btClear2 = new System.Windows.Forms.Button();
			this.btClear3 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.sbEtape)).BeginInit();
			this.pnTraitUm.SuspendLayout();
			this.pnTraitRsa.SuspendLayout();
			this.pnExp.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnNouvTrait
			// 
			this.mnNouvTrait.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnVisu,
            this.mnParam,
            this.mnAide});
			// 
			// mnVisu
			// 
			this.mnVisu.Index = 0;
			this.mnVisu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnCRGenrsap,
            this.mniDblSej,
            this.mnDiffGrp,
            this.mnContFact,
            this.mnErrFact,
            this.mnErrCouplage,
            this.mniValo});
			this.mnVisu.Text = "Visualisation";
			// 
			// mnCRGenrsap
			// 
			this.mnCRGenrsap.Index = 0;
			this.mnCRGenrsap.Text = "Rapport général";
			this.mnCRGenrsap.Click += new System.EventHandler(this.mnCRGenrsap_Click);
			// 
			// mniDblSej
			// 
			this.mniDblSej.Index = 1;
			this.mniDblSej.Text = "Doublons sur N° de séjour";
			this.mniDblSej.Click += new System.EventHandler(this.mniDblSej_Click);
			// 
			// mnDiffGrp
			// 
			this.mnDiffGrp.Index = 2;
			this.mnDiffGrp.Text = "Différence de groupage";
			this.mnDiffGrp.Click += new System.EventHandler(this.mnDiffGrp_Click);
			// 
			// mnContFact
			// 
			this.mnContFact.Index = 3;
			this.mnContFact.Text = "Erreurs des contrôles sur factures";
			this.mnContFact.Click += new System.EventHandler(this.mnContFact_Click);
			// 
			// mnErrFact
			// 
			this.mnErrFact.Index = 4;
			this.mnErrFact.Text = "Erreur sur factures";
			this.mnErrFact.Click += new System.EventHandler(this.mnErrFact_Click);
			// 
			// mnErrCouplage
			// 
			this.mnErrCouplage.Index = 5;
			this.mnErrCouplage.Text = "Erreur de couplage";
			this.mnErrCouplage.Click += new System.EventHandler(this.mnErrCouplage_Click);
			// 
			// mniValo
			// 
			this.mniValo.Index = 6;
			this.mniValo.Text = "Détails des séjours non pris en compte dans la valorisation";
			this.mniValo.Click += new System.EventHandler(this.mniValo_Click);
			// 
			// mnParam
			// 
			this.mnParam.Index = 1;
			this.mnParam.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnPeriode});
			this.mnParam.Text = "Paramètres";
			// 
			// mnPeriode
			// 
			this.mnPeriode.Index = 0;
			this.mnPeriode.Text = "Période de traitement";
			this.mnPeriode.Click += new System.EventHandler(this.mnPeriode_Click);
			// 
			// mnAide
			// 
			this.mnAide.Index = 2;
			this.mnAide.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnApropos,
            this.mnManuel});
            this.mnAide.Text = "Aide";
			// 
			// mnApropos
			// 
			this.mnApropos.Index = 0;
			this.mnApropos.Text = "A propos";
			this.mnApropos.Click += new System.EventHandler(this.mnApropos_Click);
			// 
			// mnManuel
			// 
			this.mnManuel.Index = 1;
			this.mnManuel.Text = "Manuel d\'utilisation";
			this.mnManuel.Click += new System.EventHandler(this.mnManuel_Click);
			// 
			// ztPathRss
			// 
			this.ztPathRss.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.ztPathRss.Enabled = false;
			this.ztPathRss.Location = new System.Drawing.Point(48, 48);
			this.ztPathRss.Name = "ztPathRss";
			this.ztPathRss.Size = new System.Drawing.Size(416, 20);
			this.ztPathRss.TabIndex = 0;
			this.ztPathRss.Text = "";
			// 
			// ztPathFact
			// 
			this.ztPathFact.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.ztPathFact.Enabled = false;
			this.ztPathFact.Location = new System.Drawing.Point(48, 184);
			this.ztPathFact.Name = "ztPathFact";
			this.ztPathFact.Size = new System.Drawing.Size(416, 20);
			this.ztPathFact.TabIndex = 2;
			this.ztPathFact.Text = "";
			// 
			// btPathRss
			// 
			this.btPathRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btPathRss.Image = ((System.Drawing.Image)(resources.GetObject("btPathRss.Image")));
			this.btPathRss.Location = new System.Drawing.Point(480, 48);
			this.btPathRss.Name = "btPathRss";
			this.btPathRss.Size = new System.Drawing.Size(24, 23);
			this.btPathRss.TabIndex = 1;
			this.btPathRss.Click += new System.EventHandler(this.btPathRss_Click);
			// 
			// btPathFact
			// 
			this.btPathFact.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btPathFact.Image = ((System.Drawing.Image)(resources.GetObject("btPathFact.Image")));
			this.btPathFact.Location = new System.Drawing.Point(480, 184);
			this.btPathFact.Name = "btPathFact";
			this.btPathFact.Size = new System.Drawing.Size(24, 23);
			this.btPathFact.TabIndex = 3;
			this.btPathFact.Click += new System.EventHandler(this.btPathFact_Click);
			// 
			// lbPathRss
			// 
			this.lbPathRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbPathRss.Location = new System.Drawing.Point(48, 16);
			this.lbPathRss.Name = "lbPathRss";
			this.lbPathRss.Size = new System.Drawing.Size(344, 24);
			this.lbPathRss.TabIndex = 6;
			this.lbPathRss.Text = "Nom du fichier de RSS groupé :";
			// 
			// lbPathFact
			// 
			this.lbPathFact.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbPathFact.Location = new System.Drawing.Point(48, 160);
			this.lbPathFact.Name = "lbPathFact";
			this.lbPathFact.Size = new System.Drawing.Size(344, 23);
			this.lbPathFact.TabIndex = 7;
			this.lbPathFact.Text = "Nom du fichier de facturation :";
			// 
			// btRet
			// 
			this.btRet.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btRet.Location = new System.Drawing.Point(408, 224);
			this.btRet.Name = "btRet";
			this.btRet.Size = new System.Drawing.Size(96, 24);
			this.btRet.TabIndex = 10;
			this.btRet.Text = "Quitter";
			this.btRet.Click += new System.EventHandler(this.btRet_Click);
			// 
			// oFileDlg
			// 
			this.oFileDlg.Filter = "All Files (*.*)|*.*";
			this.oFileDlg.InitialDirectory = "c:\\";
			this.oFileDlg.Title = "Nom du fichier de RSS groupé :";
			// 
			// sbProg
			// 
			this.sbProg.Location = new System.Drawing.Point(0, 293);
			this.sbProg.Name = "sbProg";
			this.sbProg.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbEtape});
			this.sbProg.ShowPanels = true;
			this.sbProg.Size = new System.Drawing.Size(546, 22);
			this.sbProg.TabIndex = 11;
			// 
			// sbEtape
			// 
			this.sbEtape.Text = "Etapes de progression";
			this.sbEtape.Width = 582;
			// 
			// btExp
			// 
			this.btExp.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btExp.Location = new System.Drawing.Point(224, 224);
			this.btExp.Name = "btExp";
			this.btExp.Size = new System.Drawing.Size(96, 24);
			this.btExp.TabIndex = 13;
			this.btExp.Text = "Export";
			this.btExp.Click += new System.EventHandler(this.btExp_Click);
			// 
			// btAide
			// 
			this.btAide.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btAide.Image = ((System.Drawing.Image)(resources.GetObject("btAide.Image")));
			this.btAide.Location = new System.Drawing.Point(328, 224);
			this.btAide.Name = "btAide";
			this.btAide.Size = new System.Drawing.Size(40, 24);
			this.btAide.TabIndex = 17;
			this.btAide.Click += new System.EventHandler(this.btAide_Click);
			// 
			// pnTraitUm
			// 
			this.pnTraitUm.BackColor = System.Drawing.Color.DodgerBlue;
			this.pnTraitUm.Controls.Add(this.btTraitChoixUm);
			this.pnTraitUm.Location = new System.Drawing.Point(136, 104);
			this.pnTraitUm.Name = "pnTraitUm";
			this.pnTraitUm.Size = new System.Drawing.Size(264, 32);
			this.pnTraitUm.TabIndex = 50;
			// 
			// btTraitChoixUm
			// 
			this.btTraitChoixUm.BackColor = System.Drawing.Color.LightSkyBlue;
			this.btTraitChoixUm.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btTraitChoixUm.Location = new System.Drawing.Point(8, 5);
			this.btTraitChoixUm.Name = "btTraitChoixUm";
			this.btTraitChoixUm.Size = new System.Drawing.Size(248, 23);
			this.btTraitChoixUm.TabIndex = 38;
			this.btTraitChoixUm.Text = "1- Gestion des unités médicales";
			this.btTraitChoixUm.Click += new System.EventHandler(this.btTraitChoixUm_Click);
			// 
			// pnTraitRsa
			// 
			this.pnTraitRsa.BackColor = System.Drawing.Color.DodgerBlue;
			this.pnTraitRsa.Controls.Add(this.btLanct);
			this.pnTraitRsa.Location = new System.Drawing.Point(48, 216);
			this.pnTraitRsa.Name = "pnTraitRsa";
			this.pnTraitRsa.Size = new System.Drawing.Size(144, 32);
			this.pnTraitRsa.TabIndex = 51;
			// 
			// btLanct
			// 
			this.btLanct.BackColor = System.Drawing.Color.LightSkyBlue;
			this.btLanct.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btLanct.Location = new System.Drawing.Point(8, 5);
			this.btLanct.Name = "btLanct";
			this.btLanct.Size = new System.Drawing.Size(128, 23);
			this.btLanct.TabIndex = 39;
			this.btLanct.Text = "2- Lancement";
			this.btLanct.Click += new System.EventHandler(this.btLanct_Click);
			// 
			// pnExp
			// 
			this.pnExp.BackColor = System.Drawing.Color.DodgerBlue;
			this.pnExp.Controls.Add(this.btExpEpop);
			this.pnExp.Location = new System.Drawing.Point(144, 256);
			this.pnExp.Name = "pnExp";
			this.pnExp.Size = new System.Drawing.Size(264, 32);
			this.pnExp.TabIndex = 52;
			// 
			// btExpEpop
			// 
			this.btExpEpop.BackColor = System.Drawing.Color.LightSkyBlue;
			this.btExpEpop.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btExpEpop.Location = new System.Drawing.Point(8, 5);
			this.btExpEpop.Name = "btExpEpop";
			this.btExpEpop.Size = new System.Drawing.Size(248, 23);
			this.btExpEpop.TabIndex = 25;
			this.btExpEpop.Text = "3- Ajout dans le panier d\'e-POP";
			this.btExpEpop.Click += new System.EventHandler(this.btExpEpop_Click);
			// 
			// tbFicUmImport
			// 
			this.tbFicUmImport.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.tbFicUmImport.Enabled = false;
			this.tbFicUmImport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbFicUmImport.Location = new System.Drawing.Point(256, 72);
			this.tbFicUmImport.Name = "tbFicUmImport";
			this.tbFicUmImport.Size = new System.Drawing.Size(208, 20);
			this.tbFicUmImport.TabIndex = 53;
			this.tbFicUmImport.Text = "";
			// 
			// lbFicUmImport
			// 
			this.lbFicUmImport.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbFicUmImport.Location = new System.Drawing.Point(48, 72);
			this.lbFicUmImport.Name = "lbFicUmImport";
			this.lbFicUmImport.Size = new System.Drawing.Size(208, 16);
			this.lbFicUmImport.TabIndex = 54;
			this.lbFicUmImport.Text = "Fichier d\'information des UM (facultatif):";
			// 
			// btParcUmImport
			// 
			this.btParcUmImport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btParcUmImport.Image = ((System.Drawing.Image)(resources.GetObject("btParcUmImport.Image")));
			this.btParcUmImport.Location = new System.Drawing.Point(480, 72);
			this.btParcUmImport.Name = "btParcUmImport";
			this.btParcUmImport.Size = new System.Drawing.Size(24, 23);
			this.btParcUmImport.TabIndex = 55;
			this.btParcUmImport.Click += new System.EventHandler(this.btParcUmImport_Click);
			// 
			// btClear1
			// 
			this.btClear1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btClear1.Image = ((System.Drawing.Image)(resources.GetObject("btClear1.Image")));
			this.btClear1.Location = new System.Drawing.Point(512, 48);
			this.btClear1.Name = "btClear1";
			this.btClear1.Size = new System.Drawing.Size(24, 24);
			this.btClear1.TabIndex = 56;
			this.btClear1.Click += new System.EventHandler(this.btClear1_Click);
			// 
			// btClear2
			// 
			this.btClear2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btClear2.Image = ((System.Drawing.Image)(resources.GetObject("btClear2.Image")));
			this.btClear2.Location = new System.Drawing.Point(512, 72);
			this.btClear2.Name = "btClear2";
			this.btClear2.Size = new System.Drawing.Size(24, 24);
			this.btClear2.TabIndex = 57;
			this.btClear2.Click += new System.EventHandler(this.btClear2_Click);
			// 
			// btClear3
			// 
			this.btClear3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btClear3.Image = ((System.Drawing.Image)(resources.GetObject("btClear3.Image")));
			this.btClear3.Location = new System.Drawing.Point(512, 184);
			this.btClear3.Name = "btClear3";
			this.btClear3.Size = new System.Drawing.Size(24, 24);
			this.btClear3.TabIndex = 58;
			this.btClear3.Click += new System.EventHandler(this.btClear3_Click);
			// 
			// frTraitement
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(546, 315);
			this.Controls.Add(this.btClear3);
			this.Controls.Add(this.btClear2);
			this.Controls.Add(this.btClear1);
			this.Controls.Add(this.btParcUmImport);
			this.Controls.Add(this.lbFicUmImport);
			this.Controls.Add(this.tbFicUmImport);
			this.Controls.Add(this.pnExp);
			this.Controls.Add(this.pnTraitRsa);
			this.Controls.Add(this.pnTraitUm);
			this.Controls.Add(this.btAide);
			this.Controls.Add(this.btExp);
			this.Controls.Add(this.sbProg);
			this.Controls.Add(this.btRet);
			this.Controls.Add(this.lbPathFact);
			this.Controls.Add(this.lbPathRss);
			this.Controls.Add(this.btPathFact);
			this.Controls.Add(this.btPathRss);
			this.Controls.Add(this.ztPathFact);
			this.Controls.Add(this.ztPathRss);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mnNouvTrait;
			this.Name = "frTraitement";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load += new System.EventHandler(this.frTraitement_Load);
			((System.ComponentModel.ISupportInitialize)(this.sbEtape)).EndInit();
			this.pnTraitUm.ResumeLayout(false);
			this.pnTraitRsa.ResumeLayout(false);
			this.pnExp.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shares oFileDlg with btParcUmImport_Click, so title, folder and filter are set again on
		/// each call; Cancel returns String.Empty, which the callers treat as no choice.
		/// </summary>
		private string RenvoiFicFileDlg(string sLabel)
		{
			oFileDlg.Title = sLabel;
			oFileDlg.InitialDirectory = "C:\\";
			oFileDlg.Filter = "All Files (*.*)|*.*";
			if (oFileDlg.ShowDialog() == DialogResult.OK)
			{
				return oFileDlg.FileName;
			}
			else
			{
				return String.Empty;
			}
		}
		/// <summary>
		/// Offers to save a copy of sFicToSave under its own file name; with sType "ZIP" and
		/// sExtension "*.zip" the filter becomes "Fichier ZIP(*.zip)|*.zip|All Files (*.*)|*.*".
		/// Returns true only when a copy was made, replacing any existing target; Cancel shows a
		/// warning and returns false.
		/// </summary>
		private bool RenvoiFicSaveDlg(string sLabel, string sType, string sExtension, string sFicToSave)
		{
			FileInfo oInfoFic = new System.IO.FileInfo(sFicToSave);
			bool bFicSave = false;
			sfdSave.Title = sLabel;
			sfdSave.FileName = oInfoFic.Name;
			sfdSave.InitialDirectory = "C:\\";
			sfdSave.Filter = "Fichier " + sType + "(" + sExtension + ")|" + sExtension + "|All Files (*.*)|*.*";

			if (sfdSave.ShowDialog() == DialogResult.OK)
			{
				// The copy is refused, and false is returned, when the chosen target lies under
				// the application folder. The comparison is a plain case-sensitive prefix test on
				// the path.
				bFicSave = !sfdSave.FileName.StartsWith(this.OCnfTt.sDirApp);
				if (bFicSave)
				{
					System.IO.File.Copy(oInfoFic.FullName, sfdSave.FileName, true);
				}
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("L'enregistrement de ce fichier est obligatoire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return bFicSave;
		}

		/// <summary>
		/// The path is stored through the setter, then handed to RechParamFiness, and only after
		/// that is the title rebuilt from the ini values and bValidUm cleared, so step 1 runs a
		/// full pass for the new file.
		/// </summary>
		private void btPathRss_Click(object sender, System.EventArgs e)
		{
			string sFicIn = RenvoiFicFileDlg(lbPathRss.Text);
			try
			{

				if (sFicIn != "" && System.IO.File.Exists(sFicIn))
				{
					this.ztPathRss.Text = sFicIn;
					this.sFicRSSEnt = this.ztPathRss.Text;
					this.OEtapTt.RechParamFiness(this.ztPathRss.Text);
					this.Text = RecupParam();
					bValidUm = false;
				}
			}
			catch (Exception oExcept)
			{
				System.Windows.Forms.MessageBox.Show(oExcept.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Checks only that both strings are non-empty, not that the files exist; the message is
		/// shown here, so btLanct_Click only has to reset the status text.
		/// </summary>
		private bool VerifFicInterface(string sFicRSS, string sFicFact)
		{
			if (sFicRSS.Length == 0 || sFicFact.Length == 0)
			{
				System.Windows.Forms.MessageBox.Show("L'un des fichier n'est pas indiqué. Le traitement demandé ne peut être éxecuté!!", "Fichier RSS ou de facture absent", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the archive named by sFicExport, keeping its file name, into a folder the user
		/// picks. Every refusal or cancel is raised as an OException so that the single handler
		/// below resets the status text and shows the reason.
		/// </summary>
		private void btExp_Click(object sender, System.EventArgs e)
		{
			try
			{
				sbEtape.Text = "Exportation en cours ..";
				// bLancementVal is set only after Traitement completes without an exception, so
				// the export needs at least one successful launch. Changing the inputs afterwards
				// does not clear it.
				if (bLancementVal)
				{
					FileInfo oFicEnt = new FileInfo(sFicExport);
					fbdExp.Description = "Enregistrement du fichier d'export, indiquez le dossier où sauvagarder l'archive";
					if (fbdExp.ShowDialog(this) == DialogResult.Cancel)
					{
						throw new OException("Exportation annulée");
					}


					string sDirToSave = fbdExp.SelectedPath;
					 // The archive may not be written under the install folder; this is checked
					 // with the same prefix test used in RenvoiFicSaveDlg.
					 if (sDirToSave.StartsWith(this.OCnfTt.sDirApp))
					{
						throw new OException("Vous ne pouvez enregistrer le fichier d'export dans le dossier d'installation du logiciel");
					}
					// An archive of the same name is replaced only after the user answers Yes,
					// which is why the copy below passes overwrite as true.
					if (System.IO.File.Exists(sDirToSave + "\\" + oFicEnt.Name))
					{
						if (System.Windows.Forms.MessageBox.Show("Vous avez déjà un fichier d'export dans ce répertoire, voulez-vous le remplacer ?", "Export", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						{
							throw new OException("Exportation annulée");
						}
					}
					System.IO.File.Copy(oFicEnt.FullName, sDirToSave + "\\" + oFicEnt.Name, true);
					System.Windows.Forms.MessageBox.Show("L'export a réussi et le fichier ANO-RSA-RSFA a été enregistré sous le nom " + oFicEnt.Name + " dans " + sDirToSave, "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);

					sbEtape.Text = "Exportation terminée";
				}
				else
				{
					throw new OException("Vous ne pouvez faire d'export, il n'a pas été fait de traitement valide");
				}
			}
			catch (Exception oExcept)
			{
				sbEtape.Text = "Exportation annulée";
				System.Windows.Forms.MessageBox.Show("EXPORTATION " + Environment.NewLine + oExcept.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void btRet_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		/// <summary>
		/// Lancement de l'application ....
		/// </summary>
		/// 
		[STAThread]
		static void Main(string[] args)
		{
			// On fait une vérification, quant au lancement d'une instance donnée
			bool CreationInstance;
			// The named mutex allows only one running instance per session. It is released only
			// after Application.Run returns, that is, once the main form has closed.
			Mutex Instance = new Mutex(true, "UNE CHAINE QUELCONQUE ET UNIQUE D'AGRAF", out CreationInstance);

			// Si une manipulation appartenant à la même instance de 
			// l'application existe encore on continue, sinon c'est fini
			if (CreationInstance == true)
			{
				Application.Run(new frTraitement(args));
				Instance.ReleaseMutex();
			}
			else // Une application est déjà exécutée dans cette instance
			{
				// The second process shows this message and returns from Main without creating a
				// form.
				MessageBox.Show("Une instance de " + Application.ProductName + " est déjà lancée...", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Each Visualisation menu item passes a log key to LogClick, and the key is interpreted by
		/// OEtapTt.AfficheLog.
		/// </summary>
		private void mnCRGenrsap_Click(object sender, System.EventArgs e)
		{
			LogClick("LogGeneral");
		}

		private void mnErrFact_Click(object sender, System.EventArgs e)
		{
			LogClick("FicFactErr");
		}

		private void mnErrCouplage_Click(object sender, System.EventArgs e)
		{
			LogClick("FicMergeErr");
		}

		private void mnDiffGrp_Click(object sender, System.EventArgs e)
		{
			LogClick("FicRsaDiff");
		}

		/// <summary>
		/// The guard uses bImportValLog, not bLancementVal, so the logs can be opened as soon as
		/// step 1 has completed, before any launch.
		/// </summary>
		private void LogClick(string sVal)
		{
			if (bImportValLog)
			{
				this.OEtapTt.AfficheLog(sVal);
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("Aucun traitement lancé, les fichiers annexes ne sont pas encore générés");
			}
		}
		/// <summary>
		/// A separate TraitUM is built here only for AjoutConfigFmt; the form's own OTtUmCur is not
		/// touched. Cursor, title and text boxes are set only after every check has passed.
		/// </summary>
		private void frTraitement_Load(object sender, System.EventArgs e)
		{
			ETAPESTT.TraitUM oTrUmTest = new ETAPESTT.TraitUM();
			oTrUmTest.OCnfCur = this.OCnfTt;
			try
			{
				OCnfTt.VerifDossiers();
				oTrUmTest.AjoutConfigFmt();
				this.sSignature = this.OEtapTt.CalcCtlVersion();
				// The computed signature is checked first and also kept, because it is passed to
				// the processing step as sSgnAPP. If this or any other check fails, the form is
				// closed.
				this.OCnfTt.VerifSig(this.sSignature);
				this.Cursor = Cursors.Default;
				this.Text = RecupParam();
				this.InitFicEnt();
			}
			catch (Exception oExcept)
			{
				System.Windows.Forms.MessageBox.Show(oExcept.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.Close();
			}
		}

		/// <summary>
		/// The dialog is closed in finally, whether Initialise or ShowDialog threw.
		/// </summary>
		private void mnApropos_Click(object sender, System.EventArgs e)
		{
			configuration.Apropos oApp = new configuration.Apropos();
			try
			{
				oApp.OConf = this.OCnfTt;
				oApp.Initialise();
				oApp.ShowDialog(this);
			}
			catch (Exception oExcept)
			{
				System.Windows.Forms.MessageBox.Show("A Propos" + Environment.NewLine + oExcept.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				oApp.Close();
			}
		}

		/// <summary>
		/// Unlike the stay file, choosing a billing file leaves bValidUm alone, since step 1 reads
		/// only the stay and unit paths. The setter cannot throw here because existence was already
		/// checked.
		/// </summary>
		private void btPathFact_Click(object sender, System.EventArgs e)
		{
			string sFicIn = RenvoiFicFileDlg(this.lbPathFact.Text);
			if (sFicIn.Trim() != String.Empty && System.IO.File.Exists(sFicIn))
			{
				this.ztPathFact.Text = sFicIn;
				this.sFicRSFEnt = this.ztPathFact.Text;
			}
		}

		private void mnPeriode_Click(object sender, System.EventArgs e)
		{
			frPeriode oFrPer = new frPeriode();
			try
			{
				oFrPer.OCnfCur = OCnfTt;
				oFrPer.OGstCur = OGstTt;
				if (oFrPer.ShowDialog(this) == DialogResult.OK)
				{
					// Cleared even when the period is refused just below, so step 1 must run its
					// full pass again.
					bValidUm = false;
					// The period is checked after the dialog has already saved it, so a refused
					// period stays stored and only the title refresh is skipped.
					if (NomFicTt().EndsWith("2007.1") || NomFicTt().EndsWith("2007.2"))
						throw new OException("Le traitement ne peut se faire pour cette période");
					this.Text = RecupParam();
				}
			}
			catch (Exception oExcept)
			{
				System.Windows.Forms.MessageBox.Show("Définition de paramètres" + Environment.NewLine + oExcept.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				oFrPer.Close();
			}
		}

		private void btAide_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.MessageBox.Show("Pour effectuer l'export de vos fichiers : " + '\n' + "Transmettez votre fichier d'export dans le panier d'e-POP en cliquant sur [Ajout dans le panier d'e-POP]." +'\n' + " N'utilisez le bouton [Export] que dans le cas où vous ne disposez pas d'accès Internet.", "Aide à l'exportation", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void mnManuel_Click(object sender, System.EventArgs e)
		{
			OEtapTt.AfficheManuel();
		}

		/// <summary>
		/// Writes one key into section Param of the application ini, the same section that NomFicTt
		/// and RechParamPeriode read, so the new value is seen on their next call.
		/// </summary>
		public void ChangeParam(string sParam, string sValeur)
		{
			Ini.IniFile IniEcrit = new Ini.IniFile(this.OCnfTt.sFicIni);
			IniEcrit.IniWriteValue("Param", sParam, sValeur);
		}

		/// <summary>
		/// Fresh TraitUM and EtapTrait objects are built on every click, but they become OTtUmCur
		/// and OEtapTt only once the stay file has loaded; on any earlier stop the previous objects
		/// stay in place. lCptDefauts is reused for both CreaFicEpur results, and only its -1 value
		/// is tested.
		/// </summary>
		private void btTraitChoixUm_Click(object sender, System.EventArgs e)
		{
			ETAPESTT.TraitUM oTrUm = new ETAPESTT.TraitUM();
			ETAPESTT.EtapTrait oEtap = new ETAPESTT.EtapTrait();

			string sDirApp = this.OCnfTt.sDirApp;
			string sFicUmImport;
			string sFicRssRet;
			bool bTraitUmImport = true;
			long lCptDefauts = 0;
			// Cleared before any branch, so a pass that stops before RechEnTete keeps no header
			// from an earlier file.
			sEnTete = string.Empty;

			//LANCEMENT DE L'INTERFABCE dE CHOIX UM  OU raf

			try
			{
				// RechParamPeriode fails on an empty Periode or one starting with "T"; the throw
				// skips every branch, including the bValidUm check, and lands in the handler at
				// the end.
				if (!this.RechParamPeriode())
				{
					throw new OException("Période de traitement erronée, veuillez la modifier à partir du menu Paramètres" + Environment.NewLine);
				}
				// A full pass only runs while bValidUm is false. Choosing a new stay file, a new
				// unit file or a new period resets it, so any input change forces the folders to
				// be rebuilt; otherwise the existing units are only reopened for editing ("MOD").
				if (!this.bValidUm)
				{
					//INITIALISATION DES DOSSIERS
					this.OCnfTt.RefreshDossiers();
					//SUPPR CONTENU DES DOSSIERS LOG,WORKS, CFGS
					this.OCnfTt.DeleteDossiers();
					//VERIF DOSSIER TEMP
					if (System.IO.Directory.Exists(this.OCnfTt.sDirWks + "\\temp"))
					{
						// Only the files directly inside temp are removed, not subfolders; later
						// steps write logUM.txt and ium.res.txt there.
						string[] sFicPrec = System.IO.Directory.GetFiles(this.OCnfTt.sDirWks + "\\temp");
						foreach (string s in sFicPrec)
						{
							System.IO.File.Delete(s);
						}
					}
					else
					{
						System.IO.Directory.CreateDirectory(this.OCnfTt.sDirWks + "\\temp");
					}

					// NomFicTt returns "Finess.Annee.PeriodeTri", so index 0 is the FINESS, 1 the
					// year and 2 the period. The dots come from NomFicTt itself, so the split
					// always gives at least three parts, but an empty ini entry gives an empty
					// part.
					string[] sAnalyseNomFic = this.NomFicTt().Split('.');

					oTrUm.OCnfCur = this.OCnfTt;
					oEtap.OCnfCur = this.OCnfTt;
					oTrUm.sFiness = sAnalyseNomFic[0];
					oTrUm.sAnnee = sAnalyseNomFic[1];
					oTrUm.sPeriode = sAnalyseNomFic[2];
					oTrUm.Initialise();

					if (this.sFicRSSEnt != string.Empty)
					{
						//ATTENTION ici on fait une première passe de conversion, pour retrouver le FINESS de AM2010.
						//Un deuxième passage sera fait lors du traitément RSS afin de retrouver les bonnes infos
						sbEtape.Text = "Analyse du fichier d'entrée...";
						oTrUm.sFicSejEnt = this.sFicRSSEnt;
						sEnTete = oEtap.RechEnTete(this.sFicRSSEnt);
						string sFicSsEnTete = oEtap.CreaFicSsEnTete(this.sFicRSSEnt);
						// CreaFicEpur returns -1 on failure and hands back the converted file
						// through sFicRssRet. The header is read and stripped from the original
						// file before this conversion.
						lCptDefauts = oEtap.CreaFicEpur(sFicSsEnTete, out sFicRssRet, "RSS");
						oEtap.sEntete = sEnTete;
						if (File.Exists(sFicRssRet) && lCptDefauts != -1)
						{
							//ON conserve les infos de FINESS / ANNEE / PERIODE de AM2010 
							oEtap.RechParamFiness(sFicRssRet);
							this.sFicAny2Ansi = sFicRssRet;
							// sFicAny2Ansi keeps the converted stay file; the launch later passes
							// it as g_Rss and as the first argument of Traitement, while the
							// original path stays in OTtUmCur.sFicSejEnt.
							oTrUm.sFicSejUtl = this.sFicAny2Ansi;

							FileInfo oInfoFicIn = new System.IO.FileInfo(sFicRssRet);
							this.Cursor = Cursors.AppStarting;
							sbEtape.Text = "Vérification du mode de gestion des unités médicales";
							sbEtape.Text = "Analyse du(des) fichier(s) d'entrée";
							oTrUm.SupprTabTemp();

							// An empty sFicUMEnt means no unit file was given, and the units are
							// then built only from the stay file. Any failure in this import sets
							// bTraitUmImport to false, which skips the unit editing form below.
							if (this.sFicUMEnt != "") //MODE TT2 : LE FICHIER UM EST FOURNI
							{
								sbEtape.Text = "Importation des unités médicales ...";
								// Kept false while the import runs so the log menus stay closed;
								// it becomes true again only if TraitImportUm succeeds.
								this.bImportValLog = false;
								oTrUm.sFicUmEnt = this.sFicUMEnt;
								lCptDefauts = oEtap.CreaFicEpur(this.sFicUMEnt, out sFicUmImport, "UM");
								oTrUm.InitLogImportUm(OCnfTt.sDirLog, NomFicTt());
								// The existence test is made on the original unit file, not on the
								// converted sFicUmImport; the conversion result is judged by
								// lCptDefauts alone.
								if (File.Exists(this.sFicUMEnt) && lCptDefauts != -1)
								{
									if (oTrUm.TraitUmFic2Tab(string.Empty, sFicUmImport))
									{
										if (oTrUm.TraitImportUm(OCnfTt.sDirLog, NomFicTt()))
										{
											oTrUm.CreaTabDef("UM_TYP");
											oEtap.EcritIniAgraf();
											bImportValLog = true;
											// The import error log is shown through the guard that
											// was just set, then logUM.txt from the temp folder is
											// opened with the program associated with its
											// extension.
											this.LogClick("FicUMImportErr");
											Process.Start(OCnfTt.sDirWks + "\\temp\\logUM.txt");
										}
										else
										{
											System.Windows.Forms.MessageBox.Show("Le fichier d'UM que vous avez fourni n'est pas importable, veuillez vérifier son format dans le manuel d'utilisation", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
											bTraitUmImport = false;
										}
									}
									else
									{
										bTraitUmImport = false;
									}
								}
								else
								{
									System.Windows.Forms.MessageBox.Show("Le fichier d'importation des unités médicales n'existe pas ou n'est pas conforme, veuillez le modifier", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
									bTraitUmImport = false;
								}

							}

							// The stay file is loaded only once the unit import, if any, has
							// succeeded. Its first argument is the stay file and its second the
							// unit file, the reverse of the call used for the import.
							if (bTraitUmImport && oTrUm.TraitUmFic2Tab(oInfoFicIn.FullName, string.Empty))
							{
								//RECUPERE INFO DE PARAM
								this.Text = RecupParam();
								sbEtape.Text = "Traitement des unités médicales en cours...";
								oTrUm.CreaTableInter();
								// "MAJ" is the mode used for a freshly built unit set, while the
								// branch below reopens existing units with "MOD".
								UtilRecUM.frEnrgt oFrEnrgt = new UtilRecUM.frEnrgt("MAJ");
								oFrEnrgt.OCnfCur = this.OCnfTt;
								oFrEnrgt.OTraitCurr = oTrUm;
								oFrEnrgt.Initialise();
								oFrEnrgt.ShowDialog();
								// Step 1 counts as valid only if the user confirms in the editing
								// form. The working objects are kept even when the user cancels,
								// but bValidUm then stays false.
								this.bValidUm = oFrEnrgt.bResEnrgt;
								oFrEnrgt.Dispose();
								this.OEtapTt = oEtap;
								this.OTtUmCur = oTrUm;
								sbEtape.Text = "Traitement des unités médicales terminée...";
							}
						}
						else
						{
							System.Windows.Forms.MessageBox.Show("Le fichier d'entrée n'existe pas ou est vide, veuillez le modifier", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
					else
					{
						System.Windows.Forms.MessageBox.Show("Le fichier d'entrée n'est pas indiqué ou n'existe pas, veuillez le modifier", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
				{
					// Reached only when bValidUm is already true; the period was still checked
					// above, but the input files are not read again.
					UtilRecUM.frEnrgt oFrEnrgt = new UtilRecUM.frEnrgt("MOD");
					oFrEnrgt.OCnfCur = this.OCnfTt;
					oFrEnrgt.OTraitCurr = this.OTtUmCur;
					oFrEnrgt.Initialise();
					oFrEnrgt.ShowDialog();
					oFrEnrgt.Dispose();
				}
				// This check also runs after the "MOD" branch. If the user cancels there, bValidUm
				// stays true, so the export file and its signature are written again from the
				// current units.
				if (this.bValidUm)
				{
					OTtUmCur.CreaFicExpUm();
					OTtUmCur.CreaSignFicUm();
					bImportValLog = true;
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("Traitement des unités médicales interrompu", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					sbEtape.Text = "Traitement des unités médicales interrompu...";
				}
			}
			catch (Exception oExcept)
			{
				System.Windows.Forms.MessageBox.Show("UM" + Environment.NewLine + oExcept.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				sbEtape.Text = "Traitement des unités médicales interrompu...";
			}

			// Reset after both the normal path and the handler, because the full pass switches the
			// cursor to AppStarting.
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// The identifiers, the signature and then the file paths are copied onto OEtapTt; MajParam
		/// and Initialise run after the identifiers are set and before the paths. The stay and unit
		/// paths come from OTtUmCur, so they are the ones step 1 used, while the billing path comes
		/// from the form.
		/// </summary>
		private void btLanct_Click(object sender, System.EventArgs e)
		{
			// Reads the text boxes rather than the properties; the pickers, the clear buttons and
			// InitFicEnt keep the two in step.
			bool bFicRenseignes = this.VerifFicInterface(this.ztPathRss.Text, this.ztPathFact.Text);

			try
			{
				if (!bFicRenseignes)
				{
					sbEtape.Text = "Etapes de progression";
				}
				else
				{
					// Both conditions are required: bValidUm alone is not enough, the signature
					// written by CreaSignFicUm at the end of step 1 must still verify, so the unit
					// files cannot be changed between step 1 and launch.
					if (this.bValidUm && this.OTtUmCur.VerifSignFicUm())
					{
						// For example "F.2009.3" splits into "F", "2009" and "3".
						string[] sAnalyseNomFic = this.NomFicTt().Split('.');
						this.OEtapTt.OTraitCur = this.OTtUmCur;
						this.OEtapTt.sFINESS = sAnalyseNomFic[0];
						this.OEtapTt.sANNEE = sAnalyseNomFic[1];
						this.OEtapTt.sPERIODE = sAnalyseNomFic[2];
						this.OEtapTt.sSgnAPP = this.sSignature;
						this.OEtapTt.MajParam();
						this.OEtapTt.Initialise();
						this.OEtapTt.g_Rss = this.sFicAny2Ansi;
						this.OEtapTt.g_RssIni = this.sFicRSSIni;
						this.OEtapTt.g_Fact = this.sFicRSFEnt;
						this.OEtapTt.sFicRsfEnt = this.sFicRSFEnt;
						this.OEtapTt.sFicRssEnt = this.OTtUmCur.sFicSejEnt;
						this.OEtapTt.sFicRssUtl = this.OTtUmCur.sFicSejUtl;
						this.OEtapTt.sFicUmEnt = this.OTtUmCur.sFicUmEnt;
						this.Text = RecupParam();
						this.Cursor = Cursors.AppStarting;
						sbEtape.Text = "Traitement en cours. Veuillez patienter, cette étape peut durer quelques minutes";
						// The third argument is the unit result file in the temp folder that step
						// 1 emptied. sFicExp is read only after Traitement returns, so a throw
						// leaves sFicExport and bLancementVal as an earlier launch set them.
						this.OEtapTt.Traitement(this.sFicAny2Ansi, sFicRSFEnt, OCnfTt.sDirWks + "\\temp\\ium.res.txt");
						this.sFicExport = this.OEtapTt.sFicExp;
						bLancementVal = true;
						sbEtape.Text = "Traitement terminé !";
						System.Windows.Forms.MessageBox.Show("Traitement terminé !", "Fin de traitement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						// On failure the work folders are emptied here, so step 1 has to be run
						// again from scratch before another launch.
						System.Windows.Forms.MessageBox.Show("L'étape [1- Gestion des unités médicales] a été erronée, veuillez la refaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						OCnfTt.RefreshDossiers();
						OCnfTt.DeleteDossiers();
						bValidUm = false;
					}
				}
			}
			catch (Exception oExcept)
			{
				// This handler shows the full exception text, stack included, where the other
				// handlers show only Message.
				System.Windows.Forms.MessageBox.Show(oExcept.ToString(), "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				sbEtape.Text = "Traitement erroné";
			}
			finally
			{
				this.Cursor = Cursors.Default;
				// This runs in finally, so the general log is shown and OEtapTt is disposed even
				// when Traitement throws; OEtapTt is only replaced by a new instance when step 1
				// runs its full pass again.
				Util.Affiche(this.OEtapTt.g_LogGeneral);
				this.OEtapTt.Dispose();
			}
		}

		/// <summary>
		/// Finds the upload client's folder from the ini key RepEpop, using a fixed default folder
		/// when the key is empty or holds one listed path; if the executable is missing there, the
		/// user picks a folder, which must contain it. The folder is then saved, the archive path
		/// is written to the client's ini and the client is started.
		/// </summary>
		private void btExpEpop_Click(object sender, System.EventArgs e)
		{
			string sDir = string.Empty;
			try
			{
				sbEtape.Text = "Exportation en cours ...";
				if (bLancementVal)
				{
					FileInfo oFicEnt = new FileInfo(sFicExport);

					//récupération du réportoire d'e-pop
					if ((sDir = this.OGstTt.RenvoiVariableIni("RepEpop")) == string.Empty || this.OGstTt.RenvoiVariableIni("RepEpop") == @"C:\Program Files\POP-T2A\e-POP")
					{
						sDir = @"C:\Program Files\e-POP";
					}

					FileInfo oFicExe = new FileInfo(sDir + "\\e-POP.exe");
					if (!oFicExe.Exists)
					{
						System.Windows.Forms.MessageBox.Show("L'application e-POP ne se trouve pas dans le répertoire par défaut", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						fbdExp.Description = "Emplacement de l'application e-POP";
						fbdExp.ShowNewFolderButton = false;
						if (fbdExp.ShowDialog() == DialogResult.Cancel)
						{
							throw new OException("Exportation annulée");
						}
						sDir = fbdExp.SelectedPath;
						FileInfo oFicTest = new FileInfo(sDir + "\\e-POP.exe");
						if (!oFicTest.Exists)
						{
							throw new OException("Le répertoire e-POP ne se trouve pas dans le répertoire indiqué.");
						}
					}
					// Saved even when the default folder was used, so the next export starts from
					// it.
					this.OGstTt.EcritVariableIni("RepEpop", sDir);

					// The archive path is handed to the upload client through its own ini file, in
					// section "export", key "nomfic", which is written before the client is
					// started.
					Ini.IniFile IniEcrit = new Ini.IniFile(sDir + "\\epop.ini");
					IniEcrit.IniWriteValue("export", "nomfic", sFicExport);
					System.Diagnostics.Process.Start(sDir + "\\e-POP.exe");

					sbEtape.Text = "Exportation terminée";
				}
				else
				{
					throw new OException("Vous ne pouvez faire d'export, il n'a pas été fait de traitement valide avec ces paramètres.");
				}
			}
			catch (Exception oExcept)
			{
				sbEtape.Text = "Exportation annulée";
				System.Windows.Forms.MessageBox.Show("EXPORTATION" + Environment.NewLine + oExcept.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Does its own dialog setup instead of calling RenvoiFicFileDlg; any choice clears
		/// bValidUm so that step 1 imports the new unit file.
		/// </summary>
		private void btParcUmImport_Click(object sender, System.EventArgs e)
		{
			string sFicIn = "";
			oFileDlg.Title = this.lbFicUmImport.Text;
			oFileDlg.InitialDirectory = "C:\\";
			oFileDlg.Filter = "All files (*.*)|*.*";
			if (oFileDlg.ShowDialog() == DialogResult.OK)
			{
				sFicIn = oFileDlg.FileName;
			}
			if (sFicIn != "")
			{
				this.tbFicUmImport.Text = sFicIn;
				this.sFicUMEnt = this.tbFicUmImport.Text;
				bValidUm = false;
			}
		}

		/// <summary>
		/// Runs from the constructor, before Load; with no argument nothing is set and all paths
		/// stay empty. Example: the argument "ABC_123" searches the folder ABC_123 under the common
		/// application data folder and names "ABC" in messages. Errors go back to the constructor,
		/// and any path set before the failure stays set.
		/// </summary>
		public void RecupFicEnt(string[] Args)
		{			
			string sDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			string[] sFicEnt;
			string sPrgExterne = string.Empty;
			try
			{
				if (Args.Length > 0)
				{
					// Only the text before the first underscore is kept; it is used to name the
					// calling program in error messages.
					sPrgExterne = Args[0].Split('_')[0];

					// Args[0] names a folder under the common application data folder. That folder
					// must contain exactly one stay file and exactly one billing file; the unit
					// file is optional and is used only when there is exactly one.
					sFicEnt = Directory.GetFiles(sDataDir + "\\" + Args[0], "rss*.txt");
					if (sFicEnt.Length == 1)
					{
						this.sFicRSSEnt = sFicEnt[0];
					}
					else
					{
						throw new OException("Il existe zéro ou plusieurs fichiers de séjour dans le dossier généré par " + sPrgExterne +", veuillez en informer le support technique de l'QUATEVIA");
					}


					sFicEnt = Directory.GetFiles(sDataDir + "\\" + Args[0], "rsf*.txt");
					if (sFicEnt.Length == 1)
					{
						this.sFicRSFEnt = sFicEnt[0];
					}
					else
					{
						throw new OException("Il existe zéro ou plusieurs fichiers de facture dans le dossier généré par " + sPrgExterne + ", veuillez en informer le support technique de l'QUATEVIA");
					}
					
					sFicEnt = Directory.GetFiles(sDataDir + "\\" + Args[0], "um*.txt");
					if (sFicEnt.Length == 1)
					{
						this.sFicUMEnt = sFicEnt[0];
					}

				}
			}
			catch (Exception oExcept)
			{
				throw oExcept;
			}
			finally
			{
				sDataDir = null;
				sFicEnt = null;
				sPrgExterne = null;
			}
		}

		public void InitFicEnt()
		{
			this.ztPathRss.Text = this.sFicRSSEnt;
			this.ztPathFact.Text = this.sFicRSFEnt;
			this.tbFicUmImport.Text = this.sFicUMEnt;
		}

		public string RecupParam()
		{
			string sFiness = this.OGstTt.RenvoiVariableIni("Finess");
			string sPeriode = this.OGstTt.RenvoiVariableIni("Periode");
			// A stored period starting with "T" is treated as invalid: it is cleared in the ini
			// and left out of the title, matching RechParamPeriode.
			if (sPeriode.StartsWith("T"))
			{
				this.OGstTt.EcritVariableIni("Periode", string.Empty);
				sPeriode = string.Empty;
			}
			string sAnnee = this.OGstTt.RenvoiVariableIni("Annee");
			string sTitre = this.OCnfTt.RenvoiNomLogiciel() + " " + this.OCnfTt.RenvoiVersionLogiciel();
			// The FINESS, period and year are appended to the title only when all three are
			// non-empty, for example "name version  [F]  [P]  [A]".
			if (sFiness != "" && sPeriode != "" && sAnnee != "")
			{
				sTitre += "  [" + sFiness + "]  [" + sPeriode + "]  [" + sAnnee + "]";
			}
			return sTitre;
		}
		/// <summary>
		/// Reads key Periode from section Param of the ini file directly, while RecupParam goes
		/// through OGstTt; both treat an empty value or one starting with "T" as no valid period.
		/// </summary>
		private bool RechParamPeriode()
		{
			Ini.IniFile IniLue = new Ini.IniFile(this.OCnfTt.sFicIni);
			bool bRes = true;
			if (IniLue.IniReadValue("Param", "Periode") == "" || IniLue.IniReadValue("Param", "Periode").StartsWith("T"))
				bRes = false;
			return bRes;
		}
		/// <summary>
		/// Uses key PeriodeTri, where RechParamPeriode reads Periode. Example: Finess "F", Annee
		/// "2008", PeriodeTri "4" give "F.2008.4"; an empty key still leaves its dot, as in "F..4".
		/// </summary>
		private string NomFicTt()
		{
			Ini.IniFile IniLue = new Ini.IniFile(this.OCnfTt.sFicIni);
			string sFiness = IniLue.IniReadValue("Param", "Finess");
			string sPeriode = IniLue.IniReadValue("Param", "PeriodeTri");
			string sAnnee = IniLue.IniReadValue("Param", "Annee");
			return sFiness + "." + sAnnee + "." + sPeriode;
		}

		private void mnContFact_Click(object sender, System.EventArgs e)
		{
			LogClick("FicCtlRsf");
		}

		private void mniValo_Click(object sender, System.EventArgs e)
		{
			LogClick("FicValRsfErr");
		}

		private void mniDblSej_Click(object sender, System.EventArgs e)
		{
			LogClick("FicDblErr");
		}

		/// <summary>
		/// Clearing the stay path leaves bValidUm unchanged, unlike clearing the unit path; the
		/// launch still refuses an empty stay box through VerifFicInterface.
		/// </summary>
		private void btClear1_Click(object sender, System.EventArgs e)
		{
			this.ztPathRss.Text = string.Empty;
			this.sFicRSSEnt = string.Empty;
		}

		private void btClear2_Click(object sender, System.EventArgs e)
		{
			this.tbFicUmImport.Text = string.Empty;
			this.sFicUMEnt = string.Empty;
			bValidUm = false;
		}

		/// <summary>
		/// With the billing path cleared, the launch stops at VerifFicInterface until a new file is
		/// chosen.
		/// </summary>
		private void btClear3_Click(object sender, System.EventArgs e)
		{
			this.ztPathFact.Text = string.Empty;
			this.sFicRSFEnt = string.Empty;
		}
	}
}
