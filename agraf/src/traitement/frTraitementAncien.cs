/*
 * Windows Forms main window that drives a three-step workflow over an input file of grouped RSS,
 * an optional file of unit data and a bill file. Step 1 (btTraitChoixUm_Click) cleans and
 * reformats the input file, optionally imports units and asks the user to confirm them. Step 2
 * (btLanct_Click) then runs the EtapTrait chain: Genrsap, bills, merge, copy, backup and zip. Step
 * 3 (btExpEpop_Click or btExp_Click) exports the zip. The steps share form fields: bValidUm gates
 * step 2, bLancementVal gates export and most log menus, and sFicAny2Ansi and sFicRSSIni carry
 * paths from step 1 to step 2.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualBasic;

namespace Traitement
{
	public class frTraitement : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set to true only when btLanct_Click reaches a successful CreaZip, and nothing in this
		/// form sets it back to false. Both export buttons and LogClick test it.
		/// </summary>
		private bool bLancementVal;
		/// <summary>
		/// Set to true after a successful unit import in step 1 and cleared at the start of each
		/// import attempt, so the log menus work before step 2 has run.
		/// </summary>
		private bool bImportValLog;
        /// <summary>
        /// Directory of the running executable, used as the base for inimagic.ini and
        /// wks\temp\rss.txt.
        /// </summary>
        private string sPathApp;
		/// <summary>
		/// Header line read from the cleaned input file by RechEnTete; CreaFicDefEntete puts it
		/// back onto the transformed file.
		/// </summary>
		private string sEnTete;
		/// <summary>
		/// True once the user has confirmed the units in frEnrgt during step 1. Choosing a new
		/// input file, a new unit file or a new period resets it, which forces step 1 to run again
		/// before btLanct_Click accepts step 2.
		/// </summary>
		private bool bValidUm;
		/// <summary>
		/// Path returned by CreaFicDefEntete in step 1 and passed to AppelGenrsap and g_Rss in step
		/// 2. It stays empty until step 1 gets that far.
		/// </summary>
		private string sFicAny2Ansi;
		/// <summary>
		/// Cleaned copy of the input file produced by CreaFicEpur, handed to step 2 as g_RssIni.
		/// </summary>
		private string sFicRSSIni;

		MenuItem mnVisu;
        TextBox ztPathRss;
        Button btPathRss;
        Label lbPathRss;
        MainMenu mnNouvTrait;
        Button btRet;
        OpenFileDialog oFileDlg;
        StatusBar sbProg;
        StatusBarPanel sbEtape;
        Button btExp;
        MenuItem mnAide;
        MenuItem mnApropos;
        TextBox ztPathFact;
	    Button btPathFact;
	    Label lbPathFact;
        MenuItem mnCRGenrsap;
        MenuItem mnErrFact;
        MenuItem mnErrCouplage;
        MenuItem mnParam;
	    MenuItem mnPeriode;
        Button btAide;
        MenuItem mnManuel;
        MenuItem mnDiffGrp;
	    Panel pnTraitUm;
	    Button btTraitChoixUm;
	    Panel pnTraitRsa;
	    Button btLanct;
	    Panel pnExp;
	    Button btExpEpop;
	    MenuItem mniUM;
	    TextBox tbFicUmImport;
	    Label lbFicUmImport;
	    Button btParcUmImport;
	    MenuItem mnImpUm;
	    private AxXceedZipLib.AxXceedZip axXceedZip1;
	    MenuItem mnContFact;
	    /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frTraitement()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			bLancementVal    = false;
			// Directory part of the executable path, e.g. C:\Prog\agraf.exe gives C:\Prog.
			sPathApp         = new FileInfo(Application.ExecutablePath).DirectoryName;
			bValidUm         = false;
			sFicAny2Ansi     = "";
			sFicRSSIni       = "";
			sEnTete          = "";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frTraitement));
            this.mnNouvTrait = new System.Windows.Forms.MainMenu();
			this.mnVisu = new System.Windows.Forms.MenuItem();
            this.mnCRGenrsap = new System.Windows.Forms.MenuItem();
            this.mnDiffGrp = new System.Windows.Forms.MenuItem();
            this.mnErrFact = new System.Windows.Forms.MenuItem();
            this.mnErrCouplage = new System.Windows.Forms.MenuItem();
            this.mniUM = new System.Windows.Forms.MenuItem();
            this.mnImpUm = new System.Windows.Forms.MenuItem();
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
            this.axXceedZip1 = new AxXceedZipLib.AxXceedZip();
            this.mnContFact = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.sbEtape)).BeginInit();
            this.pnTraitUm.SuspendLayout();
            this.pnTraitRsa.SuspendLayout();
            this.pnExp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axXceedZip1)).BeginInit();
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
            this.mnDiffGrp,
            this.mnContFact,
            this.mnErrFact,
            this.mnErrCouplage,
            this.mniUM,
            this.mnImpUm});
            this.mnVisu.Text = "Visualisation";
            // 
            // mnCRGenrsap
            // 
            this.mnCRGenrsap.Index = 0;
            this.mnCRGenrsap.Text = "Compte-rendu Genrsap";
            this.mnCRGenrsap.Click += new System.EventHandler(this.mnCRGenrsap_Click);
            // 
            // mnDiffGrp
            // 
            this.mnDiffGrp.Index = 1;
            this.mnDiffGrp.Text = "Différence de groupage";
            this.mnDiffGrp.Click += new System.EventHandler(this.mnDiffGrp_Click);
            // 
            // mnErrFact
            // 
            this.mnErrFact.Index = 3;
            this.mnErrFact.Text = "Erreur sur factures";
            this.mnErrFact.Click += new System.EventHandler(this.mnErrFact_Click);
            // 
            // mnErrCouplage
            // 
            this.mnErrCouplage.Index = 4;
            this.mnErrCouplage.Text = "Erreur de couplage";
            this.mnErrCouplage.Click += new System.EventHandler(this.mnErrCouplage_Click);
            // 
            // mniUM
            // 
            this.mniUM.Index = 5;
            this.mniUM.Text = "Rapport d\'anonymisation du fichier d\'information des UM";
            this.mniUM.Click += new System.EventHandler(this.mniUM_Click);
            // 
            // mnImpUm
            // 
            this.mnImpUm.Index = 6;
            this.mnImpUm.Text = "Rapport de l\'importation du fichier d\'information des UM";
            this.mnImpUm.Click += new System.EventHandler(this.mnImpUm_Click);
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
            this.ztPathRss.Location = new System.Drawing.Point(16, 48);
            this.ztPathRss.Name = "ztPathRss";
            this.ztPathRss.Size = new System.Drawing.Size(416, 20);
            this.ztPathRss.TabIndex = 0;
            this.ztPathRss.Text = "";
            // 
            // ztPathFact
            // 
            this.ztPathFact.Location = new System.Drawing.Point(16, 184);
            this.ztPathFact.Name = "ztPathFact";
            this.ztPathFact.Size = new System.Drawing.Size(416, 20);
            this.ztPathFact.TabIndex = 2;
            this.ztPathFact.Text = "";
            // 
            // btPathRss
            // 
            this.btPathRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btPathRss.Location = new System.Drawing.Point(448, 48);
            this.btPathRss.Name = "btPathRss";
            this.btPathRss.Size = new System.Drawing.Size(24, 23);
            this.btPathRss.TabIndex = 1;
            this.btPathRss.Text = "...";
            this.btPathRss.Click += new System.EventHandler(this.btPathRss_Click);
            // 
            // btPathFact
            // 
            this.btPathFact.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btPathFact.Location = new System.Drawing.Point(446, 184);
            this.btPathFact.Name = "btPathFact";
            this.btPathFact.Size = new System.Drawing.Size(24, 23);
            this.btPathFact.TabIndex = 3;
            this.btPathFact.Text = "...";
            this.btPathFact.Click += new System.EventHandler(this.btPathFact_Click);
            // 
            // lbPathRss
            // 
            this.lbPathRss.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbPathRss.Location = new System.Drawing.Point(16, 16);
            this.lbPathRss.Name = "lbPathRss";
            this.lbPathRss.Size = new System.Drawing.Size(344, 24);
            this.lbPathRss.TabIndex = 6;
            this.lbPathRss.Text = "Nom du fichier de RSS groupé :";
            // 
            // lbPathFact
            // 
            this.lbPathFact.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbPathFact.Location = new System.Drawing.Point(16, 160);
            this.lbPathFact.Name = "lbPathFact";
            this.lbPathFact.Size = new System.Drawing.Size(344, 23);
            this.lbPathFact.TabIndex = 7;
            this.lbPathFact.Text = "Nom du fichier de facturation :";
            // 
            // btRet
            // 
            this.btRet.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btRet.Location = new System.Drawing.Point(376, 224);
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
            this.sbProg.Location = new System.Drawing.Point(0, 301);
            this.sbProg.Name = "sbProg";
            this.sbProg.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbEtape});
            this.sbProg.ShowPanels = true;
            this.sbProg.Size = new System.Drawing.Size(490, 22);
            this.sbProg.TabIndex = 11;
            // 
            // sbEtape
            // 
            this.sbEtape.Text = "Etapes de progression";
            this.sbEtape.Width = 582;
            // 
            // btExp
            // 
            this.btExp.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btExp.Location = new System.Drawing.Point(193, 224);
            this.btExp.Name = "btExp";
            this.btExp.Size = new System.Drawing.Size(96, 24);
            this.btExp.TabIndex = 13;
            this.btExp.Text = "Export";
            this.btExp.Click += new System.EventHandler(this.btExp_Click);
            // 
            // btAide
            // 
            this.btAide.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btAide.Image = ((System.Drawing.Image)(resources.GetObject("btAide.Image")));
            this.btAide.Location = new System.Drawing.Point(296, 224);
            this.btAide.Name = "btAide";
            this.btAide.Size = new System.Drawing.Size(40, 24);
            this.btAide.TabIndex = 17;
            this.btAide.Click += new System.EventHandler(this.btAide_Click);
            // 
            // pnTraitUm
            // 
            this.pnTraitUm.BackColor = System.Drawing.Color.DodgerBlue;
            this.pnTraitUm.Controls.Add(this.btTraitChoixUm);
            this.pnTraitUm.Location = new System.Drawing.Point(104, 104);
            this.pnTraitUm.Name = "pnTraitUm";
            this.pnTraitUm.Size = new System.Drawing.Size(264, 32);
            this.pnTraitUm.TabIndex = 50;
            // 
            // btTraitChoixUm
            // 
            this.btTraitChoixUm.BackColor = System.Drawing.Color.LightSkyBlue;
            this.btTraitChoixUm.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            this.pnTraitRsa.Location = new System.Drawing.Point(16, 216);
            this.pnTraitRsa.Name = "pnTraitRsa";
            this.pnTraitRsa.Size = new System.Drawing.Size(144, 32);
            this.pnTraitRsa.TabIndex = 51;
            // 
            // btLanct
            // 
            this.btLanct.BackColor = System.Drawing.Color.LightSkyBlue;
            this.btLanct.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            this.pnExp.Location = new System.Drawing.Point(112, 256);
            this.pnExp.Name = "pnExp";
            this.pnExp.Size = new System.Drawing.Size(264, 32);
            this.pnExp.TabIndex = 52;
            // 
            // btExpEpop
            // 
            this.btExpEpop.BackColor = System.Drawing.Color.LightSkyBlue;
            this.btExpEpop.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btExpEpop.Location = new System.Drawing.Point(8, 5);
            this.btExpEpop.Name = "btExpEpop";
            this.btExpEpop.Size = new System.Drawing.Size(248, 23);
            this.btExpEpop.TabIndex = 25;
            this.btExpEpop.Text = "3- Ajout dans le panier d\'e-POP";
            this.btExpEpop.Click += new System.EventHandler(this.btExpEpop_Click);
            // 
            // tbFicUmImport
            // 
            this.tbFicUmImport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tbFicUmImport.Location = new System.Drawing.Point(224, 72);
            this.tbFicUmImport.Name = "tbFicUmImport";
            this.tbFicUmImport.Size = new System.Drawing.Size(208, 20);
            this.tbFicUmImport.TabIndex = 53;
            this.tbFicUmImport.Text = "";
            // 
            // lbFicUmImport
            // 
            this.lbFicUmImport.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbFicUmImport.Location = new System.Drawing.Point(16, 72);
            this.lbFicUmImport.Name = "lbFicUmImport";
            this.lbFicUmImport.Size = new System.Drawing.Size(208, 16);
            this.lbFicUmImport.TabIndex = 54;
            this.lbFicUmImport.Text = "Fichier d\'information des UM (facultatif):";
            // 
            // btParcUmImport
            // 
            this.btParcUmImport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btParcUmImport.Location = new System.Drawing.Point(448, 72);
            this.btParcUmImport.Name = "btParcUmImport";
            this.btParcUmImport.Size = new System.Drawing.Size(24, 23);
            this.btParcUmImport.TabIndex = 55;
            this.btParcUmImport.Text = "...";
            this.btParcUmImport.Click += new System.EventHandler(this.btParcUmImport_Click);
            // 
            // axXceedZip1
            // 
            this.axXceedZip1.Enabled = true;
            this.axXceedZip1.Location = new System.Drawing.Point(448, 8);
            this.axXceedZip1.Name = "axXceedZip1";
            this.axXceedZip1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axXceedZip1.OcxState")));
            this.axXceedZip1.Size = new System.Drawing.Size(32, 32);
            this.axXceedZip1.TabIndex = 56;
            // 
            // mnContFact
            // 
            this.mnContFact.Index = 2;
            this.mnContFact.Text = "Rapport de contrôles sur factures";
            this.mnContFact.Click += new System.EventHandler(this.mnContFact_Click);
            // 
            // frTraitement
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.LightSkyBlue;
            this.ClientSize = new System.Drawing.Size(490, 323);
            this.Controls.Add(this.axXceedZip1);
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
            this.Closed += new System.EventHandler(this.frTraitement_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.sbEtape)).EndInit();
            this.pnTraitUm.ResumeLayout(false);
            this.pnTraitRsa.ResumeLayout(false);
            this.pnExp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axXceedZip1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        private void btPathRss_Click(object sender, System.EventArgs e)
        {
            string sVal = "";

            oFileDlg.Title = lbPathRss.Text;
            oFileDlg.InitialDirectory = @"C:\";
            oFileDlg.Filter = "All files (*.*)|*.*";

            if (oFileDlg.ShowDialog() == DialogResult.OK)
            {
                sVal = oFileDlg.FileName;
            }

            // Cancelling the dialog leaves sVal empty, so the current path and bValidUm are kept.
            if (sVal != "")
            {
                ztPathRss.Text = sVal;
				// A new input file invalidates any earlier unit confirmation.
				bValidUm = false;
            }
        }

        /// <summary>
        /// Vérifier la conformité des fichiers d'entrée
        /// </summary>
        private bool VerifFicInterface(string sFicRSS, string sFicFact)
        {
            // Only tests that both strings are non-empty; nothing here checks that the files
            // exist.
            if (sFicRSS.Length == 0 || sFicFact.Length == 0)
            {
                MessageBox.Show("L'un des fichier n'est pas indiqué. Le traitement demandé ne peut être éxecuté!!",
                    "Fichier RSS ou de facture absent", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            else
                return true;
        }


        private void btExp_Click(object sender, System.EventArgs e)
        {
			ETAPESTT.EtapTrait oEtapes  = new ETAPESTT.EtapTrait();
			Export.Explorateur oExplo    = new Traitement.Export.Explorateur();
			string sAction;
			string sNomDir;

			// Export is refused until step 2 has completed successfully at least once in this
			// session.
			if (bLancementVal)
			{
				sbEtape.Text = "Vérification de l'intégrité du fichier export ...";
				// If VerifExport fails, only the status text is left and nothing else is shown
				// here.
				if (oEtapes.VerifExport())
				{
					sbEtape.Text = "Vérification de l'intégrité réussie..";
					// The dialog result is compared by its enum name, so only "OK" and "Cancel"
					// lead to an action.
					sAction = oExplo.ShowDialog().ToString();
					if (sAction == "OK")
					{
						sNomDir = (oExplo.sGetChemin() + @"\");
						sNomDir = sNomDir.Substring(0, sNomDir.LastIndexOf(@"\"));
						if (oEtapes.isThePathCorrect(sNomDir))
						{
							// When an export already exists and the user answers No, the method
							// returns before anything is copied.
							if (oEtapes.ExistExp(sNomDir) &&
								MessageBox.Show("Vous avez déjà un fichier d'export dans ce répertoire, voulez-vous le remplacer ?", "Export", MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
							{
								return;
							}
							if (oEtapes.CopieFicExp(sNomDir))
							{
								MessageBox.Show("L'export a réussi et le fichier ANO-RSA-RSFA a été enregistré sous le nom "
									+ oEtapes.RecupNomFicTt().ToString() + " dans " + sNomDir, "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
							}
						}
						return;
					}
					if (sAction == "Cancel")
					{
						oExplo.Hide();
						return;
					}
				}
			}
			else
			{
				MessageBox.Show("Voux ne pouvez faire d'export, il n'a pas été fait de traitement valide",
					"Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void btRet_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		[STAThread]
		static void Main() 
		{
			bool bIsNewInstance;

			// The mutex is created already owned; bIsNewInstance comes back false when another
			// process already holds a mutex with this name, so only one window runs per machine
			// session.
			System.Threading.Mutex mutex = new System.Threading.Mutex(true,"UNE CHAINE QUELCONQUE ET UNIQUE D'AGRAF", out bIsNewInstance);
			
			if (bIsNewInstance) 
			{
				Application.Run(new frTraitement());
				// Released only after the form's message loop ends, so a second launch is refused
				// for the whole life of the first.
				mutex.ReleaseMutex();
			} 
			else 
			{
                MessageBox.Show("Une instance de " + Application.ProductName + " est déjà lancée...","Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}

		private void mnCRGenrsap_Click(object sender, System.EventArgs e)
		{
            LogClick("LogGenrsap");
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
        /// Shared by the log menu items: each one passes the key of the log to open, and this
        /// method opens it only when step 2 or a unit import has succeeded.
        /// </summary>
        private void LogClick(string sVal)
        {
            if (bLancementVal || bImportValLog)
            {
                ETAPESTT.EtapTrait oEtapes = new ETAPESTT.EtapTrait();
                oEtapes.AfficheLog(sVal);
            }
            else
            {
                MessageBox.Show("Aucun traitement lancé, les fichiers annexes ne sont pas encore générés");
            }
        }

		private void frTraitement_Load(object sender, System.EventArgs e)
		{
			ETAPESTT.EtapTrait oEtapes = new ETAPESTT.EtapTrait();
			ETAPESTT.TraitUM oTraitUM   = new ETAPESTT.TraitUM();

            // When the configuration check fails, the application exits and the return skips the
            // setup below.
            if (!oEtapes.VerifConfig())
            {
                Application.Exit();
                return;
            }

            oTraitUM.AjoutConfigFmt();

			// The window title shows the parameters from RecupParam; other handlers refresh it
			// after the period changes.
			this.Text = oEtapes.RecupParam();
		}

		private void mnApropos_Click(object sender, System.EventArgs e)
		{
			Apropos.Apropos frmApropos = new Apropos.Apropos();
			frmApropos.ShowDialog(this);
		}

		//Bouton. :  Appel de l'explorateur fichier de facture
		private void btPathFact_Click(object sender, System.EventArgs e)
		{
			oFileDlg.Title = lbPathFact.Text;
			oFileDlg.InitialDirectory = @"C:\";
			oFileDlg.Filter = "All files (*.*)|*.*";

			// Unlike btPathRss_Click, this leaves bValidUm unchanged; step 1 reads only the input
			// and unit files.
			if (oFileDlg.ShowDialog() == DialogResult.OK)
			{
				ztPathFact.Text = oFileDlg.FileName;
			}
		}

		private void mnPeriode_Click(object sender, System.EventArgs e)
		{
			ETAPESTT.EtapTrait oEtapes = new ETAPESTT.EtapTrait();
			frPeriode frmPeriode = new frPeriode();
			// After a new period is accepted, the title is refreshed and the unit confirmation is
			// reset, so step 1 must be redone.
			if(frmPeriode.ShowDialog()== DialogResult.OK)
			{
				this.Text = oEtapes.RecupParam();
				bValidUm = false;
			}
		}

		private void btAide_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Pour effectuer l'export de vos fichiers : "
				+ '\n'+ "Transmettez votre fichier d'export dans le panier d'e-POP en cliquant sur [Ajout dans le panier d'e-POP]."
				+ '\n' + " N'utilisez le bouton [Export] que dans le cas où vous ne disposez pas d'accès Internet."
				,"Aide à l'exportation",MessageBoxButtons.OK,MessageBoxIcon.Information);
		}

		private void mnManuel_Click(object sender, System.EventArgs e)
		{
			ETAPESTT.EtapTrait oEtapes = new ETAPESTT.EtapTrait();
			oEtapes.AfficheManuel();
		}

		public void ChangeParam(string sParam, string sValeur)
		{
			// Writes the value under the Param section of inimagic.ini, next to the executable.
			Ini.IniFile myini = new Ini.IniFile(sPathApp + @"\inimagic.ini");
			myini.IniWriteValue("Param",sParam,sValeur);
		}

		private void btTraitChoixUm_Click(object sender, System.EventArgs e)
		{
			ETAPESTT.TraitUM oTraitUM        = new ETAPESTT.TraitUM();
			ETAPESTT.EtapTrait oEtapes = new ETAPESTT.EtapTrait();
			string sPathRechConfig     = oEtapes.sAppPath;
			FileTransformer.OutilsTransformation myOutils;  
			myOutils = new FileTransformer.OutilsTransformation(sPathRechConfig);
			int iNbG;
			int iNbEnreg;
			int iNbOk;
			int iNbEr;
			long lCptDefauts = 0;
			string sFicEnt        = "";
			string sFicSsEnTete    = "";
			bool bTrtImp          = true;
			string sFicImp;

            //Interro sur la période
            while (oEtapes.RechParamPeriode() == false)
            {
                frPeriode frmPeriode = new frPeriode();
                frmPeriode.ShowDialog();
            }

            //Fin de l'interro sur la période

			//Le traitement proprement dit
			if (bValidUm == false)
			{
				// Only reached when the units are not yet confirmed; the "UM" working folders are
				// prepared before the input file is read.
				oEtapes.iniDossierTot("UM");
				if (ztPathRss.Text != "" && File.Exists(ztPathRss.Text))
				{
					// Formatage du fichier entrant et le nom de son copié en sFicEnt
					sbEtape.Text = "Analyse du fichier d'entrée...";
					// CreaFicEpur writes a cleaned copy, returns its path in sFicEnt and returns
					// -1 on failure; that value is tested below, after the transformation step.
					lCptDefauts = oEtapes.CreaFicEpur(ztPathRss.Text, out sFicEnt, "RSS");
					FileInfo myInfoEnt = new FileInfo(sFicEnt);

					//Traitement RSS - Vérification de la structure et les séparateurs
					sFicRSSIni = sFicEnt;
					sEnTete = oEtapes.RechEnTete(sFicEnt);
					// The header is kept in sEnTete, and the copy without it is the one
					// transformed by RSS.fmt.
					sFicSsEnTete = oEtapes.CreaFicSsEnTete(sFicEnt);

					myOutils.bInitialiseTransformations(oTraitUM.sDirFmt + @"\RSS.fmt");
					// The output rss.rtt0.txt goes to the directory of the cleaned file. The
					// temporary header-less copy is then deleted.
					myOutils.bTransformeFichier(sFicSsEnTete, myInfoEnt.DirectoryName + @"\" + "rss.rtt0.txt", out iNbG, out iNbOk, out iNbEnreg, out iNbEr);
					File.Delete(sFicSsEnTete);
					// Copies the transformation log to the application directory, overwriting any
					// earlier copy.
					File.Copy(oEtapes.sDirLog + @"\Log.txt", oEtapes.sAppPath + @"\Log.txt", true);

					//Si c'est ok, on fait le retraitement, si c'est pas ok, on ne fait rien
					if (File.Exists(sFicEnt) && lCptDefauts != -1)
					{
						oEtapes.RechParamFiness(sFicEnt);
						// Adds the saved header back onto rss.rtt0.txt; the resulting path is what
						// step 2 uses.
						sFicAny2Ansi = oEtapes.CreaFicDefEntete(myInfoEnt.DirectoryName, "rss.rtt0.txt", sEnTete);
						FileInfo myInfo2 = new FileInfo(sFicAny2Ansi);
						// The busy cursor is set only on this path, and the end of the method
						// restores it in every case.
						this.Cursor = Cursors.AppStarting;
						sbEtape.Text = "Vérification du mode de gestion des unités médicales";
						sbEtape.Text = "Analyse du(des) fichier(s) d'entrée";

						//On supprime les tables temporaires pour enlever le risque d'inconsistance si on a déjà fait un traitement
						oTraitUM.SupprTabTemp();

						//Import des UM, s'il est actif
						if (tbFicUmImport.Text.Trim() != "")
						{
							// The unit import is optional: with a blank field, bTrtImp stays true
							// and the loading below runs directly.
							sbEtape.Text = "Importation des unités médicales ...";
							bImportValLog = false;
							lCptDefauts = oEtapes.CreaFicEpur(tbFicUmImport.Text, out sFicImp, "UM");
							oTraitUM.InitLogImportUm(oEtapes.sDirLog, oEtapes.NomFicTt());

							//Tester la structure du fichier modifiable des U.M.
							if (File.Exists(tbFicUmImport.Text) && lCptDefauts != -1)
							{
								// The argument position picks the file: here the imported unit
								// file goes second, while the load below passes the main file
								// first.
								if (oTraitUM.TraitUmFic2Tab("", sFicImp))
								{
									if (oTraitUM.TraitImportUm(oEtapes.sDirLog, oEtapes.NomFicTt()))
									{
										// After a successful import, UM_TYP is built, the ini file
										// is updated and the import log is shown at once.
										oTraitUM.CreaTabDef("UM_TYP");
										oEtapes.EcritIniAgraf("inimagic.ini", "");
										bImportValLog = true;
										LogClick("FicUMImportLog");
									}
									else
									{
										MessageBox.Show("Le fichier d'UM que vous avez fourni n'est pas importable, veuillez vérifier son format dans le manuel d'utilisation", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
										// Clearing bTrtImp skips loading and confirmation, so
										// bValidUm stays false and the interruption warning
										// follows.
										bTrtImp = false;
									}
								}
								else
								{
									bTrtImp = false;
								}
							}
							else
							{
								MessageBox.Show("Le fichier d'importation des unités médicales n'existe pas ou n'est pas conforme, veuillez le modifier", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
								bTrtImp = false;
							}
						}

						//Copier et charger le fichier UMSsEnTete dans wks\temp\umssentete.txt
						if (bTrtImp && oTraitUM.TraitUmFic2Tab(myInfo2.FullName, ""))
						{
							// Title refreshed because loading may have changed the parameters
							// RecupParam reports.
							this.Text = oEtapes.RecupParam();
							sbEtape.Text = "Traitement des unités médicales en cours...";
							oTraitUM.CreaTableInter();

							//Interface de sélection des UM à importer, si une au moins UM inconnue trouvée
							ETAPESTT.frEnrgt frmEnrgt = new ETAPESTT.frEnrgt("MAJ");
							frmEnrgt.ShowDialog();
							bValidUm = frmEnrgt.bResEnrgt;
							sbEtape.Text = "Traitement des unités médicales terminée...";
						}
					}
					else
					{
						MessageBox.Show("Le fichier d'entrée n'existe pas ou est vide, veuillez le modifier", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
				{
					MessageBox.Show("Le fichier d'entrée n'est pas indiqué ou n'existe pas, veuillez le modifier", "Information",
								MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
				//Concernant les UM Modifiées
			else
			{
				//Interface de sélection des UM à importer, si une au moins UM inconnue trouvée
				ETAPESTT.frEnrgt frmEnrgt = new ETAPESTT.frEnrgt("MOD");
				// With units already confirmed, the dialog opens in "MOD" mode and its result is
				// ignored, so bValidUm stays true.
				frmEnrgt.ShowDialog();
			}

			//Création du fichier modifiable des U.M. après l'appel à genrsap, sinon il va l'effacer.
			//et controle de présence du champ indiquant la validité des UMs
			if (bValidUm == true)
			{
				// The export file and signature for the units are written here; btLanct_Click
				// later requires VerifSignFicUm to pass.
				oTraitUM.CreaFicExpUm();
				oTraitUM.CreaSignFicUm();
			}
			else
			{
				// Also shown after earlier error messages in step 1, because each failure path
				// leaves bValidUm false.
				MessageBox.Show("Traitement des unités médicales interrompu",
					"Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				sbEtape.Text = "Traitement des unités médicales interrompu...";
			}
			this.Cursor = Cursors.Default;
		}

		private void btLanct_Click(object sender, System.EventArgs e)
		{
			ETAPESTT.EtapTrait oEtapes = new ETAPESTT.EtapTrait();
			ETAPESTT.TraitUM oTraitUM  = new ETAPESTT.TraitUM();
            bool bVerif;

            //Interro sur la période
            while (oEtapes.RechParamPeriode() == false)
            {
                frPeriode frmPeriode = new frPeriode();
                frmPeriode.ShowDialog();
            }

            //Traitement en lui-même
            bVerif = VerifFicInterface(ztPathRss.Text, ztPathFact.Text);
			try
			{
				if (bVerif == false)
				{
					sbEtape.Text = "Etapes de progression";
				}
				else
				{
					// Both the in-memory flag and the signature written by step 1 must pass,
					// otherwise the user is sent back to step 1.
					if (bValidUm == true && oTraitUM.VerifSignFicUm() == true)
					{
						oEtapes.iniDossierTot("");
						// Hands the file paths from step 1 to EtapTrait, since each handler
						// creates its own EtapTrait instance.
						oEtapes.g_Rss = sFicAny2Ansi;
						oEtapes.g_RssIni = sFicRSSIni;
						oEtapes.g_Fact = ztPathFact.Text;

						if (Utilite.Util.Exist(ztPathFact.Text))
						{
							//génrsap
							this.Text = oEtapes.RecupParam();
							sbEtape.Text = "Traitement du fichier de RSS-Groupés ....";
							// When AppelGenrsap returns false, no message is shown here; control
							// goes straight to finally.
							if (oEtapes.AppelGenrsap(sFicAny2Ansi, ztPathFact.Text))
							{
								this.Cursor = Cursors.AppStarting;

								//Contrôle des factures
								if (Utilite.Util.Exist(ztPathFact.Text))
								{
									sbEtape.Text = "Traitement du fichier de factures en cours ...";

									//Traitement factures
									if (oEtapes.AppelFacture(ztPathFact.Text))
									{
										//merge
										sbEtape.Text = "Réalisation des fichiers de sortie en cours ...";
										if (oEtapes.AppelMerge())
										{
											//Copie des fichiers de sortie
											sbEtape.Text = "Copie des fichiers de sortie ...";
											if (oEtapes.CopieFicGen())
											{
												//Export UM
												oTraitUM.TraitFicComp(sPathApp + @"\wks\temp\rss.txt", oEtapes.NomFicTt());
												oEtapes.RenomFicComp();
												oEtapes.LogFicComp();
												sbEtape.Text = "Création des fichiers de sauvegarde ...";
												oEtapes.AppelSauvegarde();
												sbEtape.Text = "Création du fichier d'export ...";
												if (oEtapes.CreaZip())
												{
													// The only place that enables export and the log
													// menus; the three main logs are opened right away.
													bLancementVal = true;
													Utilite.Util.Affiche(oEtapes.g_LogGenrsap);
													Utilite.Util.Affiche(oEtapes.g_FicFactErr);
													Utilite.Util.Affiche(oEtapes.g_FicMergeErr);
													sbEtape.Text = "Traitement terminé !";
													MessageBox.Show("Traitement terminé !", "Fin de traitement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
												}
												else
												{
													MessageBox.Show("Problème dans la génération du fichier d'export", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
													sbEtape.Text = "Traitement erroné !";
													MessageBox.Show("Traitement erroné !", "Fin de traitement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
												}
											}
											else
											{
												MessageBox.Show("Problème pendant la copie des fichiers de sortie", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
												sbEtape.Text = "Traitement erroné !";
												MessageBox.Show("Traitement erroné !", "Fin de traitement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
											}
										}
										else
										{
											sbEtape.Text = "Traitement interrompu !";
											MessageBox.Show("Traitement interrompu !", "Fin de traitement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
										}
									}
									else
									{
										MessageBox.Show("Problème lors du traitement des fichiers de facture", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
										sbEtape.Text = "Traitement erroné !";
										MessageBox.Show("Traitement erroné !", "Fin de traitement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
									}
								}
								else
								{
									MessageBox.Show("Le fichier de factures n'existe pas, veuillez vérifier le chemin d'accès", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								}
							}
						}
						else
						{
							MessageBox.Show("Le fichier d'entrée de RSS n'existe pas, veuillez vérifier le chemin d'accès", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					else
					{
						MessageBox.Show("L'étape [1- Gestion des unités médicales] a été erronée, veuillez la refaire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
			catch (Exception ex) 
			{
			    // Any exception from the chain is shown as a message instead of ending the
			    // application.
			    MessageBox.Show(ex.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally 
			{
				this.Cursor = Cursors.Default;
				// Runs on success, failure and exception alike, so the generated working files are
				// always removed after step 2.
				oEtapes.SuppFicGen();
			}
		}

		private void btExpEpop_Click(object sender, System.EventArgs e)
		{
			ETAPESTT.EtapTrait oEtapes = new ETAPESTT.EtapTrait();
			Ini.IniFile myini          = new Ini.IniFile(sPathApp + @"\inimagic.ini");
            Export.Explorateur oExplo = new Traitement.Export.Explorateur();
			oExplo.Text = "Emplacement du logiciel e-POP";
			string sAction;
			string sNomDir;
			string sEnreg            = "";

			if (bLancementVal)
			{
				sbEtape.Text = "Vérification de l'intégrité du fichier export ...";
				if (oEtapes.VerifExport())
				{
					sbEtape.Text = "Vérification de l'intégrité réussie..";
					// When no e-POP directory is stored yet, the default install path is written
					// first and then read back.
					if (myini.IniReadValue("Param","RepEpop") == "")
					{
						myini.IniWriteValue("Param","RepEpop",@"C:\Program Files\POP-T2A\e-POP");
					}
					sEnreg = myini.IniReadValue("Param","RepEpop");

					FileInfo myInfoRet = new FileInfo(sEnreg + @"\e-POP.exe");
					if (myInfoRet.Exists)
					{
						// When e-POP.exe is found, the export is sent and the method returns
						// without opening the folder dialog.
						oEtapes.ExpEnvoiEpop(oEtapes.NomFicTt(), myInfoRet.DirectoryName);
						return;
					}
					else
					{
						MessageBox.Show("L'application e-POP ne se trouve pas dans le répertoire par défaut",
							"Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

					sAction = oExplo.ShowDialog().ToString();
					if (sAction == "OK")
					{
						sNomDir = (oExplo.sGetChemin() + @"\");
						sNomDir = sNomDir.Substring(0, sNomDir.LastIndexOf(@"\"));
						FileInfo myInfo2 = new FileInfo(sNomDir + @"\e-POP.exe");
						if (myInfo2.Exists)
						{
							// The chosen directory is saved, so the next export finds e-POP
							// without asking.
							myini.IniWriteValue("Param","RepEpop",sNomDir);
							oEtapes.ExpEnvoiEpop(oEtapes.NomFicTt(), myInfo2.DirectoryName);
						}
						else
						{
							MessageBox.Show("L'application e-POP ne se trouve pas dans ce répertoire", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						return;
					}
					if (sAction == "Cancel")
					{
						// On Cancel the dialog is hidden and nothing is exported.
						oExplo.Hide();
						return;
					}
				}
			}
			else
			{
				MessageBox.Show("Vous ne pouvez faire d'export, il n'a pas été fait de traitement valide",
					"Export", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void frTraitement_Closed(object sender, System.EventArgs e)
		{
			ETAPESTT.EtapTrait oEtapes = new ETAPESTT.EtapTrait();
			// Removes the generated working files when the window closes, as btLanct_Click does in
			// its finally block.
			oEtapes.SuppFicGen();
		}

		private void mniUM_Click(object sender, System.EventArgs e)
		{
            LogClick("FicUMLog");
		}

		private void btParcUmImport_Click(object sender, System.EventArgs e)
		{
			string sVal = "";

			oFileDlg.Title = lbFicUmImport.Text;
			oFileDlg.InitialDirectory = @"C:\";
			oFileDlg.Filter = "All files (*.*)|*.*";

			if (oFileDlg.ShowDialog() == DialogResult.OK)
			{
				sVal = oFileDlg.FileName;
			}

			// As in btPathRss_Click, a new unit file resets the confirmation so that step 1 must
			// be run again.
			if (sVal != "")
			{
				tbFicUmImport.Text = sVal;
				bValidUm = false;
			}
		}

		private void mnImpUm_Click(object sender, System.EventArgs e)
		{
            LogClick("FicUMImportLog");
		}

		private void mnContFact_Click(object sender, System.EventArgs e)
		{
            LogClick("FicCtlRsf");
		}
	}
}
