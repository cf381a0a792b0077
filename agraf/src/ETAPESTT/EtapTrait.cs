/*
 * Runs one complete processing pass over a set of input files (RSS, RSF and UM), each step calling
 * external libraries and leaving files for the next. The caller sets OCnfCur and OTraitCur, then
 * the FINESS, year and period properties, then calls Initialise (and MajParam), then Traitement,
 * and finally Dispose. Traitement runs these stages in a fixed order: grouping, invoice control,
 * merge, UM processing, copying and renaming outputs, valuation control, log report, backup with
 * signature, and zip export. Stages share state through agraf.ini: EcritIniAgraf writes every
 * output path, and later stages read them back. The base name for those paths comes from NomFicTt,
 * which reads the ini "Param" section rather than the fields of this class.
 */
using System;
using System.IO;
using System.CodeDom.Compiler;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using System.Data.OleDb;

using commun;
using Ini;
using configuration;
using exportation;
using sauvegarde;
using UtilPOP;
using Utilite;
using GENRSA1;
using QUATEVIA;
using QUATEVIA.API.PP.UTILS;
using QUATEVIA.API.PP.UTILS.BD;

namespace ETAPESTT
{
	public class EtapTrait
	{
		/// <summary>
		/// Path of the correspondence (TRA) file. AppelGenrsap sets it, and CtlValorisationRSF
		/// later passes it on as TRA_FileName, so it only holds a value after the grouping stage
		/// has run.
		/// </summary>
		private string sFileCorrespondance = "";
		// Attribut
		private OConfig		CnfCur;
		/// <summary>
		/// Supplies sDataConnexion for every OLE DB step in this class, and performs TraitFicComp
		/// inside Traitement, so it must be assigned before Traitement.
		/// </summary>
		private TraitUM TraitCur;
		public string g_Rss="";
		public string g_RssIni ="";
		public string g_Fact="";
		public string g_FicFactErr="";
		public string g_FicMerge="";
		public string g_FicMergeErr="";
		/// <summary>
		/// Filled from the ini key FicRsa by EcritGlobales. CtlValorisationRSF reads it after
		/// RenomFicComp has copied rsa.sor to that path.
		/// </summary>
		public string g_FicRsa="";
		public string g_FicRsaErr="";
		public string g_FicRsaDiff="";
		public string g_LogGenrsap="";
		public string g_LogGeneral="";
		public string g_FicRsfa="";
		public string g_FicFact="";
		public string g_FicUM="";
		public string g_FicUMansi="";

		/// <summary>
		/// Filled from FicCltFact by EcritGlobales; this is the same path CompListFact writes in
		/// AppelMerge.
		/// </summary>
		public string g_FicCltFact="";
		public string g_FicCltLog="";
		public string g_FicCltErr="";
		public string g_FicCltRsfLog="";

		// Atttribut pour éclatement des paramètres du fichier
		private string Finess = string.Empty;
		/// <summary>
		/// Together with Finess and Periode, set through the public properties and joined as
		/// "FINESS.ANNEE.PERIODE" by MajParam and Initialise; NomFicTt builds the same pattern from
		/// the ini instead.
		/// </summary>
		private string Annee = string.Empty;
		private string Periode = string.Empty;
		private string SgnAPP  = string.Empty;
		/// <summary>
		/// Computed by CalcCtlCNAM during Initialise and handed to the backup object.
		/// </summary>
		private string sSgnCNAM  = string.Empty;
		/// <summary>
		/// Written by AppelSauvegarde and read by CreaZip, so the backup stage must run before the
		/// export stage.
		/// </summary>
		private string sSgnDATIM= string.Empty; 

		/// <summary>
		/// Both helper objects are created in the constructor; MajParam and Initialise create them
		/// again if Dispose has set them to null.
		/// </summary>
		private OExportation OExpCurr;
		private OSauvegarde  OSvCurr;
		// Pour l export
		private string FichierExp = string.Empty;

		// Attribut pour les entetes et enregistrement utilisés

		private string Entete = string.Empty;
		private string FicRssEnt = string.Empty;
		private string FicRssUtl = string.Empty;
		private string FicUmEnt = string.Empty;
		private string FicRsfEnt = string.Empty;
		/// <summary>
		/// Receives, through the out parameter of CreaFicEpur in AppelFactureNew, the path of the
		/// cleaned invoice file; CtlValorisationRSF uses it later as RSF_FileName.
		/// </summary>
		private string FicRsfAnsi = string.Empty;
		private string sFicUmDef = string.Empty;
		/// <summary>
		/// Supplies the BasePath for the two duplicate-detection logs. Initialise registers those
		/// files here, and Dispose deletes them.
		/// </summary>
		private TempFileCollection TmpCol; 
		/// <summary>
		/// Only the helper objects are created here; configuration, paths and signatures are all
		/// set later by the caller and by Initialise.
		/// </summary>
		public EtapTrait()
		{  
			OExpCurr = new OExportation();
			OSvCurr = new OSauvegarde();
			TmpCol = new System.CodeDom.Compiler.TempFileCollection();
		}

		/**********************************************************************/
		/* Concernant la définition des attributs                             */
		/**********************************************************************/
		public OConfig OCnfCur
		{
			get
			{
				return CnfCur ;
			}
			set
			{
				CnfCur = value ;
			}
		}
		public TraitUM OTraitCur
		{
			get
			{
				return TraitCur ;
			}
			set
			{
				TraitCur = value ;
			}
		}
		public string sFINESS
		{
			get
			{
				return Finess ;
			}
			set
			{
				Finess = value ;
			}
		}
		public string sANNEE
		{
			get
			{
				return Annee ;
			}
			set
			{
				Annee = value ;
			}
		}
		public  string sPERIODE
		{
			get
			{
				return Periode ;
			}
			set
			{
				Periode = value ;
			}
		}
		public  string sSgnAPP
		{
			get
			{
				return SgnAPP ;
			}
			set
			{
				SgnAPP = value;
			}
		}

		/// <summary>
		/// The setter copies an existing file into OCnfCur.sDirSauvIn, overwriting any file of the
		/// same name, and keeps the path of the copy. A path that does not exist is ignored and the
		/// previous value stays. OCnfCur must therefore be set first.
		/// </summary>
		public string sFicRssEnt
		{
			get
			{
				return FicRssEnt;
			}
			set 
			{
				if (File.Exists(value))
				{
					FileInfo NewFicRss = new FileInfo(value);
					File.Copy(NewFicRss.FullName,OCnfCur.sDirSauvIn +"\\"+NewFicRss.Name,true);
					FicRssEnt = OCnfCur.sDirSauvIn + "\\" + NewFicRss.Name;
				}
			}
		}

		/// <summary>
		/// Same copy-into-sDirSauvIn rule as sFicRssEnt.
		/// </summary>
		public string sFicRssUtl
		{
			get
			{
				return FicRssUtl;
			}
			set 
			{
				if (File.Exists(value))
				{
					FileInfo NewFicRss = new FileInfo(value);
					File.Copy(NewFicRss.FullName,OCnfCur.sDirSauvIn +"\\"+NewFicRss.Name,true);
					FicRssUtl = OCnfCur.sDirSauvIn + "\\" + NewFicRss.Name;
				}
			}
		}
	
		/// <summary>
		/// Same copy-into-sDirSauvIn rule as sFicRssEnt.
		/// </summary>
		public string sFicUmEnt
		{
			get
			{
				return FicUmEnt;
			}
			set
			{
				if (File.Exists(value))
				{
					FileInfo NewFicUm = new FileInfo(value);
					File.Copy(NewFicUm.FullName, OCnfCur.sDirSauvIn + "\\" + NewFicUm.Name, true);
					FicUmEnt = OCnfCur.sDirSauvIn + "\\" + NewFicUm.Name;
				}
			}
		}
	
		/// <summary>
		/// Unlike the other file setters, a missing file throws here, and the destination is not
		/// derived from the value: it is copied to the fixed path Initialise stores in FicRsfEnt,
		/// so Initialise must run before this setter.
		/// </summary>
		public string sFicRsfEnt
		{
			get
			{
				return FicRsfEnt;
			}
			set
			{
				if (!File.Exists(value))
				{
					throw new FileNotFoundException("Le fichier de RSF n'existe pas, veuillez le modifier" + Environment.NewLine);
				}
				// The overwrite flag lets a second assignment replace the RSF copy from an earlier
				// one under the same name.
				File.Copy(value, FicRsfEnt, true);
			}
		}

		/// <summary>
		/// Name built from TmpCol.BasePath plus a fixed suffix; Initialise registers the same two
		/// names, and GestLog moves these files to the FicDblLog/FicDblErr paths.
		/// </summary>
		public string sLogSejDblTra
		{
			get
			{
				return TmpCol.BasePath + "sejdbltra.txt";
			}
		}

		public string sLogSejDblTraErr
		{
			get
			{
				return TmpCol.BasePath + "sejdbltra.err.txt";
			}
		}


		/// <summary>
		/// Read-only; the export object itself decides the name.
		/// </summary>
		public string sFicExp
		{
			get
			{
				return OExpCurr.sNomExp;
			}
		}

		public string sEntete
		{
			get
			{
				return Entete;
			}
			set
			{
				Entete = value;
			}
		}
	

		/**********************************************************************/
		/* Met à jour les paramètres sur les opérations                       */
		/**********************************************************************/
		public void MajParam()
		{
			if (OExpCurr == null)
				OExpCurr = new OExportation();

			if (OSvCurr == null)
				OSvCurr = new OSauvegarde();

			// The key is FINESS, year and period joined by dots, for example "123456789", "2008"
			// and "3" give "123456789.2008.3"; both helper objects receive the same key.
			string sParam=sFINESS + "." +sANNEE + "."+ sPERIODE; 
			OExpCurr.MajParam(sParam);
			OSvCurr.MajParam(sParam);
		}// fin procédure MajParam

		/**********************************************************************/
		/* Initialise les objets d'exportation et de sauvegarde               */
		/**********************************************************************/
		public void Initialise()
		{
			// The helpers are recreated if absent, so Initialise can also be called again after
			// Dispose.
			if (OExpCurr == null)
				OExpCurr = new OExportation();

			if (OSvCurr == null)
				OSvCurr = new OSauvegarde();

			// The configuration must be attached before OSvCurr.Initialise, which runs on the next
			// lines.
			OExpCurr.OConfCurr = OCnfCur;
			OSvCurr.OConfCurr = OCnfCur;
			OSvCurr.Initialise();

			// The CNAM signature is a hash over the grouping tables and libraries (see
			// CalcCtlCNAM); a missing file raises an OException here, before any processing
			// starts.
			sSgnCNAM = CalcCtlCNAM(OCnfCur);
			OExpCurr.sSgnAppli = sSgnAPP;
			OSvCurr.sSgnCNAM = sSgnCNAM;

			// Registered with keepFile false, so TmpCol.Delete in Dispose removes them if GestLog
			// has not already moved them.
			TmpCol.AddFile(TmpCol.BasePath + "sejdbltra.txt", false);
			TmpCol.AddFile(TmpCol.BasePath + "sejdbltra.err.txt", false);

			// For example, with FINESS "123456789", year "2008" and period "3", the path becomes
			// sDirSauvIn\123456789.2008.3.rsf.txt. The sFicRsfEnt setter copies into this path.
			FicRsfEnt = OCnfCur.sDirSauvIn + "\\" + sFINESS + "." +sANNEE + "." + sPERIODE + ".rsf.txt";		
		}

		/**********************************************************************/
		/* Traitement d'un fichier                                            */
		/**********************************************************************/
		public void Traitement(string sNomFicRss, string sNomFicRsf, string sNomFicUm)
		{		
			// Order matters. AppelGenrsap writes the ini paths and the file rsap1.$$$,
			// AppelFactureNew produces fact.$$$, and AppelMerge consumes both. RenomFicComp must
			// follow the merge and TraitFicComp, because it copies their .sor files.
			// CtlValorisationRSF reads those copies, and CreaZip needs the signature from
			// AppelSauvegarde.
			try
			{	
				AppelGenrsap(sNomFicRss);
				AppelFactureNew(sNomFicRsf);
				AppelMerge();
				NettoyFicGen();
				// The UM stage receives the base name from the ini, the same name EcritIniAgraf
				// used for every output.
				OTraitCur.TraitFicComp(sNomFicUm, NomFicTt());
				RenomFicComp();
				CtlValorisationRSF();
				GestLog();
				AppelSauvegarde();
				CreaZip();
			}										
			catch(Exception e)
			{
				// Every failure is rethrown labelled "TRAITEMENT". Only the message and the
				// InnerException of the caught exception are carried over.
				throw new OException("TRAITEMENT" + Environment.NewLine + e.Message ,e.InnerException);
			}
			finally
			{
				// GestLog runs again here on success and on failure, so the XML report is
				// rewritten even when a stage throws. After a successful run it has already been
				// produced once inside the try block.
				GestLog();
				SuppFicGen();
				// Temporary files in the application folder and the configuration's working
				// folders are cleared whatever the outcome.
				OCnfCur.DeleteDossiers();
			}

		} //fin Traitement

		/**********************************************************************/
		/* Ecriture de la clé INI par rapport à la DLL GENRSAP                */
		/**********************************************************************/
		// DLL Genrsap
		private void AppelGenrsap(string sFicPath)
		{
			// On écrit les sorties dans agraf.ini
			// (Pour Control Rsa)
			EcritIniAgraf();
			// EcritIniAgraf must come first, because EcritGlobales reads back the values it has
			// just written.
			EcritGlobales();
			// On génère le fichier de correspondances.
			string sNomFicTra = OCnfCur.sDirSauvOut + "\\" + NomFicTt() + ".tra.txt";
			// The correspondence file sits in sDirSauvOut under the base name with ".tra.txt". It
			// is kept in a field for the valuation control later on.
			sFileCorrespondance = sNomFicTra;
			try
			{
				// Tout d'abord il est nécessaire de contrôler la structure du RSS
				AppGenrsap(sFicPath, sNomFicTra);
				TrtFicTRA(sFicPath, sNomFicTra, sFicRsfEnt);
			}
			catch (Exception e)
			{
				throw new OException("ANONYMISATION" + Environment.NewLine + e.Message, e.InnerException);
			}
		}
		/// <summary>
		/// The external grouping call returns 1 or 2 to report failure, and each becomes an
		/// exception. Any other return value, 0 included, lets processing continue. Its files
		/// rsap1.$$$, diffghm.rsa and genrsap.log in sDirApp are consumed later by AppMerge and
		/// GestLog.
		/// </summary>
		private void AppGenrsap(string sFicEnt, string sNomFicTra)
		{
			string sVersion = OCnfCur.RenvoiVersionLogiciel();
			try
			{
				switch (AppelDllExternes.goGenrsa(sFicEnt, OCnfCur.sDirApp+"\\rsap1.$$$", 1, OCnfCur.sDirApp+"\\diffghm.rsa",
					OCnfCur.sDirApp + "\\genrsap.log", OCnfCur.sDirTab + @"\", OCnfCur.sDirWks + @"\temp\ium.res.txt", 2, sVersion, sNomFicTra))
				{
					case 1 :
						// Problème d'ouverture de fichier d'entrée
						throw new Exception("Problème d'ouverture de fichier d'entrée");

					case 2 :
						// Problème de génération d'un fichier de sortie
						throw new Exception("Problème dans la génération du fichier d'UM");
				}							
			}
			catch (Exception e)
			{
				throw new OException("Problème dans le traitement des fichiers RSS-groupés" + Environment.NewLine + e.Message, e.InnerException);
			}
		}

		// Contrôle et couplage des factures dans le cas d'une utilisation des dates réelles d'entrée et de 
		// sortie.
		private void TrtFicTRA(string sFicRss, string sNomFicTra, string sNomFicRsf)
		{
			// The pipeline runs in this order: the TRA file is imported into TMPTRA; any duplicate
			// RSS number stops the run; the RSS numbers of the invoice file are imported into
			// T_RSF_NORSS; TRA rows without an invoice are deleted; the TRA file is rewritten from
			// the remaining rows; each line is given a sequence prefix.
			ImporterTRA(sNomFicTra, "TMPTRA");
			// Recherche des éventuels doublons dans le fichier de séjours (remarque peut aussi se caser
			// dans ControlSejour)
			RechSejDbl(sFicRss, sNomFicTra, "TMPTRA");
			// The invoice file passed here is the copy whose path Initialise computed;
			// CreaFicRsfTmp reduces it to one RSS number per line before import.
			ImporterRSSRSF(CreaFicRsfTmp(sNomFicRsf), "T_RSF_NORSS");
			RenumTRA("TMPTRA", "T_RSF_NORSS");
			// This must follow RenumTRA, so that the rewritten file contains only rows that have a
			// matching invoice.
			CreaTraOqn(sNomFicTra, "TMPTRA");
			// This must come last, because it prefixes the lines of the file CreaTraOqn has just
			// rewritten.
			CreaFicCorrIndRsa(sNomFicTra);
		}

		/// <summary>
		/// Exports the rows that RenumTRA left in the TRA table back to the TRA file on disk.
		/// </summary>
		private void CreaTraOqn(string sNomFicTra, string sNomTabTra)
		{
			StreamWriter sw = new StreamWriter(sNomFicTra + ".def", false, Encoding.Default);
			BDLib DBlib = new BDLib(OTraitCur.sDataConnexion);
			OleDbConnection wconnexion = new OleDbConnection(OTraitCur.sDataConnexion);
			OleDbCommand wrequete = new OleDbCommand();
			try
			{
				wconnexion.Open();
				wrequete.Connection = wconnexion;
				wrequete.CommandText = "SELECT NUMRSS,NUMLIG,NUMADMIN,DATENT,GHM FROM " + sNomTabTra;
				OleDbDataReader wreader = wrequete.ExecuteReader();
				try
				{
					while (wreader.Read())
					{
						// The lines are rewritten in the fixed widths declared in ImporterTRA (7,
						// 10, 20, 8, 6), NUMLIG zero-padded. The file is later read back by
						// position, so these widths must stay in step with that schema.
						sw.WriteLine("{0}{1}{2}{3}{4}", wreader["NUMRSS"].ToString().PadRight(7, ' '), wreader["NUMLIG"].ToString().PadLeft(10, '0'), wreader["NUMADMIN"].ToString().PadRight(20, ' '), wreader["DATENT"].ToString().PadLeft(8, ' '), wreader["GHM"].ToString().PadLeft(6, ' '));
					}
				}
				catch (Exception wE)
				{
					throw wE;
				}
				finally
				{
					if (wreader != null)
					{
						// On ferme le Reader et la connexion
						wreader.Close();
					}
				}
			}
			catch (Exception wexcp)
			{
				throw new OException("Séjours sans factures" + Environment.NewLine + wexcp.Message, wexcp.InnerException);
			}
			finally
			{
				if (wrequete != null)
					wrequete.Dispose();
				if (wconnexion != null)
					wconnexion.Dispose();
				sw.Close();
			}
			if (File.Exists(sNomFicTra))
				File.Delete(sNomFicTra);
			// The ".def" file is written next to the TRA file and then renamed over it, so the TRA
			// file is only replaced after the full export has succeeded. If the export throws, the
			// stream is still closed and the original TRA file stays untouched.
			Util.Rename(sNomFicTra + ".def", sNomFicTra);
		}

		/// <summary>
		/// Produces norss_rsf.txt in sDirWks, holding the 7 characters at offset 10 of each
		/// non-blank line. The first line is skipped only when it is exactly 59 characters long.
		/// For a line "RRRRRRRRRR1234567…", the output is "1234567". A non-blank line shorter than
		/// 17 characters makes Substring throw, and the catch turns that into an OException.
		/// </summary>
		private string CreaFicRsfTmp(string sNomFicRsf)
		{
			string sNomFicSortie = OCnfCur.sDirWks + "\\norss_rsf.txt";
			StreamReader sr = new StreamReader(sNomFicRsf, Encoding.Default);
			StreamWriter sw = new StreamWriter(sNomFicSortie, false, Encoding.Default);
			try
			{
				string strLigne = string.Empty;
				int compteur = 0;
				while ((strLigne = sr.ReadLine()) != null)
				{
					compteur++;
					if (strLigne.Trim() != string.Empty)
					{
						if (!(strLigne.Length == 59 && compteur == 1))
						{
							sw.WriteLine(strLigne.Substring(10, 7));
						}
					}
				}
			}
			catch
			{
				throw new OException("Création du fichier temporaire de facture: TRA " + Environment.NewLine);
			}
			finally
			{
				sw.Close();
				sr.Close();
			}
			return sNomFicSortie;
		}

		// Cette procédure permet de supprimer les enregistrements de TRA, en trop, c'est a dire lors de NO RSS non présent dans le chainage
		// C'est donc les erreurs listées lors du couplage dans le fichier .ano.err.txt
		private void RenumTRA(string sNomTabTra, string sNomTabRsf)
		{
			// Finds the TRA rows whose RSS number has no invoice in the RSF table, and deletes
			// them.
			BDLib BdRenum = new BDLib(OTraitCur.sDataConnexion);
			OleDbConnection wconnexion = new OleDbConnection(OTraitCur.sDataConnexion);
			OleDbCommand wrequete = new OleDbCommand();
			try
			{
				// The work table COPY_TRA is dropped and rebuilt on every call, so it holds only
				// the current TRA numbers.
				BdRenum.doREQ_ACT("DROP TABLE COPY_TRA");
				BdRenum.doREQ_ACT("CREATE TABLE COPY_TRA(NUMRSS TEXT(7))");
				BdRenum.doREQ_ACT("INSERT INTO COPY_TRA(NUMRSS) SELECT NUMRSS FROM " + sNomTabTra);
				// TRA numbers are padded to 7 characters, while ImporterRSSRSF trims the RSF
				// numbers. Trimming here makes the join compare the same text; "123    " then
				// matches "123".
				BdRenum.doREQ_ACT("UPDATE COPY_TRA SET NUMRSS = TRIM(NUMRSS)");
				BdRenum.doREQ_ACT("CREATE INDEX ID4 ON COPY_TRA(NUMRSS)");
				
				wconnexion.Open();
				wrequete.Connection = wconnexion;
				// The left join with an Is Null test keeps only the TRA numbers that have no RSF
				// row. CLNG sorts them numerically, so "9" comes before "10".
				wrequete.CommandText = "SELECT COPY_TRA.NUMRSS FROM COPY_TRA LEFT JOIN " + sNomTabRsf + " ON COPY_TRA.NUMRSS = " + sNomTabRsf + ".NUMRSS WHERE ((" + sNomTabRsf + ".NUMRSS) Is Null) ORDER BY CLNG(COPY_TRA.NUMRSS)";
				OleDbDataReader wreader = wrequete.ExecuteReader();
				try
				{
					string sNumRssATester = string.Empty;
					// Each missing number deletes every TMPTRA row whose trimmed NUMRSS equals it.
					// Single quotes are doubled to keep the SQL literal intact.
					while (wreader.Read())
					{
						// On récupère les index de chacun des NumRss en erreur
						sNumRssATester = wreader["NUMRSS"].ToString();
						// On supprime les lignes posant pb 
						BdRenum.doREQ_ACT("DELETE * FROM " + sNomTabTra + " WHERE TRIM(NUMRSS)='" + sNumRssATester.Replace("'", "''") + "'");
					}
				}
				catch (Exception wE)
				{
					throw wE;
				}
				finally
				{
					if (wreader != null)
					{
						// On ferme le Reader et la connexion
						wreader.Close();
					}
				}
			}
			catch (Exception wexcp)
			{
				throw new OException("Séjours sans factures" + Environment.NewLine + wexcp.Message, wexcp.InnerException);
			}
			finally
			{
				if (wrequete != null)
					wrequete.Dispose();
				if (wconnexion != null)
					wconnexion.Dispose();
			}
		}

		/// <summary>
		/// Rewrites the TRA file with a 10-digit, zero-padded line counter starting at 1 in front
		/// of each line. The first line gets "0000000001", the second "0000000002", and so on. The
		/// result goes to a .def file that then replaces the original.
		/// </summary>
		private void CreaFicCorrIndRsa(string sNomFicTra)
		{
			StreamReader sr = new StreamReader(sNomFicTra, Encoding.Default);
			StreamWriter sw = new StreamWriter(sNomFicTra + ".def", false, Encoding.Default);
			string str = sr.ReadLine();
			int compteur = 1;
			while (str != null)
			{
				sw.WriteLine(compteur.ToString("0000000000") + str);
				compteur++;
				str = sr.ReadLine();
			}
			sr.Close();
			sw.Close();
			if (File.Exists(sNomFicTra))
				File.Delete(sNomFicTra);
			Util.Rename(sNomFicTra + ".def", sNomFicTra);
		}

		/// <summary>
		/// Writes a summary of duplicated RSS numbers to the temporary sejdbltra.txt. When any
		/// exist, it also writes a "NUMRSS;NUMADMIN" list and throws, which stops Traitement.
		/// </summary>
		private void RechSejDbl(string sFicRss, string sNomFicTra, string sNomTable)
		{
			DataTable dt = new DataTable();
			StreamWriter sw = new StreamWriter(sLogSejDblTra, false, Encoding.Default);
			try
			{
				QUATEVIA.API.PP.UTILS.BD.BDLib DB = new QUATEVIA.API.PP.UTILS.BD.BDLib(OTraitCur.sDataConnexion);

				// The query names TMPTRA directly, so it checks the table ImporterTRA has just
				// filled. FIRST(NUMADMIN) reports one administrative number per duplicated RSS.
				dt = DB.doREQ_SEL_DT("SELECT NUMRSS, FIRST(NUMADMIN) AS NUMADMIN FROM TMPTRA GROUP BY NUMRSS HAVING COUNT(*) > 1","TMP");

				sw.WriteLine();
				sw.WriteLine();
				sw.WriteLine("/***DETECTION DES N° DE RSS EN DOUBLONS DANS LE FICHIER DE SEJOURS***/");
				sw.WriteLine();
				sw.WriteLine("Nombre de doublons détectés:" + "\t" + "{0}", dt.Rows.Count);
				sw.WriteLine();
				// Zero duplicates leaves only the summary with a count of 0, and processing goes
				// on.
				if (dt.Rows.Count > 0)
				{
					StreamWriter swdbl = new StreamWriter(sLogSejDblTraErr, false, Encoding.Default);
					try
					{
						sw.WriteLine("Des doublons ont été détectés dans le fichier de séjours suivant: ");
						sw.WriteLine(sFicRss);
						sw.WriteLine();
						sw.WriteLine("Cela peut fausser la visualisation des séjours non valorisés.");
						sw.WriteLine("Veuiller corriger votre fichier de séjours.");
						sw.WriteLine();
						sw.WriteLine("La présence de doublons sur le N° de RSS peut être causée par : ");
						sw.WriteLine("- L'attribution d'un même n° de RSS pour plusieurs séjours (ou patients) différents ");
						sw.WriteLine("- Dans le cas d'un multi-RUM : les RUM constitutifs ne sont pas jointifs (pas les uns a la suite des autres) ");
						// Correspond à une erreur bloquante
						// On crée le fichier d'erreur
						swdbl.WriteLine("NUMRSS;NUMADMIN");
						// Writes one line per duplicated RSS number, for example "0000123;ADM42";
						// the file is closed in the finally block before the exception leaves.
						foreach (DataRow wrow in dt.Rows)
						{
							swdbl.WriteLine(wrow["NUMRSS"].ToString() + ";" + wrow["NUMADMIN"].ToString());
						}
						// This exception is caught and wrapped again below, then by AppelGenrsap
						// and Traitement, so the final message carries each label in turn.
						throw new OException("Des erreurs sur l'organisation des séjours a été détectée, veuillez corriger votre fichier de séjour" + Environment.NewLine);
					}
					catch (Exception we)
					{
						throw we;
					}
					finally
					{
						swdbl.Close();
						
					}
				}
			}
			catch (Exception wexcp)
			{
				// All failures, including the duplicate stop, come out labelled "Fichier de
				// correspondance".
				throw new OException("Fichier de correspondance" + Environment.NewLine + wexcp.Message, wexcp.InnerException);
			}
			finally
			{
				dt.Dispose();
				// Closing the log in finally ensures the summary is on disk when GestLog moves it
				// to FicDblLog, even after the duplicate stop.
				sw.Close();
			}
		}

		/// <summary>
		/// Loads the fixed-width TRA file into table sNomTable, using a layout file named
		/// schema.ini written beside it.
		/// </summary>
		private void ImporterTRA(string sNomFicAImporter, string sNomTable)
		{
			FileInfo wfi = new FileInfo(sNomFicAImporter);
			// The layout is written in the data file's own directory, with a section named after
			// the file. Any schema.ini already there is overwritten, and it is deleted again in
			// finally.
			StreamWriter sw = new StreamWriter(wfi.Directory + @"\schema.ini", false, Encoding.Default);
			BDLib DBlib = new BDLib(OTraitCur.sDataConnexion);
			sw.WriteLine("[" + wfi.Name + "]");
			sw.WriteLine("ColNameHeader=False");
			sw.WriteLine("Format=FixedLength");
			sw.WriteLine("MaxScanRows=10");
			sw.WriteLine("CharacterSet=ANSI");
			sw.WriteLine("col1=NUMRSS Char Width 7");
			sw.WriteLine("col2=NUMLIG Char Width 10");
			sw.WriteLine("col3=NUMADMIN Char Width 20");
			sw.WriteLine("col4=DATENT Char Width 8");
			sw.WriteLine("col5=GHM Char Width 6");
			sw.Close();
			try
			{
				// An existing table is dropped first, so the import always creates the table
				// afresh.
				if (DBlib.TableExists(sNomTable))
				{
					DBlib.doREQ_ACT("DROP TABLE " + sNomTable);
				}
				// Success is judged only by the table existing afterwards, as the check below
				// shows.
				DBlib.ImporterFichier(sNomFicAImporter, sNomTable, 1);
				if (!DBlib.TableExists(sNomTable))
				{
					throw new Exception("Problème lors de l'importation de la table [" + sNomTable + "]");
				}
				// The NUMRSS index serves the GROUP BY in RechSejDbl and the deletes in RenumTRA.
				DBlib.doREQ_ACT("CREATE INDEX ID2 ON " + sNomTable + "(NUMRSS)");
			}
			catch (Exception e)
			{
				throw new OException("Importation erronée" + Environment.NewLine + e.Message, e.InnerException);
			}
			finally
			{
				// This runs on success and on failure, so the layout file never outlives the
				// import.
				File.Delete(wfi.Directory + @"\schema.ini");
			}
		}

		/// <summary>
		/// Same import procedure as ImporterTRA, with a single 7-character NUMRSS column, matching
		/// the output of CreaFicRsfTmp.
		/// </summary>
		private void ImporterRSSRSF(string sNomFicAImporter, string sNomTable)
		{
			FileInfo wfi = new FileInfo(sNomFicAImporter);
			StreamWriter sw = new StreamWriter(wfi.Directory + @"\schema.ini", false, Encoding.Default);
			BDLib DBlib = new BDLib(OTraitCur.sDataConnexion);
			sw.WriteLine("[" + wfi.Name + "]");
			sw.WriteLine("ColNameHeader=False");
			sw.WriteLine("Format=FixedLength");
			sw.WriteLine("MaxScanRows=10");
			sw.WriteLine("CharacterSet=ANSI");
			sw.WriteLine("col1=NUMRSS Char Width 7");
			sw.Close();
			try
			{
				if (DBlib.TableExists(sNomTable))
				{
					DBlib.doREQ_ACT("DROP TABLE " + sNomTable);
				}
				DBlib.ImporterFichier(sNomFicAImporter, sNomTable, 1);
				if (!DBlib.TableExists(sNomTable))
				{
					throw new Exception("Problème lors de l'importation de la table [" + sNomTable + "]");
				}
				// Values are trimmed after import so that they compare equal to the trimmed
				// COPY_TRA values in RenumTRA.
				DBlib.doREQ_ACT("UPDATE " + sNomTable + " SET NUMRSS = TRIM(NUMRSS)");
				DBlib.doREQ_ACT("CREATE INDEX ID2 ON " + sNomTable + "(NUMRSS)");
			}
			catch (Exception e)
			{
				throw new OException("Importation erronée" + Environment.NewLine + e.Message, e.InnerException);
			}
			finally
			{
				File.Delete(wfi.Directory + @"\schema.ini");
			}
		}



		/// <summary>
		/// Converts sFicEntree with Any2ansi, using the output name and line-length bounds chosen
		/// by sParam. It returns the count of defective lines, or -1 when no line was counted or
		/// every line was defective. For example, 100 lines with 3 defects give 3, and 5 lines all
		/// defective give -1. An sParam other than RSS, UM or RSF leaves the output name empty and
		/// both bounds at 0.
		/// </summary>
		public long CreaFicEpur(string sFicEntree, out string sFicSortie, string sParam)
		{
			long lCptDefauts=0, lIndNbLi=0, lIndTotLi=0;
			int iLgMin=0, iLgMax=0;
			string lstDefauts="", sFicRes="";
			sFicSortie = OCnfCur.sDirWks + @"\temp\";
			Any2ansi ECR = new Any2ansi();

			// Bounds by kind: RSS 143 to 4301, UM exactly 17, RSF 10 to 200.
			switch (sParam)
			{
				case "RSS":
					// Nom des fichiers
					sFicRes = sFicSortie + "rss.txt";
					lstDefauts= OCnfCur.sDirLog + "\\LignesErr.log.txt";
					iLgMin = 143;
					iLgMax = 4301;
					break;
				case "UM":
					// Nom des fichiers
					sFicRes = sFicSortie + NomFicTt() + ".um.import.txt";
					lstDefauts= OCnfCur.sDirLog + "\\LignesErrUm.log.txt";
					iLgMin = 17;
					iLgMax = 17;
					break;
				case "RSF":
					// Nom des fichiers
					sFicRes = sFicSortie + "rsf.txt";
					lstDefauts= OCnfCur.sDirLog + "\\LignesErrFact.log.txt";
					iLgMin = 10;
					iLgMax = 200;					
					break;
			}
			// Any conversion exception is swallowed. The counters then stay at 0, so the method
			// returns -1, which is how callers see the failure.
			try
			{
				FileInfo ModeleCur = new FileInfo(sFicEntree);
				ECR.any2ansi(ModeleCur.FullName, sFicRes, lstDefauts, true, iLgMin, iLgMax, ref lIndTotLi, ref lIndNbLi, ref lCptDefauts);
			}
			catch {	}
			// The output path is returned even when the result is -1.
			sFicSortie = sFicRes;
			// Aucune ligne lue ou toutes les lignes en défaut
			if (lIndTotLi == 0 || lIndTotLi == lCptDefauts)
				return -1;
			return (lCptDefauts);				
		}
		// Procedure facture avec une date réelle
		private void AppelFactureNew(string sFicFacture)
		{
			// The RSF control writes its output files and logs into sDirWks\rsf; the folder is
			// emptied first so that only this run's logs are merged below.
			string sFicFactureCur = OCnfCur.sDirWks + @"\rsf";
			Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
			QUATEVIA.API.PP.MCO.AGRAF.ControlRSF wctlvar = new QUATEVIA.API.PP.MCO.AGRAF.ControlRSF();
			// The error log is opened in append mode, so lines from earlier runs written to the
			// same path stay in front of this run's errors.
			StreamWriter sCltErr = new StreamWriter(iniCur.IniReadValue("AGRAF", "FicCtlRsfErr"), true, Encoding.Default);

			// A return of -1 (file absent, empty, or every line rejected) ends the stage before
			// anything is written. The writer is closed explicitly because the finally block below
			// is not reached from here.
			if (CreaFicEpur(sFicFacture, out FicRsfAnsi, "RSF") == -1)
			{
				sCltErr.Close();
				throw new OException("Le fichier de factures n'existe pas ou est vide, veuillez le modifier" + Environment.NewLine);
			}

			// g_Fact is both the control's ResultFile and the input of AppFact, so both steps work
			// on the same file.
			g_Fact = OCnfCur.sDirApp + "\\rsf_tt.txt";
			// Destruction du dossier facture courant
			if (Directory.Exists(sFicFactureCur))
			{
				// Only files at the top level are removed; any subfolders remain.
				string[] sList = Directory.GetFiles(sFicFactureCur);
				foreach (string sCur in sList)
				{
					File.Delete(sCur);
				}
			}
			else
				Directory.CreateDirectory(sFicFactureCur);
			try
			{
				// Définition des variables du contrôle 
				// fichier de format
				wctlvar.FormatDescDir = OCnfCur.sDirFmt;
				// dossier en sortie
				wctlvar.OutputDir = sFicFactureCur;
				// dossier des fichiers de références
				wctlvar.ReferenceDir = OCnfCur.sDirRef;
				// dossier de fichier temporaire en réutilisant ceux de l'application
				wctlvar.TemporyDir = OCnfCur.sDirWks;
				//  fichier epuré à contrôler 
				wctlvar.FileToControl = FicRsfAnsi;
				//  fichier de sortie
				wctlvar.ResultFile = g_Fact;

				// The control reads FicRsfAnsi, the cleaned copy made by CreaFicEpur, not the raw
				// invoice file.
				wctlvar.VerifierRSF();

				//  fusion des fichiers contenant les logs dans le fichier d'erreurs du contrôle
				Util.ConcatFic(sFicFactureCur + "\\rsfinconnu.log.txt", sCltErr);
				// Each log is appended to the error file in a fixed order (unknown, a, b, c, h, i,
				// m, p).
				Util.ConcatFic(sFicFactureCur + "\\rsfa.log.txt", sCltErr);
				Util.ConcatFic(sFicFactureCur + "\\rsfb.log.txt", sCltErr);
				Util.ConcatFic(sFicFactureCur + "\\rsfc.log.txt", sCltErr);
				Util.ConcatFic(sFicFactureCur + "\\rsfh.log.txt", sCltErr);
				Util.ConcatFic(sFicFactureCur + "\\rsfi.log.txt", sCltErr);
				Util.ConcatFic(sFicFactureCur + "\\rsfm.log.txt", sCltErr);
				Util.ConcatFic(sFicFactureCur + "\\rsfp.log.txt", sCltErr);

				// The control's main log becomes FicCtlRsf; GestLog adds report section 2 only if
				// that file exists.
				Util.Rename(sFicFactureCur + "\\verifrsf.log.txt", iniCur.IniReadValue("AGRAF", "FicCtlRsf"));
				// Appel de la fonction DLL MERGE concernant la facture
				if (!AppFact(OCnfCur.sDirApp, g_Fact))
				{
					throw new OException("Problème lors du traitement des fichiers de facture");
				}
			}
			catch (Exception we)
			{
				throw we;
			}
			finally
			{
                // The writer is closed on every path after the control has started.
                sCltErr.Close();
			}
		}

		/// <summary>
		/// Returns false when lance_etape1 reports a non-zero code; its output fact.$$$ in
		/// sEtapFolder is what AppMerge passes to lance_etape2.
		/// </summary>
		private bool AppFact(string sEtapFolder, string sFact)
		{
			//  Appel de la procédure de traitement des factures
			CEtape1 e1 = new CEtape1();			
			try
			{
				// The folder is passed with a trailing backslash, and the file names are given
				// relative to it.
				int iRet = e1.lance_etape1(sEtapFolder + @"\", sFact, "fact.$$$", "C");
				if (iRet != 0)
				{
					return false;
				}
				return true;
			}
			catch
			{
				throw;
			}
		}


		// Procédure de contrôle RSA/RSF
		private void CtlValorisationRSF()
		{
			// Compares grouped stays with invoices using the rsa and rsfa copies, the cleaned RSF
			// file and the correspondence file, so it must run after RenomFicComp.
			QUATEVIA.API.PP.MCO.AGRAF.CtlSejOqn wctlvar = new QUATEVIA.API.PP.MCO.AGRAF.CtlSejOqn();
			try
			{
				wctlvar.ConnectionString = OTraitCur.sDataConnexion;
				wctlvar.FormatDescDir = OCnfCur.sDirFmt;
				wctlvar.RefDir = OCnfCur.sDirRef;
				wctlvar.WorkingDirectory = OCnfCur.sDirWks;
				wctlvar.LogDirectory = OCnfCur.sDirLog;

				// g_FicRsa and g_FicRsfa hold the paths that EcritGlobales read from the ini;
				// RenomFicComp copied the merge outputs to those paths.
				wctlvar.RSA_FileName = g_FicRsa;
				wctlvar.RSFA_FileName = g_FicRsfa;
				wctlvar.RSF_FileName = FicRsfAnsi;
				wctlvar.TRA_FileName = sFileCorrespondance;

				// On failure the message is relabelled "Controle valorisation" and thrown as a
				// plain Exception.
				wctlvar.ProcessControl();
			}
			catch (Exception e)
			{
				throw new Exception("Controle valorisation" + Environment.NewLine + e.Message);
			}
			finally
			{
				// The two generated logs are moved in finally, so a failed control still leaves
				// its logs under the FicValRsf/FicValRsfErr names that GestLog reads.
				Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
				// On déplace detail.log.csv
				// Rename des fichiers logs générés par ctl_mt2a.dll
				Util.Rename(OCnfCur.sDirLog + @"\ctl_mt2a.synth.log.txt", iniCur.IniReadValue("AGRAF","FicValRsf"));
				Util.Rename(OCnfCur.sDirLog + @"\ctl_mt2a.detail.log.csv", iniCur.IniReadValue("AGRAF","FicValRsfErr"));
			}
		}
		

		/// <summary>
		/// Returns the first line as header when its trimmed length is 57 to 59, otherwise an empty
		/// string. A 58-character first line is returned, and a 143-character one gives "". An
		/// empty file makes ReadLine return null, and the exception from Trim is caught, so the
		/// result is "".
		/// </summary>
		public string RechEnTete(string sPathFicRss)
		{
			StreamReader sr = new StreamReader(sPathFicRss, Encoding.Default);
			string sEnTete = string.Empty;
			try
			{
				string sLigneLue = sr.ReadLine();
				// The test uses the trimmed length, but the untrimmed line is returned.
				if (sLigneLue.Trim().Length >= 57 && sLigneLue.Trim().Length <= 59)
				{
					sEnTete = sLigneLue;
				}
			}
			catch 
			{
				// The StreamReader constructor sits outside this try, so an unreadable path still
				// throws to the caller.
				return sEnTete;
			}
			finally
			{
				sr.Close();
			}
			return sEnTete;
		}

		/// <summary>
		/// Copies the file to sDirWks\temp\rss.ssent.txt without its header: the first line is kept
		/// only when its trimmed length exceeds 59, so blank or short first lines are dropped.
		/// </summary>
		public string CreaFicSsEnTete(string sFicEntree)
		{
			FileInfo ficCur = new FileInfo(sFicEntree);
			FileInfo ficSortie = new FileInfo(OCnfCur.sDirWks  + @"\temp\rss.ssent.txt");
			StreamWriter swFicSsEnTete = new StreamWriter(ficSortie.FullName, false, Encoding.Default);
			StreamReader srCur = new StreamReader(ficCur.FullName, Encoding.Default);
			try
			{
				string sLigneLue = srCur.ReadLine();
				if (sLigneLue.Trim() != string.Empty)
				{
					// This 59 limit pairs with RechEnTete's 57 to 59 range, so a line taken as
					// header there is dropped here.
					if (sLigneLue.Trim().Length > 59)
					{
						swFicSsEnTete.WriteLine(sLigneLue);
					}
				}
				// The rest of the file is copied as it is.
				sLigneLue = srCur.ReadToEnd();
				swFicSsEnTete.Write(sLigneLue);
			}
			catch 
			{
				// Opération non bloquante, s'il n'y a pas d'entête dans le fichier de facture.
				return ficSortie.FullName;
			}
			finally
			{
				swFicSsEnTete.Close();
				srCur.Close();
			}
			return ficSortie.FullName;
		}

		/// <summary>
		/// Rebuilds rss.rtt.txt from a header line (written only when non-blank) followed by the
		/// headerless file. sFicSsEnTete is a name relative to sDossierTemp, and that input file is
		/// deleted afterwards.
		/// </summary>
		public string CreaFicDefEntete(string sDossierTemp, string sFicSsEnTete, string sEnTete)
		{
			FileInfo FicRss = new FileInfo(sDossierTemp + @"\rss.rtt.txt");
			FileInfo FicSsEnTete = new FileInfo(sDossierTemp + @"\" + sFicSsEnTete);
			StreamReader sr = new StreamReader(FicSsEnTete.FullName, Encoding.Default);
			StreamWriter sw = new StreamWriter(FicRss.FullName, false, Encoding.Default);
			// A blank header adds nothing, so the output is then a plain copy of the input.
			if (sEnTete.Trim() != "")
			{
				sw.WriteLine(sEnTete);
			}
			sw.Write(sr.ReadToEnd());
			sr.Close();
			sw.Close();
			// Both streams are closed before the source file is deleted.
			FicSsEnTete.Delete();
			return FicRss.FullName;
		}

		// Fonction pour appeler l'appel de la procédure Merge
		private void AppelMerge()
		{
			// Asks for the image disk in a loop until the merge succeeds and the ini flag
			// MAGIC/PBINI reads "0", or until the user cancels. It then runs the two following
			// merge steps and builds the invoice control list.
			Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
			//  Boucle sur l'appel de la procédure AppMerge jusqu'a ce que ça soit réussi
			bool bDone = false;
			try
			{
				// Each OK with the disk present runs AppMerge again, so a failed disk read repeats
				// the whole first merge step.
				while (bDone == false)
				{
					DialogResult iRes;
					iRes = MessageBox.Show("Insérer la disquette Image FOIN dans le lecteur A: Puis cliquez sur OK quand vous êtes prêt(e)","Disquette IMAGE foin",MessageBoxButtons.OKCancel,MessageBoxIcon.Information);
					if (iRes == DialogResult.OK)
					{
						// The disk is recognised only by the file A:\IMAGE existing.
						if (File.Exists("A:\\IMAGE"))
						{
							//  Appelle de la procédure allant lire le fichier RSA
							int iRet = AppMerge(OCnfCur.sDirApp);
							// Only code 1 stops the run; codes 2 to 4 show a warning and continue,
							// and any other code is silent.
							switch (iRet)
							{
								case 1:
									throw new OException("Problème de génération d'un fichier de sortie {1}");
								case 2: 
									MessageBox.Show("Il existe des séjours sans facture, les RSA correspondants ne seront pas transmis sur la plate-forme," + System.Environment.NewLine + " veuillez consulter le rapport Erreur de couplage","Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
									break;
								case 3: 
									MessageBox.Show("Il existe des factures sans séjour associé, ces erreurs sont bloquantes au niveau de la plate-forme e-PMSI," + System.Environment.NewLine + " veuillez consulter le rapport Erreur de couplage","Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
									break;
								case 4:
									MessageBox.Show("Vous avez un certain nombre d'erreur au niveau de la correspondance des séjours et des factures," + System.Environment.NewLine + " certaines de ces erreurs sont bloquantes au niveau de la plate-forme e-PMSI," 
										+ System.Environment.NewLine + " veuillez consulter le rapport Erreur de couplage" ,"Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
									break;
							}
							// This flag is read after AppMerge returns. Any value other than "0"
							// is treated as a disk read problem, and the loop asks again.
							string sIniPbDisk = iniCur.IniReadValue("MAGIC", "PBINI");
							if (sIniPbDisk != "0")
							{
								MessageBox.Show("Problème de lecture de la disquette image (fichier non trouvé ou détérioré)",
									"Avertissement",
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
							}
							else
							{
								bDone = true;
							}
						}
						else
						{
							MessageBox.Show("Problème de lecture de la disquette image (disquette ou fichier non trouvé)",
								"Avertissement",
								MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
						}
					}
					// Cancel is checked after the OK branch, so it is the only way out of the loop
					// besides success or a thrown exception.
					if (iRes == DialogResult.Cancel)
					{
						throw new OException("Traitement annulé" + Environment.NewLine);
					}
				}
				// Merge sur les unités médicales
				// sorties rsa.err, fact.err, rsfa.err
				if (!AppMerge2(OCnfCur.sDirApp) || !AppMerge2b(OCnfCur.sDirApp))
				{
					// The || stops at the first failure, so AppMerge2b does not run if AppMerge2
					// returns false; either failure stops the stage.
					throw new OException("Erreur dans la réalisation des fichiers de sortie {2}");
				}
				// lstfact.sor is produced by AppMerge2b just above, so this call depends on that
				// step having run.
				CompListFact(OCnfCur.sDirApp + "\\lstfact.sor", iniCur.IniReadValue("AGRAF","FicCltFact"));
			}
			catch (Exception e)
			{
				throw new OException("MERGE" + Environment.NewLine + e.Message ,e.InnerException);
			}
		}

		/// <summary>
		/// Copies lines of sFicLstFactEnt to sFicLstFactSor, prefixing each with FINESS, year and a
		/// two-digit period. For base name "123456789.2008.3", the prefix is "123456789200803".
		/// Copying stops at the first blank line or at end of file, because a null ReadLine appends
		/// nothing.
		/// </summary>
		private void CompListFact(string sFicLstFactEnt, string sFicLstFactSor)
		{
			StreamWriter swCur = new StreamWriter(sFicLstFactSor, false, Encoding.Default);
			StreamReader srCur = new StreamReader(sFicLstFactEnt, Encoding.Default);
			// The base name must have at least three dot-separated parts, or the indexing below
			// throws.
			string[] sTabNom = NomFicTt().Split(new char[] {'.'});
			StringBuilder sbCur = new StringBuilder("");
			sbCur.Append(srCur.ReadLine());
			// A file whose first line is blank produces an empty output file.
			while(sbCur.ToString().Trim() != "")
			{
				swCur.WriteLine("{0}{1}{2}{3}", sTabNom[0], sTabNom[1], sTabNom[2].PadLeft(2,'0'), sbCur.ToString());
				sbCur.Remove(0, sbCur.Length);
				sbCur.Append(srCur.ReadLine());
			}
			srCur.Close();
			swCur.Close();
		}
		// Procédure facture avec date réelle + Merge avec récupération d'un fichier de correspondance
		private int AppMerge(string sEtapFolder)
		{
			// Builds rsap.$$$ as one header line followed by the grouping output rsap1.$$$, then
			// runs lance_etape2 on it with fact.$$$. That writes rsa.sor and fact.sor, and its
			// return code goes to AppelMerge.
			CEtape2 e2 = new CEtape2();
			StreamWriter swFact = new StreamWriter(sEtapFolder + "\\rsap.$$$", false, Encoding.Default);
			StreamReader srFactAnsi = new StreamReader(sEtapFolder + "\\rsap1.$$$", Encoding.Default);
			try
			{
				// When no header was set through sEntete, a fixed line of question marks stands in
				// its place, so the file always starts with a header line.
				if (sEntete.Trim() == string.Empty)
				{
					swFact.WriteLine("?????????????????????????????????????????????????????????");
				}
				else
				{
					swFact.WriteLine(sEntete);
				}
				swFact.Write(srFactAnsi.ReadToEnd());
				// The writer is closed before the external call, so the file is complete on disk
				// when lance_etape2 opens it; closing again in finally does no harm.
				swFact.Close();
				return(e2.lance_etape2(sEtapFolder + @"\", "rsap.$$$", "fact.$$$", "rsa.sor", "fact.sor"));
			}
			catch (OException excep)
			{
				throw new OException("MERGE DLL" + Environment.NewLine + excep.Message);
			}
			finally
			{
				srFactAnsi.Close();
				swFact.Close();
			}
		}

		/// <summary>
		/// Turns rsfa.$$$ into rsfa.sor, which RenomFicComp later copies to FicRsfa.
		/// </summary>
		private bool AppMerge2(string sEtapFolder)
		{
			CEtape3 e3 = new CEtape3();
			return (e3.lance_etape3(sEtapFolder + @"\", "rsfa.$$$", "rsfa.sor"));
		}

		/// <summary>
		/// Turns lsterrfact.txt into lstfact.sor, the input of CompListFact.
		/// </summary>
		private bool AppMerge2b(string sEtapFolder)
		{
			CEtape4 e4 = new CEtape4();
			return (e4.lance_etape4(sEtapFolder + @"\", "lsterrfact.txt", "lstfact.sor"));
		}

		/// <summary>
		/// Prepares the backup and log folders before the outputs of the UM stage are written.
		/// </summary>
		public void NettoyFicGen()
		{
			try
			{
				if (!Directory.Exists(OCnfCur.sDirSauv))
				{
					Directory.CreateDirectory(OCnfCur.sDirSauv);
				}
				else
				{
					// Only generated output types are removed from the backup folder, one pattern
					// at a time. Files of other types are kept.
					foreach (string sMotif in "*.rsa,*.ano,*.ium,*.rsfa,*.txt,*.err,*.ctl".Split(','))
					{
						// SupprDossPattern reports deletion failures in a message box and does not
						// throw, so a locked file does not stop the run.
						SupprDossPattern (OCnfCur.sDirSauv, sMotif);
					}
				}
				// The log folder must exist before AppelSauvegarde lists the *.txt files in it.
				if (!Directory.Exists(OCnfCur.sDirLog))
				{
					Directory.CreateDirectory(OCnfCur.sDirLog);
				}
			}
			catch 
			{
				// Any failure here is replaced by a fixed message; the original text is not kept.
				throw new OException("Nettoyage erroné" + Environment.NewLine);
			}
		}
	

		/// <summary>
		/// Deletes every file at the top level of sDir. The first failing file ends the loop, and
		/// the user gets a message box instead of an exception, so the files after it remain.
		/// </summary>
		public void SupprDoss(string sDir)
		{
			DirectoryInfo DirCur = new DirectoryInfo(sDir);
			FileInfo [] fiCur = DirCur.GetFiles();
			try
			{
				for (int i =0;i<fiCur.Length;i++)
				{
					fiCur[i].Delete();
				}
			}
			catch 
			{
				MessageBox.Show("Erreur dans la suppression des fichiers du dossier " + DirCur.Name);
			}
		}

		/// <summary>
		/// Same as SupprDoss, limited to files matching sPattern.
		/// </summary>
		public void SupprDossPattern(string sDir, string sPattern)
		{
			DirectoryInfo DirCur = new DirectoryInfo(sDir);
			FileInfo [] fiCur = DirCur.GetFiles(sPattern);
			try
			{
				for (int i =0;i<fiCur.Length;i++)
				{
					fiCur[i].Delete();
				}
			}
			catch 
			{
				MessageBox.Show("Erreur dans la suppression des fichiers du dossier " + DirCur.Name);
			}
		}

		/// <summary>
		/// Called from the finally block of Traitement, so the application folder is cleared
		/// whether or not the run succeeded.
		/// </summary>
		public void SuppFicGen()
		{
			// On supprime les fichiers temporaires du dossier
			Utilite.Util.SupprTemp(OCnfCur.sDirApp);
		}

		// A chaque exécution d'un traitement, on recopie les fichiers *.sor 
		// sous les noms définis dans le fichier ini. On conserve une trace pour export ultérieur.
		public void RenomFicComp()
		{
			// File.Copy with overwrite replaces earlier outputs of the same name; a missing .sor
			// file makes it throw, and Traitement stops.
			Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
			// This copy is the file CtlValorisationRSF reads through g_FicRsa.
			File.Copy(OCnfCur.sDirApp + "\\rsa.sor", iniCur.IniReadValue("AGRAF", "FicRsa"),true);
			File.Copy(OCnfCur.sDirApp + "\\rsfa.sor", iniCur.IniReadValue("AGRAF", "FicRsfa"),true);
			// chainage.sor becomes the ".ano" file in sDirSauvOut, one of the patterns CreaZip
			// exports.
			File.Copy(OCnfCur.sDirApp + "\\chainage.sor", iniCur.IniReadValue("AGRAF", "FicMerge"), true);
		}

		/// <summary>
		/// Moves the generated logs to their ini names, then writes the XML report at LogGeneral.
		/// Each section is added only when its source file exists.
		/// </summary>
		public void GestLog()
		{
			Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
			// The report is overwritten on each call, so the second call from the finally block of
			// Traitement replaces the first.
			StreamWriter swGenLog = new StreamWriter(iniCur.IniReadValue("AGRAF", "LogGeneral"),false, Encoding.Default);
			try
			{
				/*****************************/
				/* Moves de certains fichiers */
				/******************************/
				Util.Rename(OCnfCur.sDirApp + "\\merge.res", iniCur.IniReadValue("AGRAF", "FicMergeErr"));
				// These renames take files from sDirApp before SuppFicGen clears that folder in
				// the finally block of Traitement.
				Util.Rename(OCnfCur.sDirApp + "\\fact.err", iniCur.IniReadValue("AGRAF", "FicFactErr"));
				Util.Rename(OCnfCur.sDirApp + "\\diffghm.rsa", iniCur.IniReadValue("AGRAF", "FicRsaDiff"));
				Util.Rename(OCnfCur.sDirApp + "\\genrsap.log", iniCur.IniReadValue("AGRAF", "LogGenrsap"));
				Util.Rename(OCnfCur.sDirWks + @"\temp\logUM.txt", iniCur.IniReadValue("AGRAF", "FicUMImportLog"));
				// Moving the temporary duplicate logs into the log folder keeps them after Dispose
				// deletes the registered temporary files.
				Util.Rename(sLogSejDblTra, iniCur.IniReadValue("AGRAF", "FicDblLog"));
				Util.Rename(sLogSejDblTraErr, iniCur.IniReadValue("AGRAF", "FicDblErr"));

				/*****************************/
				/* Création des fichiers XML    */
				/*******************************/
				swGenLog.WriteLine("<?xml version=" + '"' + "1.0" + '"' + " encoding=" +'"' +"ISO-8859-1"+ '"' + "?>");
				// The stylesheet reference points the report at module_log.xsl.
				swGenLog.WriteLine("<?xml:stylesheet href=" + '"' + "module_log.xsl" + '"' + " type=" + '"' + "text/xsl" +'"' +"?>");
				swGenLog.WriteLine("<RAPPORT>");
				// Section 1 depends on the grouping log, which exists only once AppGenrsap has
				// run.
				string sFicLu = iniCur.IniReadValue("AGRAF", "LogGenrsap");
				if (File.Exists(sFicLu))
				{
					swGenLog.WriteLine("<LOG>");
					swGenLog.WriteLine("<TAGNOM>1</TAGNOM>");
					swGenLog.WriteLine("<NOM><![CDATA[Compte-rendu Genrsap]]></NOM>");
					// Log text is inserted into CONT inside a CDATA section, so a "<" or "&" in a
					// log file stays text and the XML report stays well formed.
					swGenLog.WriteLine("<CONT name=\"\"><![CDATA[");
					StreamReader srCur = new StreamReader(sFicLu, Encoding.Default);
					swGenLog.Write(srCur.ReadToEnd());
					srCur.Close();
					swGenLog.WriteLine("]]></CONT>");
					swGenLog.WriteLine("<CONT name=\"A VOIR\"><![CDATA[");
					// The duplicate summary goes into the "A VOIR" block, inside the same CDATA
					// convention as the log text.
					Util.ConcatFic(iniCur.IniReadValue("AGRAF", "FicDblLog"),swGenLog);
					swGenLog.WriteLine("]]></CONT>");
					if (File.Exists(iniCur.IniReadValue("AGRAF", "FicDblErr")))
					{
						swGenLog.WriteLine("<FICERR name=\"\"><![CDATA[" + iniCur.IniReadValue("AGRAF", "FicDblErr") + "]]></FICERR>");
					}
					// This reference to the grouping difference file is written whether or not
					// that file exists.
					swGenLog.WriteLine("<FICERR name=\"Différence de groupage \"><![CDATA[" + iniCur.IniReadValue("AGRAF", "FicRsaDiff") + "]]></FICERR>");
					swGenLog.WriteLine("</LOG>");
				}
				// Section 2 appears only when the invoice control has renamed its log to
				// FicCtlRsf.
				sFicLu = iniCur.IniReadValue("AGRAF","FicCtlRsf");
				if (File.Exists(sFicLu))
				{
					swGenLog.WriteLine("<LOG>");
					swGenLog.WriteLine("<TAGNOM>2</TAGNOM>");
					swGenLog.WriteLine("<NOM><![CDATA[Rapport de contrôles sur factures]]></NOM>");
					swGenLog.WriteLine("<CONT name=\"\"><![CDATA[");
					StreamReader srCur = new StreamReader(sFicLu, Encoding.Default);
					swGenLog.Write(srCur.ReadToEnd());
					srCur.Close();
					swGenLog.WriteLine("]]></CONT>");
					// Error files are referenced by path in FICERR elements; their content is not
					// copied into the report.
					swGenLog.WriteLine("<FICERR name=\"\"><![CDATA[" + iniCur.IniReadValue("AGRAF", "FicCtlRsfErr") + "]]></FICERR>");
					if (File.Exists(iniCur.IniReadValue("AGRAF", "FicFactErr")))
					{
						swGenLog.WriteLine("<FICERR name=\"Erreurs sur factures \"><![CDATA[" + iniCur.IniReadValue("AGRAF", "FicFactErr") + "]]></FICERR>");
					}
					swGenLog.WriteLine("</LOG>");
				}
				// merge.err is read directly from sDirApp, not through an ini key.
				sFicLu = OCnfCur.sDirApp + "\\merge.err";
				if (File.Exists(sFicLu))
				{	
					swGenLog.WriteLine("<LOG>");
					swGenLog.WriteLine("<TAGNOM>3</TAGNOM>");
					swGenLog.WriteLine("<NOM><![CDATA[Erreur de couplage]]></NOM>");
					swGenLog.WriteLine("<CONT name=\"\"><![CDATA[");
					StreamReader srCur = new StreamReader(sFicLu, Encoding.Default);
					swGenLog.Write(srCur.ReadToEnd());
					srCur.Close();
					swGenLog.WriteLine("]]></CONT>");
					swGenLog.WriteLine("<FICERR name=\"\"><![CDATA[" + iniCur.IniReadValue("AGRAF", "FicMergeErr") + "]]></FICERR>");
					swGenLog.WriteLine("</LOG>");
				}
				// Section 6 is written before section 5, so the TAGNOM values in the file run 1,
				// 2, 3, 6, 5.
				sFicLu = iniCur.IniReadValue("AGRAF", "FicValRsf");
				if (File.Exists(sFicLu))
				{	
					swGenLog.WriteLine("<LOG>");
					swGenLog.WriteLine("<TAGNOM>6</TAGNOM>");
					swGenLog.WriteLine("<NOM><![CDATA[Détection des séjours non pris en compte dans la valorisation]]></NOM>");
					swGenLog.WriteLine("<CONT name=\"\"><![CDATA[");
					StreamReader srCur = new StreamReader(sFicLu, Encoding.Default);
					swGenLog.Write(srCur.ReadToEnd());
					srCur.Close();
					swGenLog.WriteLine("]]></CONT>");
					swGenLog.WriteLine("<FICERR name=\"\"><![CDATA[" + iniCur.IniReadValue("AGRAF", "FicValRsfErr") + "]]></FICERR>");
					swGenLog.WriteLine("</LOG>");
				}
				// Section 5 relies on the UM import log that was moved to FicUMImportLog above.
				sFicLu = iniCur.IniReadValue("AGRAF", "FicUMImportLog");
				if (File.Exists(sFicLu))
				{	
					swGenLog.WriteLine("<LOG>");
					swGenLog.WriteLine("<TAGNOM>5</TAGNOM>");
					swGenLog.WriteLine("<NOM><![CDATA[Rapport de l'importation du fichier d'information des UM]]></NOM>");
					swGenLog.WriteLine("<CONT name=\"\"><![CDATA[");
					StreamReader srCur = new StreamReader(sFicLu, Encoding.Default);
					swGenLog.Write(srCur.ReadToEnd());
					srCur.Close();
					swGenLog.WriteLine("]]></CONT>");
					swGenLog.WriteLine("<FICERR name=\"\"><![CDATA[" + iniCur.IniReadValue("AGRAF", "FicUMImportErr") + "]]></FICERR>");
					swGenLog.WriteLine("</LOG>");
				}
				swGenLog.WriteLine("</RAPPORT>");
			}
			finally
			{
				// The writer is closed even when a rename or a read throws, so a failed call can
				// leave a report that stops partway.
				swGenLog.Close();
			}
		}

		// Création du fichier de signature MANIF
		public static void CreaSignManif(string sFicASigner, string sFicManif)
		{
			// The hash of the whole file is computed by ControlIntegrite and written as the only
			// line of the manifest.
			string sHash = ControlIntegrite.CalculHashFile(sFicASigner);
			// Ecriture de la valeur de signature en clair 
			// dans le fichier manifeste
			StreamWriter SForManif = new StreamWriter(sFicManif, false, Encoding.Default);
			SForManif.WriteLine(sHash);
			SForManif.Close();
		}

		// Vérification de la signature à partir du fichier signé
		public static bool VerifSignManif(string sFicSigne, string sFicManif)
		{
			// The check is delegated to ControlIntegrite, given both the signed file and its
			// manifest.
			return(ControlIntegrite.VerifieIntegrite(sFicSigne, sFicManif));
		}


		// Sauvegarde des fichiers d'entrée et de sortie, avec les fichiers de log,
		// puis création de la signature DATIM.
		private void AppelSauvegarde()
		{
			// Récupération des fichiers de log
			string[] sList;
			// Adds every *.txt log to the backup, creates the backup of the input and output
			// folders, then signs the contents of both folders.
			try
			{	
				// récupération de tous les fichiers textes en sortie
				sList = Directory.GetFiles(OCnfCur.sDirLog, "*.txt");
				foreach (string sLog in sList)
				{
					// Only files at the top level of sDirLog ending in .txt are included.
					OSvCurr.AjoutSauvegarde(OCnfCur.sDirSauvOut, sLog);
				}
				/* Appel de la procédure de sauvegarde */
				OSvCurr.CreaSauvegarde(OCnfCur.sDirSauvIn, OCnfCur.sDirSauvOut);

				// Création signature DATIM et remplissage champ sSgnDATIM de OSvCurr
				OSvCurr.CreaFicSignDatim(Directory.GetFiles(OCnfCur.sDirSauvIn), Directory.GetFiles(OCnfCur.sDirSauvOut));

				// The file lists are taken after CreaSauvegarde, so the signature covers what the
				// backup step wrote; CreaZip reads this value.
				sSgnDATIM = OSvCurr.sSgnDATIM;
			}
			catch (Exception e)
			{
				throw new OException("SAUVEGARDE" + Environment.NewLine + e.Message ,e.InnerException);
			}
			finally
			{
				sList = null;
			}
		}

		// Méthode pour controler que l'on écrit pas dans l'installation AGRAF
		public bool isThePathCorrect(string sPath)
		{
			// 1- Chemin d'installation
			if (sPath.StartsWith(OCnfCur.sDirApp))
			{
				// The test is a case-sensitive prefix match on the path text against sDirApp; it
				// returns false after telling the user.
				MessageBox.Show("Chemin incorrect, vous ne pouvez enregistrer des fichiers dans le répertoire d'installation");
				return false;
			}

			return true;
		}
		/**********************************************************************/
		// Controle et Création des Zips nécessaires.
		private void CreaZip()
		{
			// For each pattern, only the first matching file in sDirSauvOut is exported; a pattern
			// with no match adds nothing.
			string[] sList, sMotifs = {"*.ano", "*.ium", "*.rsa", "*.ctl", "*.rsfa"};
			try
			{
				// Récupération des fichiers en sortie
				OExpCurr.sSgnDATIM = sSgnDATIM;

				// Each pattern matches one of the output names set in EcritIniAgraf.
				foreach (string spattern in sMotifs)
				{	
					sList = Directory.GetFiles(OCnfCur.sDirSauvOut, spattern);
					if (sList.Length > 0)
						OExpCurr.AjoutExport(sList[0]);
				}
				// The DATIM signature file made during AppelSauvegarde is always added after the
				// data files.
				OExpCurr.AjoutExport(OSvCurr.sFicSIGDATIM);
				// Génération du fichier Zip
				OExpCurr.GenereExport();
			}
			catch (Exception e)
			{
				throw new OException("EXPORTATION" + Environment.NewLine + e.Message ,e.InnerException);
			}
		}

		/**********************************************************************/
		// Fonction calculant la signature de l'application
		public string CalcCtlVersion()
		{
			// récupération des fichiers à signer
			string[] sList = new string[50];
			// The array holds exactly 50 entries and all 50 slots are filled below, so adding one
			// more path needs a larger array or the next assignment throws
			// IndexOutOfRangeException.
			int idxList=0;
			sList[idxList++] = OCnfCur.sDirApp + "\\agraf.exe";
			sList[idxList++] = OCnfCur.sDirApp + "\\ano1.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\any2csv.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\QuateviaBDLib.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\atihutils.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\QUATEVIAZipLib64.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\ControlIntegrite.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\CtlSejOqn.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\ctrlrsf.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\genrsa.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\GestionArchivePOP.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\leclc.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\libfg1010.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\magic.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\MCOPriRules.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\merge2.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\merge2b.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\merge.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\ZipLib64.dll";
			sList[idxList++] = OCnfCur.sDirTab + "\\arbredec.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\autorefs.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\ccamcara.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\codegeog.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\diag10cr.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\gestcomp.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\ghsinfo.tab";
			sList[idxList++] = OCnfCur.sDirFmt + "\\111_112.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\info_rsa.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\info_rsf.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\info_rsfa.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\info_rsfb.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\info_tra.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\module_genrsap.xsl";
			sList[idxList++] = OCnfCur.sDirFmt + "\\module_log.xsl";
			sList[idxList++] = OCnfCur.sDirFmt + "\\module_recap.xsl";
			sList[idxList++] = OCnfCur.sDirFmt + "\\rsf_a.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\rsf_b.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\rsf_c.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\rsf_h.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\rsf_i.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\rsf_m.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\rsf_p.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\RSS.fmt";
			sList[idxList++] = OCnfCur.sDirFmt + "\\style_genrsap.css";
			sList[idxList++] = OCnfCur.sDirFmt + "\\um_typum.fmt";
			sList[idxList++] = OCnfCur.sDirRef + "\\ccam.ref";
			sList[idxList++] = OCnfCur.sDirRef + "\\codeactersf.ref";
			sList[idxList++] = OCnfCur.sDirRef + "\\ghsght.ref";
			sList[idxList++] = OCnfCur.sDirRef + "\\tarif2007.txt";
			sList[idxList++] = OCnfCur.sDirRef + "\\tarif2007b.txt";
			// The version signature is computed over the application binaries, the tables, the
			// format files and the reference files listed above, in that order.
			try
			{
				// A missing or unreadable file surfaces as an OException labelled "Signature de
				// l'application erronée".
				return ControlIntegrite.CalculVersion(sList);
			}
			catch (Exception e)
			{
				throw new OException("Signature de l'application erronée" + Environment.NewLine + e.Message, e.InnerException);
			}
			finally
			{
				sList = null;
			}
		}
		/// <summary>
		/// Computes the CNAM signature over the seven grouping tables and the two grouping
		/// libraries; the array size 9 matches the nine paths exactly.
		/// </summary>
		private string CalcCtlCNAM(OConfig OCnfTt)
		{
			// récupération des fichiers CNAM fournis avec dll Genrsa
			string[] sList = new string[9];
			int idxList=0;			
			sList[idxList++] = OCnfCur.sDirTab + "\\arbredec.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\autorefs.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\ccamcara.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\codegeog.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\diag10cr.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\gestcomp.tab";
			sList[idxList++] = OCnfCur.sDirTab + "\\ghsinfo.tab";
			sList[idxList++] = OCnfCur.sDirApp + "\\genrsa.dll";
			sList[idxList++] = OCnfCur.sDirApp + "\\libfg1010.dll";
			try
			{
				// The result is stored in sSgnCNAM by Initialise and passed to the backup object.
				return ControlIntegrite.CalculVersion(sList);
			}
			catch (Exception e)
			{
				throw new OException("Signature CNAM erronée" + Environment.NewLine + e.Message, e.InnerException);
			}
			finally
			{
				sList = null;
			}
		}

		/**********************************************************************/
		//  Ecrit les fichiers en sortie d'AGRAF_NET dans agraf.ini
		//  pour piloter le contrôle des RSA
		public void EcritIniAgraf()
		{
			// Every output path of the run is written under the AGRAF section, built from
			// NomFicTt. For base name "123456789.2008.3", FicRsa becomes
			// sDirSauvOut\123456789.2008.3.rsa.
			Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
			// The base name is read once, so every key in this call shares the same FINESS, year
			// and period.
			string nomFicTt = NomFicTt();

			// Logs and error lists go to sDirLog, exported data files to sDirSauvOut, and
			// intermediate files to sDirWks or sDirApp.
			iniCur.IniWriteValue("AGRAF", "FicFactErr", OCnfCur.sDirLog  + "\\"+ nomFicTt + ".fact.err.txt");
			iniCur.IniWriteValue("AGRAF", "FicMerge", OCnfCur.sDirSauvOut + "\\" + nomFicTt + ".ano");
			iniCur.IniWriteValue("AGRAF", "FicMergeErr", OCnfCur.sDirLog + "\\" + nomFicTt + ".ano.err.txt");
			iniCur.IniWriteValue("AGRAF", "FicRsa", OCnfCur.sDirSauvOut + "\\" + nomFicTt + ".rsa");
			iniCur.IniWriteValue("AGRAF", "FicRsaErr", OCnfCur.sDirSauvOut + "\\" + nomFicTt + ".rsa.err");
			iniCur.IniWriteValue("AGRAF", "FicRsaDiff", OCnfCur.sDirLog  + "\\" + nomFicTt + ".rsa.dif.txt");
			// pour genrsap
			iniCur.IniWriteValue("AGRAF", "LogGeneral", OCnfCur.sDirFmt + "\\result_log.xml");
			iniCur.IniWriteValue("AGRAF", "LogGenrsap", OCnfCur.sDirLog  + "\\" + nomFicTt + ".log.txt");
			// pour facture
			iniCur.IniWriteValue("AGRAF", "FicRsfa", OCnfCur.sDirSauvOut + "\\" + nomFicTt+ ".rsfa");
			// The .ium output sits in sDirSauvOut, where CreaZip exports it with the other data
			// files.
			iniCur.IniWriteValue("AGRAF", "FicUMDef", OCnfCur.sDirSauvOut + "\\" + nomFicTt + ".ium");
			iniCur.IniWriteValue("AGRAF", "FicUMansi", OCnfCur.sDirWks + "\\temp\\" + nomFicTt + ".ium.txt");
			// pour import des UM
			iniCur.IniWriteValue("AGRAF", "FicUMImportErr", OCnfCur.sDirLog + "\\" + nomFicTt + ".ium.import.err.txt");
			iniCur.IniWriteValue("AGRAF", "FicUMImportLog", OCnfCur.sDirLog + "\\" + nomFicTt + ".ium.import.log.txt");
			// pour repérer les doublons
			iniCur.IniWriteValue("AGRAF", "FicDblErr", OCnfCur.sDirLog + "\\" + nomFicTt + ".dbl.err.txt");
			iniCur.IniWriteValue("AGRAF", "FicDblLog", OCnfCur.sDirLog + "\\" + nomFicTt + ".dbl.log.txt");

			iniCur.IniWriteValue("AGRAF", "FicFact", OCnfCur.sDirApp + "\\fact.sor");
			// The .ctl list, written by CompListFact, also sits in sDirSauvOut and is exported.
			iniCur.IniWriteValue("AGRAF", "FicCltFact", OCnfCur.sDirSauvOut + "\\" + nomFicTt + ".ctl");
			iniCur.IniWriteValue("AGRAF", "FicCtlRsf", OCnfCur.sDirLog + "\\" + nomFicTt + ".ctl.log.txt");
			iniCur.IniWriteValue("AGRAF", "FicCtlRsfErr", OCnfCur.sDirLog + "\\" + nomFicTt + ".ctl.err.txt");

			iniCur.IniWriteValue("AGRAF", "FicValRsf", OCnfCur.sDirLog + "\\" + nomFicTt + ".val.log.txt");
			iniCur.IniWriteValue("AGRAF", "FicValRsfErr", OCnfCur.sDirLog + "\\" + nomFicTt + ".val.err.txt");
			
		}


		/**********************************************************************/
		//  Lit les noms des fichiers de sortie dans agraf.ini
		//  et les range dans les variables globales
		public void EcritGlobales()
		{
			// Copies a subset of the AGRAF keys into the public g_ fields; run after
			// EcritIniAgraf, or the fields receive whatever values the ini held before.
			Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
			g_FicFactErr= iniCur.IniReadValue("AGRAF", "FicFactErr");
			g_FicMerge= iniCur.IniReadValue("AGRAF", "FicMerge");
			g_FicMergeErr= iniCur.IniReadValue("AGRAF", "FicMergeErr");
			g_FicRsa= iniCur.IniReadValue("AGRAF", "FicRsa");
			g_FicRsaErr= iniCur.IniReadValue("AGRAF", "FicRsaErr");
			g_FicRsaDiff= iniCur.IniReadValue("AGRAF", "FicRsaDiff");
			g_LogGeneral= iniCur.IniReadValue("AGRAF", "LogGeneral");
			g_LogGenrsap= iniCur.IniReadValue("AGRAF", "LogGenrsap");
			g_FicRsfa=  iniCur.IniReadValue("AGRAF", "FicRsfa");
			g_FicFact=  iniCur.IniReadValue("AGRAF", "FicFact");		
			g_FicUMansi = iniCur.IniReadValue("AGRAF", "FicUMansi");

			g_FicCltFact = iniCur.IniReadValue("AGRAF","FicCltFact");
			g_FicCltLog = iniCur.IniReadValue("AGRAF","FicCtlRsf");
		}

		/* Affichage d'un fichier de log dont le nom est lu dans le fichier ini */
		public void AfficheLog(string sVarLg)
		{
			// sVarLg names a key in the AGRAF section, for example "FicMergeErr"; the file at that
			// path is displayed.
			Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
			// Display is delegated to Util.Affiche with the path read from the ini.
			Util.Affiche(iniCur.IniReadValue("AGRAF", sVarLg));
		}

		/****************************************************************/
		/** Affichage du manuel                                        **/
		/****************************************************************/
		public void AfficheManuel()
		{
			// Process.Start opens sFicDoc with the program associated with its type; any failure
			// is reported with the PDF message.
			try
			{
				Process.Start(OCnfCur.sFicDoc);
			}
			catch
			{
				MessageBox.Show("Vous ne disposez pas de logiciel pour ouvrir les fichiers au format PDF. Le fichier ne peut s'ouvrir","Avertissement",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		/**********************************************************************/
		/* Recherche du FINESS dans le fichier RSS                            */
		/**********************************************************************/
		public void RechParamFiness(string sPathFicRss)
		{
			// On recherche la première ligne du fichier RSS pour rechercher le FINESS
			StreamReader sr = new StreamReader(sPathFicRss, Encoding.Default);
			// Opening and reading the first line happen outside the try, so an unreadable path
			// throws to the caller unwrapped.
			string sLigneLue = sr.ReadLine();
			string sNumFiness = string.Empty;
			try
			{
				// Lines whose trimmed length is 59 or less count as header lines and are skipped.
				while (sLigneLue.Trim().Length <= 59 && sLigneLue != null)
				{
					sLigneLue = sr.ReadLine();
				}
				// The FINESS number is the 9 characters at offset 15 of the first longer line; a
				// file without such a line fails and is reported as a format error.
				sNumFiness = sLigneLue.Substring(15, 9);
				Ini.IniFile ifi = new Ini.IniFile(OCnfCur.sFicIni);
				// Writing to Param/Finess changes the value NomFicTt reads, and with it every
				// output name built afterwards.
				ifi.IniWriteValue("Param", "Finess", sNumFiness);
			}
			catch
			{
				throw new OException("Recherche FINESS impossible, votre fichier est au mauvais format" + Environment.NewLine);
			}
			finally
			{
				sr.Close();
			}
		}

		/**********************************************************************/
		/* Concernant la mise à jour d'un nom de fichier type                 */
		/**********************************************************************/
		public string NomFicTt()
		{
			// Reads FINESS, year and period from the ini, not from the sFINESS, sANNEE and
			// sPERIODE properties, so both sources must agree for Initialise and the later stages
			// to use the same names.
			Ini.IniFile iniCur = new Ini.IniFile(OCnfCur.sFicIni);
			string sFINESS = iniCur.IniReadValue("Param","Finess");
			string sPERIODE = iniCur.IniReadValue("Param","PeriodeTri");
			string sANNEE = iniCur.IniReadValue("Param","Annee");

			// For example, Finess "123456789", Annee "2008" and PeriodeTri "3" give
			// "123456789.2008.3".
			return sFINESS + "." +sANNEE + "."+ sPERIODE ;
		}// fin procédure NomFicTt  

		// Cette Procédure permet de détruire les objets par dll
		public void Dispose()
		{
			// Both helpers are set to null after disposal; MajParam or Initialise can recreate
			// them.
			if (OExpCurr != null)
			{
				OExpCurr.Dispose();
				OExpCurr = null;
			}
			if (OSvCurr != null)
			{
				OSvCurr.Dispose();
				OSvCurr = null;
			}
			// File.Delete does nothing for files already moved away by GestLog, so files that were
			// renamed do not stop the loop.
			foreach (string sFileTmp in TmpCol)
			{
				File.Delete(sFileTmp);
			}
			// Deletes whatever the collection still tracks, including its own temporary base
			// files.
			TmpCol.Delete();
		}
	} // fin class EtapTrait
} //fin Namespace
