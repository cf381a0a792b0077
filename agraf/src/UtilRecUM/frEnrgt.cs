/*
 * Defines a dialog that edits rows of a table shown in a grid, with the columns UM, LIBTYP,
 * NBLITS, DATEFFET and a hidden ID, loading and saving them through an OleDb adapter built by
 * ETAPESTT.TraitUM. The caller constructs it with a mode string, sets OCnfCur and OTraitCurr, then
 * calls Initialise before showing it. Each click on Update, Add or Delete edits the grid's bound
 * DataTable in place, then writes it back through SynchronisationBase. Validation sets bResEnrgt
 * only after the user confirms. One connection is shared by every fill and update and is opened
 * only for the length of each call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;


namespace UtilRecUM
{
	public class frEnrgt : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox cbTypAct;
		private System.Windows.Forms.Label lblUM;
		private System.Windows.Forms.Button btAnnuler;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Label lblTypAct;
		private System.Windows.Forms.Label lblDatEff;
		private System.Windows.Forms.Button btValid;
		private System.Windows.Forms.TextBox tbDatEff;
		private System.Windows.Forms.Label lblDate;
		/// <summary>
		/// Stays false from construction and through Cancel; btValid_Click sets it to true only
		/// after MajDefTab has returned without throwing.
		/// </summary>
		public bool bResEnrgt;
		/// <summary>
		/// The mode passed to the constructor; it is handed to CreaDtGridEnrgt and tested against
		/// "MAJ" and "MOD" in frEnrgt_Load.
		/// </summary>
		private string sModDem;
		private System.Windows.Forms.Button btEnrgt;
		private System.Windows.Forms.Button btAjout;
		private System.Windows.Forms.Button btSuppr;
		private System.Windows.Forms.Button btResFic;
		private System.Windows.Forms.ComboBox cbChoixUM;
		private System.Data.OleDb.OleDbConnection oledbcDatagrid;
		/// <summary>
		/// InitializeComponent assigns an empty adapter here, and InitializeDtGrid then replaces it
		/// with the one built by CreaOleDatagrid over oledbcDatagrid.
		/// </summary>
		private System.Data.OleDb.OleDbDataAdapter oledbaDatagrid;
		private System.Windows.Forms.Label lbNbLits;
		private System.Windows.Forms.TextBox tbNbLits;

		private ETAPESTT.TraitUM TraitCurr;
		private ETAPESTT.AffichUM OAffichCurr;
		private configuration.OConfig CnfCurr;

		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds no controls; Initialise must run after both OCnfCur and OTraitCurr are set,
		/// because it reads both and the connection string.
		/// </summary>
		public frEnrgt(string sMode)
		{
			this.bResEnrgt=false;
			this.sModDem=sMode;
			this.OAffichCurr=new ETAPESTT.AffichUM();
		}

		public configuration.OConfig OCnfCur
		{
			get
			{
				return this.CnfCurr;
			}
			set
			{
				this.CnfCurr=value;
			}
		}

		public ETAPESTT.TraitUM OTraitCurr
		{
			get
			{
				return this.TraitCurr;
			}
			set
			{
				this.TraitCurr=value;
			}
		}

		public void Initialise()
		{
			this.OAffichCurr.OCnfCur=this.OCnfCur;
			this.OAffichCurr.OTraitUM=this.OTraitCurr;
			// The connection must exist before InitializeDtGrid, whose adapter and Fill depend on
			// it.
			this.oledbcDatagrid=new System.Data.OleDb.OleDbConnection(this.OTraitCurr.sDataConnexion);
			InitializeComponent();
			this.btEnrgt.Click +=new EventHandler(this.btEnrgt_Click);
			// The grid reselects the chosen unit after an update, an add or a delete. This works
			// because handlers run in the order they are added, so the reselect runs after the
			// button's own handler. Registering it first would select the row as it was before the
			// change.
			this.btEnrgt.Click +=new EventHandler(this.cbChoixUM_SelectionChangeCommitted);
			this.dataGrid1.Click  +=new EventHandler(this.dataGrid1_Click);
			// Clicking the grid and moving its current cell both copy the current row into the
			// edit controls.
			this.dataGrid1.CurrentCellChanged +=new EventHandler(this.dataGrid1_Click);
			this.btAjout.Click +=new EventHandler(this.btAjout_Click);
			this.btAjout.Click +=new EventHandler(this.cbChoixUM_SelectionChangeCommitted);
			this.btSuppr.Click +=new EventHandler(this.btSuppr_Click);
			this.btSuppr.Click +=new EventHandler(this.cbChoixUM_SelectionChangeCommitted);

			this.InitializeDtGrid(this.sModDem);
			this.InitializeCbBoxTyp();
			this.InitializeCbChoixUM();
		}

		private void InitializeCbBoxTyp()
		{
			try
			{
				// LIBTYP is displayed and TYPUM is the value; if RenvoiTabRef or the binding
				// throws, an information box is shown and the combo stays unbound.
				this.cbTypAct.DataSource = this.OTraitCurr.RenvoiTabRef();
				cbTypAct.DisplayMember = "LIBTYP";
				cbTypAct.ValueMember = "TYPUM";
			}
			catch
			{
				MessageBox.Show("Erreur dans l'initialisation des références des types d'autorisation","Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		private void InitializeCbChoixUM()
		{
			try
			{
				this.cbChoixUM.DataSource = this.OTraitCurr.RenvoiUMPst();
				cbChoixUM.DisplayMember = "UM";
				cbChoixUM.ValueMember = "UM";
			}
			catch
			{
				MessageBox.Show("Erreur dans l'initialisation des références des unités médicales","Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// CreaDtGridEnrgt prepares the source for the mode, then the adapter is built, the grid is
		/// filled, and a table style is added. The style maps by table name, which RefreshDgrid
		/// always sets to "SRC_DATAGRID", so the style keeps applying after every refresh.
		/// </summary>
		private void InitializeDtGrid(string sMode)
		{
			this.OTraitCurr.CreaDtGridEnrgt(sMode);
			this.oledbaDatagrid=this.InitializeOledbAd();
			this.dataGrid1.DataSource = this.RefreshDgrid();
			this.dataGrid1.TableStyles.Add(this.CreaTabStyle((DataTable)(this.dataGrid1.DataSource)));
		}

		/// <summary>
		/// Sorting is turned off so the grid's row order matches the DataTable's. The handlers rely
		/// on this when they use CurrentRowIndex as an index into Rows.
		/// </summary>
		private System.Windows.Forms.DataGridTableStyle CreaTabStyle(System.Data.DataTable dtSource)
		{
			System.Windows.Forms.DataGridTableStyle otabCurr=new System.Windows.Forms.DataGridTableStyle();
			otabCurr.MappingName=dtSource.TableName;
			otabCurr.AllowSorting=false;
			otabCurr.SelectionBackColor=Color.Thistle;
			otabCurr.SelectionForeColor=Color.Indigo;
			foreach(System.Data.DataColumn colDt in dtSource.Columns)
			{
				otabCurr.GridColumnStyles.Add(this.CreaColStyle(colDt.ColumnName));
			}
			return otabCurr;
		}
		
		/// <summary>
		/// Every column is read-only; columns other than the five named ones get no header text or
		/// width here.
		/// </summary>
		private System.Windows.Forms.DataGridColumnStyle CreaColStyle(string sColName)
		{
			System.Windows.Forms.DataGridColumnStyle ocolCurr=new DataGridTextBoxColumn();
			ocolCurr.MappingName=sColName;						
			ocolCurr.ReadOnly=true;
			switch (sColName)
			{
				// The ID column has width 0, so it stays in the table for updates but is not
				// visible.
				case "ID":
					ocolCurr.HeaderText=sColName;
					ocolCurr.Width=0;						
					break;
				case "UM":
					ocolCurr.HeaderText=sColName;
					ocolCurr.Width=60;					
					break;
				case "LIBTYP":
					ocolCurr.HeaderText="Type d'autorisation";
					ocolCurr.Width=155;					
					break;
				case "NBLITS":
					ocolCurr.HeaderText="Volume d'autorisation";
					ocolCurr.Alignment=HorizontalAlignment.Center;
					ocolCurr.Width=135;
					break;
				case "DATEFFET":
					ocolCurr.HeaderText="Date de début d'effet";
					ocolCurr.Alignment=HorizontalAlignment.Center;
					ocolCurr.Width=135;
					break;
			}
			return ocolCurr;
		}

		private System.Data.OleDb.OleDbDataAdapter InitializeOledbAd()
		{
			return this.OTraitCurr.CreaOleDatagrid(this.oledbcDatagrid);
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


		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbTypAct = new System.Windows.Forms.ComboBox();
			this.lblUM = new System.Windows.Forms.Label();
			this.btValid = new System.Windows.Forms.Button();
			this.btAnnuler = new System.Windows.Forms.Button();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.lblTypAct = new System.Windows.Forms.Label();
			this.lblDatEff = new System.Windows.Forms.Label();
			this.tbDatEff = new System.Windows.Forms.TextBox();
			this.lblDate = new System.Windows.Forms.Label();
			this.btEnrgt = new System.Windows.Forms.Button();
			this.btAjout = new System.Windows.Forms.Button();
			this.btSuppr = new System.Windows.Forms.Button();
			this.btResFic = new System.Windows.Forms.Button();
			this.cbChoixUM = new System.Windows.Forms.ComboBox();
			this.oledbaDatagrid = new System.Data.OleDb.OleDbDataAdapter();
			this.lbNbLits = new System.Windows.Forms.Label();
			this.tbNbLits = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// cbTypAct
			// 
			this.cbTypAct.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.cbTypAct.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.cbTypAct.Location = new System.Drawing.Point(152, 56);
			this.cbTypAct.MaxDropDownItems = 20;
			this.cbTypAct.Name = "cbTypAct";
			this.cbTypAct.Size = new System.Drawing.Size(408, 24);
			this.cbTypAct.TabIndex = 1;
			this.cbTypAct.SelectedIndexChanged += new System.EventHandler(this.cbTypAct_SelectedIndexChanged);
			// 
			// lblUM
			// 
			this.lblUM.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblUM.Location = new System.Drawing.Point(24, 8);
			this.lblUM.Name = "lblUM";
			this.lblUM.Size = new System.Drawing.Size(120, 32);
			this.lblUM.TabIndex = 9;
			this.lblUM.Text = "Numéro de l\'unité médicale  : ";
			// 
			// btValid
			// 
			this.btValid.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.btValid.Location = new System.Drawing.Point(456, 496);
			this.btValid.Name = "btValid";
			this.btValid.Size = new System.Drawing.Size(88, 32);
			this.btValid.TabIndex = 15;
			this.btValid.Text = "Validation";
			this.btValid.Click += new System.EventHandler(this.btValid_Click);
			// 
			// btAnnuler
			// 
			this.btAnnuler.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.btAnnuler.Location = new System.Drawing.Point(16, 496);
			this.btAnnuler.Name = "btAnnuler";
			this.btAnnuler.Size = new System.Drawing.Size(75, 32);
			this.btAnnuler.TabIndex = 14;
			this.btAnnuler.Text = "Annuler";
			this.btAnnuler.Click += new System.EventHandler(this.btAnnuler_Click);
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowSorting = false;
			this.dataGrid1.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.dataGrid1.BackgroundColor = System.Drawing.SystemColors.ActiveBorder;
			this.dataGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGrid1.CaptionBackColor = System.Drawing.SystemColors.Highlight;
			this.dataGrid1.CaptionForeColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(16, 208);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.PreferredColumnWidth = 105;
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.Size = new System.Drawing.Size(536, 280);
			this.dataGrid1.TabIndex = 8;
			// 
			// lblTypAct
			// 
			this.lblTypAct.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblTypAct.Location = new System.Drawing.Point(24, 48);
			this.lblTypAct.Name = "lblTypAct";
			this.lblTypAct.Size = new System.Drawing.Size(104, 32);
			this.lblTypAct.TabIndex = 10;
			this.lblTypAct.Text = "Types d\'activités autorisées :";
			// 
			// lblDatEff
			// 
			this.lblDatEff.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblDatEff.Location = new System.Drawing.Point(24, 88);
			this.lblDatEff.Name = "lblDatEff";
			this.lblDatEff.Size = new System.Drawing.Size(128, 32);
			this.lblDatEff.TabIndex = 11;
			this.lblDatEff.Text = "Date de début d\'effet d\'autorisation : ";
			// 
			// tbDatEff
			// 
			this.tbDatEff.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.tbDatEff.Location = new System.Drawing.Point(152, 96);
			this.tbDatEff.MaxLength = 8;
			this.tbDatEff.Name = "tbDatEff";
			this.tbDatEff.Size = new System.Drawing.Size(104, 22);
			this.tbDatEff.TabIndex = 2;
			this.tbDatEff.Text = "";
			// 
			// lblDate
			// 
			this.lblDate.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblDate.Location = new System.Drawing.Point(256, 96);
			this.lblDate.Name = "lblDate";
			this.lblDate.Size = new System.Drawing.Size(120, 16);
			this.lblDate.TabIndex = 13;
			this.lblDate.Text = "(au format jjmmaaaa)";
			// 
			// btEnrgt
			// 
			this.btEnrgt.BackColor = System.Drawing.Color.LightSkyBlue;
			this.btEnrgt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.btEnrgt.Location = new System.Drawing.Point(24, 160);
			this.btEnrgt.Name = "btEnrgt";
			this.btEnrgt.Size = new System.Drawing.Size(88, 32);
			this.btEnrgt.TabIndex = 4;
			this.btEnrgt.Text = "Mettre à jour";
			// 
			// btAjout
			// 
			this.btAjout.BackColor = System.Drawing.Color.LightSkyBlue;
			this.btAjout.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.btAjout.Location = new System.Drawing.Point(136, 160);
			this.btAjout.Name = "btAjout";
			this.btAjout.Size = new System.Drawing.Size(80, 32);
			this.btAjout.TabIndex = 5;
			this.btAjout.Text = "Ajouter";
			// 
			// btSuppr
			// 
			this.btSuppr.BackColor = System.Drawing.Color.LightSkyBlue;
			this.btSuppr.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.btSuppr.Location = new System.Drawing.Point(248, 160);
			this.btSuppr.Name = "btSuppr";
			this.btSuppr.Size = new System.Drawing.Size(80, 32);
			this.btSuppr.TabIndex = 6;
			this.btSuppr.Text = "Supprimer";
			// 
			// btResFic
			// 
			this.btResFic.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.btResFic.Location = new System.Drawing.Point(408, 160);
			this.btResFic.Name = "btResFic";
			this.btResFic.Size = new System.Drawing.Size(128, 32);
			this.btResFic.TabIndex = 7;
			this.btResFic.Text = "Analyse du fichier:";
			this.btResFic.Click += new System.EventHandler(this.btResFic_Click);
			// 
			// cbChoixUM
			// 
			this.cbChoixUM.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.cbChoixUM.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.cbChoixUM.Location = new System.Drawing.Point(152, 8);
			this.cbChoixUM.Name = "cbChoixUM";
			this.cbChoixUM.Size = new System.Drawing.Size(104, 28);
			this.cbChoixUM.TabIndex = 0;
			this.cbChoixUM.SelectionChangeCommitted += new System.EventHandler(this.cbChoixUM_SelectionChangeCommitted);
			// 
			// lbNbLits
			// 
			this.lbNbLits.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lbNbLits.Location = new System.Drawing.Point(24, 128);
			this.lbNbLits.Name = "lbNbLits";
			this.lbNbLits.Size = new System.Drawing.Size(96, 32);
			this.lbNbLits.TabIndex = 12;
			this.lbNbLits.Text = "Nombre de lits autorisés :";
			// 
			// tbNbLits
			// 
			this.tbNbLits.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.tbNbLits.Location = new System.Drawing.Point(152, 128);
			this.tbNbLits.MaxLength = 3;
			this.tbNbLits.Name = "tbNbLits";
			this.tbNbLits.Size = new System.Drawing.Size(104, 22);
			this.tbNbLits.TabIndex = 3;
			this.tbNbLits.Text = "";
			// 
			// frEnrgt
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightSkyBlue;
			this.ClientSize = new System.Drawing.Size(566, 540);
			this.Controls.Add(this.tbNbLits);
			this.Controls.Add(this.lbNbLits);
			this.Controls.Add(this.cbChoixUM);
			this.Controls.Add(this.btResFic);
			this.Controls.Add(this.btSuppr);
			this.Controls.Add(this.btAjout);
			this.Controls.Add(this.btEnrgt);
			this.Controls.Add(this.lblDate);
			this.Controls.Add(this.tbDatEff);
			this.Controls.Add(this.lblTypAct);
			this.Controls.Add(this.lblDatEff);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.btAnnuler);
			this.Controls.Add(this.btValid);
			this.Controls.Add(this.lblUM);
			this.Controls.Add(this.cbTypAct);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "frEnrgt";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Saisie des informations";
			this.Load += new System.EventHandler(this.frEnrgt_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closes the dialog when the grid has no source or, in "MOD" mode, has no rows. For
		/// example, a null source in "MAJ" mode shows the first warning and closes, while any other
		/// mode closes silently.
		/// </summary>
		private void frEnrgt_Load(object sender, System.EventArgs e)
		{
			DataTable dtDgrid=new DataTable();
			dtDgrid=(DataTable)(this.dataGrid1.DataSource);
			// En mode MOD, une grille vide vient d'une table des UM pas encore créée
			if(dtDgrid==null || (this.sModDem=="MOD" && dtDgrid.Rows.Count==0))
			{
				if(this.sModDem=="MAJ")
					MessageBox.Show("Le fichier source est fichier, veuillez modifier votre fichier","Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);

				if(this.sModDem=="MOD")
					MessageBox.Show("Vous ne pouvez pas effectuer de modifications, la table n'a pas encore été créée","Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				this.Close();
				return;
			}
			// The table returned by CompUmNonSaisies is written through the adapter, then the grid
			// is refilled so it shows what the database holds after that write.
			this.SynchronisationBase(this.OTraitCurr.CompUmNonSaisies(dtDgrid)
				,this.oledbaDatagrid);
			this.dataGrid1.DataSource=this.RefreshDgrid();
			dtDgrid.Dispose();
			this.Text="Renseignements des données sur les unités médicales";
		}

		/// <summary>
		/// A negative current row is treated as row 0. Any exception, such as an empty table, is
		/// swallowed, so the controls are simply left unchanged. DATEFFET is trimmed and converted
		/// by RenvoiDate8 into the 8-character format of tbDatEff.
		/// </summary>
		private void dataGrid1_Click(object sender, System.EventArgs e)
		{
			DataRow rowCurr;
			ETAPESTT.TraitUM otrCurr=new ETAPESTT.TraitUM();
			int i;
			DataTable dtDgrid=new DataTable();
			i=this.dataGrid1.CurrentRowIndex;
			try
			{
				dtDgrid=(DataTable)(this.dataGrid1.DataSource);
				if (i<0)
					i=0;
				rowCurr=dtDgrid.Rows[i];
				if(rowCurr!=null)
				{
					this.cbChoixUM.Text=System.Convert.ToString(rowCurr["UM"]);
					this.cbTypAct.Text=System.Convert.ToString(rowCurr["LIBTYP"]);
					this.tbNbLits.Text=System.Convert.ToString(rowCurr["NBLITS"]);
					this.tbDatEff.Text=otrCurr.RenvoiDate8((System.Convert.ToString(rowCurr["DATEFFET"])).Trim());
				}
			}
			catch
			{}
			finally
			{
				dtDgrid.Dispose();
			}
		}

		/// <summary>
		/// Nothing happens unless UmExhaustif returns true. Once the user confirms, the form
		/// closes, the grid table is passed to MajDefTab, and only then is bResEnrgt set.
		/// Exceptions from either call are shown as warnings.
		/// </summary>
		private void btValid_Click(object sender, System.EventArgs e)
		{
			DataTable dtDgrid=new DataTable();
			
			dtDgrid=(DataTable)(this.dataGrid1.DataSource);
			try
			{
				if (this.OTraitCurr.UmExhaustif(this.oledbcDatagrid,this.OTraitCurr))
				{
					if(MessageBox.Show("Vous venez de valider vos données. Si vous confirmez, les données fournies seront prises en compte pour le traitement de votre fichier RSS"
						,"Avertissement",MessageBoxButtons.OKCancel,MessageBoxIcon.Warning)==DialogResult.OK)
					{
						this.Close();
						this.OTraitCurr.MajDefTab(dtDgrid);
						this.bResEnrgt=true;
					}
				}
			}
			catch(Exception error)
			{
			   MessageBox.Show(error.Message,"Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			finally
			{
				dtDgrid.Dispose();
			}
		}

		private void btAnnuler_Click(object sender, System.EventArgs e)
		{
			this.Close();
			if(this.oledbcDatagrid.State==ConnectionState.Open)
				this.oledbcDatagrid.Close();
		}

		/// <summary>
		/// Uses the display object that Initialise has given the config and the TraitUM.
		/// </summary>
		private void btResFic_Click(object sender, System.EventArgs e)
		{
			this.OAffichCurr.Initialise();
			this.OAffichCurr.Affiche();
		}

		/// <summary>
		/// Updates the selected row. With no selection a message is shown. A bad date clears the
		/// date box. A non-numeric bed count clears that box unless the type is "Autre". A nonzero
		/// duplicate count from RenvoiNbMemeCarDate silently does nothing.
		/// </summary>
		private void btEnrgt_Click(object sender, System.EventArgs e)
		{
			DataTable dtDgrid=new DataTable();
			
			dtDgrid=(DataTable)(this.dataGrid1.DataSource);
			try
			{
				int iRow=this.dataGrid1.CurrentRowIndex;
				if (iRow<0)
				{
					MessageBox.Show("Aucun enregistrement n'est séléctionné","Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
				else if(this.OTraitCurr.ValidDate(this.tbDatEff.Text))
				{
					if (this.cbTypAct.Text=="Autre" || (this.OTraitCurr.ValidNumerique(this.tbNbLits.Text) && this.cbTypAct.Text!="Autre"))
					{
						DataRow rowCurr=dtDgrid.Rows[iRow];
						// The date is checked against other records in "MAJ" mode, passing the
						// row's ID.
						string Dt=this.OTraitCurr.RenvoiDate10(this.tbDatEff.Text);
						// The row's UM column is never written; the typed UM only decides between
						// updating this row and, when no row has that UM, falling through to
						// btAjout.PerformClick to add a new one.
						if (this.OTraitCurr.RenvoiNbMemeCarDate(rowCurr["ID"].ToString(),this.cbChoixUM.Text,Dt,"MAJ")==0)
							if (this.AllerUMChoisi(this.cbChoixUM.Text)!=-1)
							{
								rowCurr["DATEFFET"]=Dt;
								if (this.tbNbLits.Text.Trim()=="")
									rowCurr["NBLITS"]=this.tbNbLits.Text;
								else
									rowCurr["NBLITS"]=Convert.ToInt32(this.tbNbLits.Text).ToString("000");
								rowCurr["LIBTYP"]=this.cbTypAct.Text;
								this.SynchronisationBase(dtDgrid,this.oledbaDatagrid);						
							}
							else
								this.btAjout.PerformClick();
					}
					else
					{
						this.tbNbLits.Text="";
						return;
					}
				}
				else
				{
					this.tbDatEff.Text="";
				}
			}
			catch(Exception error)
			{
				MessageBox.Show(error.Message,"Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			finally
			{
				dtDgrid.Dispose();
			}
		}

		/// <summary>
		/// Builds a new row from the controls and runs the duplicate check in "NEW" mode with an
		/// empty ID. The row is inserted before the first existing row with the same UM, or
		/// appended when there is none. It is then saved, and the grid is reloaded, so the order
		/// shown comes from the adapter's query.
		/// </summary>
		private void btAjout_Click(object sender, System.EventArgs e)
		{
			DataTable dtDgrid=new DataTable();
			int iRow=-1;		
			dtDgrid=(DataTable)(this.dataGrid1.DataSource);
			if(this.OTraitCurr.ValidDate(this.tbDatEff.Text))
				if(this.cbTypAct.Text=="Autre" || (this.OTraitCurr.ValidNumerique(this.tbNbLits.Text) && this.cbTypAct.Text!="Autre"))
				{
					DataRow rowCurr=dtDgrid.NewRow();
					rowCurr["UM"]=this.cbChoixUM.Text;
					rowCurr["LIBTYP"]=this.cbTypAct.Text;
					if (this.tbNbLits.Text.Trim()=="")
						rowCurr["NBLITS"]=this.tbNbLits.Text;
					else
						rowCurr["NBLITS"]=Convert.ToInt32(this.tbNbLits.Text).ToString("000");
					rowCurr["DATEFFET"]=this.OTraitCurr.RenvoiDate10(this.tbDatEff.Text);
					if (this.OTraitCurr.RenvoiNbMemeCarDate("",rowCurr["UM"].ToString(),rowCurr["DATEFFET"].ToString(),"NEW")==0)
					{
						iRow=this.AllerUMChoisi(this.cbChoixUM.Text);
						if (iRow<0)
							dtDgrid.Rows.Add(rowCurr);
						else dtDgrid.Rows.InsertAt(rowCurr,this.AllerUMChoisi(this.cbChoixUM.Text));
						this.SynchronisationBase(dtDgrid,this.oledbaDatagrid);
						this.dataGrid1.DataSource=this.RefreshDgrid();
					}
				}
				else
				{
					this.tbNbLits.Text="";
				}
			else
			{
				this.tbDatEff.Text="";
			}
			dtDgrid.Dispose();
		}

		/// <summary>
		/// Delete only marks the row; SynchronisationBase sends the deletion to the database. It
		/// also runs when nothing is selected, and then has no rows to write.
		/// </summary>
		private void btSuppr_Click(object sender, System.EventArgs e)
		{
			DataTable dtDgrid=new DataTable();
			dtDgrid=(DataTable)(this.dataGrid1.DataSource);
			int i=this.dataGrid1.CurrentRowIndex;
			if (i<0)
				MessageBox.Show("Aucun enregistrement séléctionné","Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
			else
			{
				DataRow rowCurr=dtDgrid.Rows[i];
				rowCurr.Delete();
			}
			this.SynchronisationBase(dtDgrid,this.oledbaDatagrid);
			dtDgrid.Dispose();	
		}

		/// <summary>
		/// Moves the grid selection to the first row whose UM matches the combo text. It also runs
		/// after each Update, Add and Delete click. If moving the selection throws
		/// IndexOutOfRangeException, the form resets to a blank entry for that UM: date and count
		/// are cleared, the type is set to "Autre", and the grid is reloaded.
		/// </summary>
		private void cbChoixUM_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			DataTable dtDgrid=new DataTable();
			dtDgrid=(DataTable)(this.dataGrid1.DataSource);
			string sAvant=this.cbChoixUM.Text;
			
			try
			{
				int iIndex=this.AllerUMChoisi(sAvant);
				this.dataGrid1.CurrentRowIndex=iIndex;
				this.dataGrid1.Select(iIndex);
			}
			catch(IndexOutOfRangeException)
			{
				this.cbChoixUM.Text=sAvant;
				this.tbDatEff.Text="";
				this.tbNbLits.Text="";
				this.cbTypAct.Text="Autre";
				this.dataGrid1.DataSource=this.RefreshDgrid();
			}
			dtDgrid.Dispose();
		}

		/// <summary>
		/// Scans from row 0, comparing each trimmed UM with sUM, which is not trimmed, and returns
		/// the first match. Running past the last row raises IndexOutOfRangeException, which
		/// becomes -1; an empty table gives -1 at once. Example: for rows "101" and "102 ",
		/// searching "102" returns 1, and searching "103" fails at Rows[2] and returns -1.
		/// </summary>
		private int AllerUMChoisi(string sUM)
		{
			DataTable dtDgrid=new DataTable();
			dtDgrid=(DataTable)(this.dataGrid1.DataSource);
			int i=0;
			
			try
			{
			
				DataRow rowCurr=dtDgrid.Rows[i];
				while(rowCurr["UM"].ToString().Trim()!=sUM)
				{
					i++;
					rowCurr=dtDgrid.Rows[i];
				}
			}
			catch(IndexOutOfRangeException)
			{
				i=-1;
			}
			dtDgrid.Dispose();
			return i;
		}

		/// <summary>
		/// Update sends the inserted, changed and deleted rows, then AcceptChanges clears their
		/// states. On failure the message is shown and RejectChanges reverts the bound table to its
		/// last accepted state, so the grid does not show unsaved edits. The connection is closed
		/// in every case.
		/// </summary>
		private void SynchronisationBase(DataTable dtDatagrid,System.Data.OleDb.OleDbDataAdapter ole)
		{
			if (this.oledbcDatagrid.State==ConnectionState.Closed)
			{
				this.oledbcDatagrid.Open();
			}
			try
			{
				ole.Update(dtDatagrid);
				dtDatagrid.AcceptChanges();
			}
			catch(Exception error)
			{
				MessageBox.Show(error.Message);
				dtDatagrid.RejectChanges();
			}
			finally
			{
				this.oledbcDatagrid.Close();
			}
		}

		/// <summary>
		/// Unbinds the grid before Fill, and the caller rebinds it to the returned table. The fixed
		/// name "SRC_DATAGRID" keeps the table style's mapping valid.
		/// </summary>
		private DataTable RefreshDgrid()
		{
			System.Data.DataTable dtDatagrid=new DataTable("SRC_DATAGRID");
			if (this.oledbcDatagrid.State==ConnectionState.Closed)
			{
				this.oledbcDatagrid.Open();
			}
			this.dataGrid1.DataSource=null;
			this.oledbaDatagrid.Fill(dtDatagrid);
			this.oledbcDatagrid.Close();
			return dtDatagrid;
		}

		/// <summary>
		/// Choosing "Autre" empties and disables the bed count. This matches the handlers' rule
		/// that only "Autre" may be saved without a numeric count.
		/// </summary>
		private void cbTypAct_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cbTypAct.Text.Trim()=="Autre")
			{
				this.tbNbLits.Text="";
				this.tbNbLits.Enabled=false;
			}
			else
				this.tbNbLits.Enabled=true;
			return;
		}

	}
}
