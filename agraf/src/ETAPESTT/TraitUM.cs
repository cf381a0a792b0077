using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using configuration;
using commun;
using any2cvs;
using System.IO;
using Ini;
using System.Windows.Forms;

namespace ETAPESTT
{
    public class TraitUM
    {
        private QUATEVIA.API.PP.UTILS.BD.BDLib OConn;
        private OConfig CnfCur;

        private int iACCESS = 1;
        private int iSQL_SERVER = 2;

        public string sDataConnexion = String.Empty;


        public string sFicUmIni = String.Empty;
        public string sFicRecapXml = String.Empty;

        private string Finess = String.Empty;
        private string Annee = String.Empty;
        private string Periode = String.Empty;
        private string NomFicEntOri = String.Empty;
        private string FicSejEnt = String.Empty;
        private string FicSejUtl = String.Empty;
        private string FicUmEnt = String.Empty;

        public TraitUM()
        {
        }

        #region GETTER ET SETTER
        public OConfig OCnfCur
        {
            get { return CnfCur; }
            set { CnfCur = value; }
        }

        public string sFiness
        {
            get { return Finess; }
            set { Finess = value; }
        }

        public string sAnnee
        {
            get { return Annee; }
            set { Annee = value; }
        }

        public string sPeriode
        {
            get { return Periode; }
            set { Periode = value; }
        }

        public string sFicSejEnt
        {
            set
            {
                if (!File.Exists(value))
                {
                    throw new FileNotFoundException("Le fichier d'entrée de séjour n'existe pas, veuillez le modifier" + Environment.NewLine );
                }

                NomFicEntOri = value;
                // Copy overwrites the existing work file; a missing source throws instead of
                // leaving an old copy in use.
                File.Copy(value, FicSejEnt, true);
            }
            get
            {
                return FicSejEnt;
            }
        }

        public string sFicSejUtl
        {
            set
            {
                // A missing optional file is ignored silently, so any earlier work copy stays in
                // place.
                if (File.Exists(value))
                {
                    File.Copy(value, FicSejUtl, true);
                }
            }
            get { return FicSejUtl; }
        }

        public string sFicUmEnt
        {
            set
            {
                if (File.Exists(value))
                {
                    File.Copy(value, FicUmEnt, true);
                }
            }
            get { return FicUmEnt; }
        }
        #endregion
        #region INITIALISATION DE LA CONFIGURATION
        public void Initialise()
        {

            sFicUmIni = @"fic_um.txt";
            sFicRecapXml = @OCnfCur.sDirFmt +  @"\result_def.xml";

            // Work copies share the "finess.annee.periode" prefix under temp; set sFiness, sAnnee
            // and sPeriode and call this before the file setters.
            FicSejEnt = OCnfCur.sDirWks + @"\temp\" + sFiness + "." + sAnnee + "." + sPeriode + ".rss.ini.txt";
            FicSejUtl = OCnfCur.sDirWks + @"\temp\" + sFiness + "." + sAnnee + "." + sPeriode + ".rss.txt";
            FicUmEnt = OCnfCur.sDirWks + @"\temp\" + sFiness + "." + sAnnee + "." + sPeriode + ".ium.txt";

            sDataConnexion = "provider = Microsoft.Jet.OLEDB.4.0;Data Source= " + OCnfCur.sFicBd;

            OConn = new QUATEVIA.API.PP.UTILS.BD.BDLib(sDataConnexion);
        }
    
        public void AjoutConfigFmt()
        {
            IniFile OFicIni = new IniFile(OCnfCur.sFicIni);
            OFicIni.IniWriteValue("fmt", "fmt_111_112", OCnfCur.sDirFmt + @"\111_112.fmt");
         }
        #endregion
        #region METHODES
        public bool TraitUmFic2Tab(string sNomFic, string sNomFicUM)
        {

            // test pour le dévelloppement uniquement
            if (!Directory.Exists(OCnfCur.sDirFmt))
            {
                MessageBox.Show("Le répertoire fmt n'est pas présent, le traitement ne peut s'effectuer",
                 "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // appel de la transformation du fichier en entrée vers une table ACCESS
            if (!CreaFicCsv(sNomFic, sNomFicUM))
            {
                return false;
            }

            if (!CreaTabIni(sNomFicUM))
            {
                return false;
            }

            return true;
        }

        public bool CreaFicCsv(string sNomFic, String sNomFicUM)
        {
            AnyToCvs OCvt = new AnyToCvs();

            // suppression des fichiers de travail
            EtapTrait Otrait = new EtapTrait();

            try
            {
                if (File.Exists(OCnfCur.sDirFmt + @"\" + sFicUmIni))
                {
                    File.Delete(OCnfCur.sDirFmt + @"\" + sFicUmIni);
                }

                string sNomFicIni = string.Empty;
                string sNomFicEnt = string.Empty;

                // si cela vient de l'import d'uM ou pas
                if (sNomFicUM == string.Empty)
                {
                    sNomFicEnt = sNomFic;
                    // recup du fichier de configuration
                    sNomFicIni = RenvoiFicUm(sNomFic);
                }
                else
                {
                    sNomFicEnt = sNomFicUM;
                    // recup du fichier de configuration
                    sNomFicIni = RenvoiFicUmImport();
                }

                // An empty format name ends the step with false, and no output file is produced.
                if (sNomFicIni != string.Empty)
                {
                    // appel de la classe de traitement des transformations de fichiers
                    OCvt.lance_any2cvs(sNomFicEnt, sFicUmIni, OCnfCur.sDirFmt, sNomFicIni);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        public bool CreaTabIni(string sNomFicUM)
        {
            // suppresion si elle existe d'une table ium si elle existe
            OConn.doREQ_ACT("DROP TABLE UM_TYP");

            try
            {
                // appel de l'import du fichier ASCII créer vers la table access
                OConn.ImporterFichier(OCnfCur.sDirFmt + @"\" + sFicUmIni, "UM_TYP", iACCESS);

                // Types left empty by the import become 99, the default unit type.
                OConn.doREQ_ACT("UPDATE UM_TYP SET TYPUM = '99' WHERE TYPUM IS NULL");

                // si l'on est en mode création on supprime les lignes non valides soit les lignes non relatives à fmt111/112
                if (sNomFicUM == "")
                {
                    OConn.doREQ_ACT("DELETE * FROM UM_TYP WHERE FMTRUM NOT IN ('111','112')");
                }


                return true;
            }
            catch
            {
                // The text "{1}" is shown as it stands, since no arguments are formatted into the
                // message.
                MessageBox.Show("Le fichier ne peut être importé dans la base de données, le traitement ne peut s'effectuer {1}",
                "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return false;
        }

        public void CreaTableInter()
        {
            // calcul des enregistrements pour le volume d'éffectif par UM et TYP
            CalcEffPercentRum();
        }

        public void CalcEffPercentRum()
        {
            DataTable dtEffPrct = new DataTable();
        
                        // Rows are the (UM, TYPUM) pairs present in both the stay-line count and
                        // the distinct-stay count; a pair missing from either side is dropped by
                        // the join.
                        dtEffPrct = OConn.doREQ_SEL_DT("SELECT TAB_RUM.UM, TAB_RUM.TYPUM, " +
                       "TAB_RUM.EFFRUM, TAB_RUM.EFFRUM/TAB_RUM.NBRUMTOT*100 AS PERCENTRUM, " +
                        "TAB_RSS.EFFRSS, TAB_RSS.EFFRSS/TAB_RSS.NBRSSTOT*100 AS PERCENTRSS "+
                            " FROM (SELECT UM, TYPUM, COUNT(*) AS EFFRUM, NBRUMTOT FROM " +
                                "(SELECT COUNT(*) AS NBRUMTOT FROM UM_TYP) AS TAB_TOT,UM_TYP "+
                                        "GROUP BY UM,TYPUM,NBRUMTOT) " +
                                 "AS TAB_RUM,(SELECT COUNT(*) AS EFFRSS, UM, TYPUM, NBRSSTOT FROM " +
                                         "(SELECT DISTINCT(NUMSEJ), UM, TYPUM, NBRSSTOT " +
                                         "FROM (SELECT COUNT(*) AS NBRSSTOT FROM (SELECT " +
                                         "DISTINCT (NUMSEJ) FROM UM_TYP)), UM_TYP " +
                                         "GROUP BY UM, TYPUM,NUMSEJ, NBRSSTOT) " +
                                         "GROUP BY   UM, TYPUM, NBRSSTOT) AS TAB_RSS "+
                                                    "WHERE " +
                                                    "TAB_RUM.UM = TAB_RSS.UM AND " +
                                                    "TAB_RUM.TYPUM = TAB_RSS.TYPUM", "TAB_EFFRUM_WKS");

            // on réinitialise la table qui contient le détail du nombre d'enregistrements par UM
            OConn.doREQ_ACT("DROP TABLE TAB_EFFRUM");
            // EFFRUM and EFFRSS are stored as text, so the grid and any ordering see them as
            // strings, not numbers.
            OConn.doREQ_ACT("CREATE TABLE TAB_EFFRUM(UM TEXT(4),TYPUM TEXT(2),EFFRUM TEXT(255),PERCENTRUM DECIMAL(5,2), EFFRSS TEXT(255), PERCENTRSS DECIMAL(5,2))");


            for (int i = 0; i < dtEffPrct.Rows.Count; i++)
            {
                // Each value is formatted with ToString and written as a quoted literal, so the
                // text form of PERCENTRUM must be one the DECIMAL(5,2) column accepts.
                OConn.doREQ_ACT("INSERT INTO TAB_EFFRUM(UM,TYPUM,EFFRUM,PERCENTRUM,EFFRSS,PERCENTRSS) VALUES('" +
                     EchapSql(dtEffPrct.Rows[i]["UM"].ToString(), '\'') + "','" +
                    EchapSql(dtEffPrct.Rows[i]["TYPUM"].ToString(), '\'') + "','" +
                    EchapSql(dtEffPrct.Rows[i]["EFFRUM"].ToString(), '\'') + "','" +
                    EchapSql(dtEffPrct.Rows[i]["PERCENTRUM"].ToString(), '\'') + "','" +
                    EchapSql(dtEffPrct.Rows[i]["EFFRSS"].ToString(), '\'') + "','" +
                    EchapSql(dtEffPrct.Rows[i]["PERCENTRSS"].ToString(), '\'') + "')");
            }

            dtEffPrct.Dispose();
        }

        #endregion

        /// <summary>
        /// Double le délimiteur donné pour insérer une valeur dans un littéral SQL
        /// </summary>
        /// <param name="sValeur">Valeur à insérer</param>
        /// <param name="cDelim">Délimiteur du littéral</param>
        /// <returns>Valeur échappée</returns>
        private static string EchapSql(string sValeur, char cDelim)
        {
            if (sValeur == null)
            {
                return string.Empty;
            }

            return sValeur.Replace(cDelim.ToString(), new string(cDelim, 2));
        }

        private string ModifDateAAAAMMJJtoJJMMAAAA(string sAAAAMMJJ)
        {
            return sAAAAMMJJ.Substring(6, 2) + sAAAAMMJJ.Substring(4, 2) + sAAAAMMJJ.Substring(0, 4);
        }

        public bool VerifTabValid(string sNomTab, ref int nbOK)
        {
            DataTable dtCounted = new DataTable();

            dtCounted = OConn.doREQ_SEL_DT("SELECT * FROM " + sNomTab + "", "UM_TYP_TEMP");
            nbOK = dtCounted.Rows.Count;

            if (dtCounted.Rows.Count > 0)
            {
                dtCounted.Dispose();
                return true;
            }

            dtCounted.Dispose();
            return false;
        }

        #region METHODES IMPORTATION D'UN FICHIER UM
        public bool TraitImportUm(string sDirLog, string sNomTtLog)
        {
            int iNbKO = 0;
            int iNbOK = 0;

            bool bContinue = true;
            string sFicLogImport = sDirLog + @"\" + sNomTtLog + ".ium.import.err.txt";

            
            // UM_TYP_WKS keeps a snapshot of the imported rows before any check deletes from
            // UM_TYP.
            IniTableWks("INSERT INTO UM_TYP_WKS(UM,TYPUM,NBLITS,DATEFFET) SELECT UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP");
            
            // repérage des lignes qui n'ont pas en typum une valeur relative à l'annexe III
            VerifTypImport(sFicLogImport, ref iNbKO);
            // repérage des lignes qui n'ont pas en NBLITS un type numerique
            VerifNbLitsImport(sFicLogImport, sNomTtLog, ref iNbKO);
            // repérage des lignes qui n'ont pas en DATEFFET un type  date
            VerifDateImport(sFicLogImport, sNomTtLog, ref iNbKO);
            // Verification des doublons
            VerifDoub(sFicLogImport, ref iNbKO);

            // verification qu'il existe une table potentiellement valide
            bContinue = VerifTabValid("UM_TYP", ref iNbOK);

            // création du fichier de log
            CreaFicLog(iNbOK, iNbKO);

            return bContinue;
        }

        /// <summary>
        /// Usage :  
        /// <example>
        /// Appel : CreaFicLog(1356,17);
        /// </example>
        /// </summary>
        /// <param name="nbOK">Nombre de lignes ok</param>
        /// <param name="nbKO">Nombre de lignes ko</param>
        private void CreaFicLog(int nbOK, int nbKO)
        {
            StreamWriter OStrFicLog = new StreamWriter(OCnfCur.sDirWks + @"\temp\logUM.txt", false, Encoding.Default);

            OStrFicLog.WriteLine("/********************************************************************/");
            OStrFicLog.WriteLine("/            RAPPORT D'IMPORTATION DES UNITES MEDICALES              /");
            OStrFicLog.WriteLine("/********************************************************************/");
            OStrFicLog.WriteLine();
            OStrFicLog.WriteLine("Enregistrement corrects:   {0}", nbOK.ToString("###0"));
            OStrFicLog.WriteLine("Enregistrement erronés :   {0}", nbKO.ToString("###0"));
            OStrFicLog.WriteLine("--------------------------------------------------------------------");

            OStrFicLog.Close();
        }

        public void IniTableWks(string sReqInsert)
        {
            OConn.doREQ_ACT("DROP TABLE UM_TYP_WKS");
            OConn.doREQ_ACT("CREATE TABLE UM_TYP_WKS(UM TEXT(4),TYPUM TEXT(2),NBLITS TEXT(3),DATEFFET TEXT(8))");
            OConn.doREQ_ACT(sReqInsert);
        }

        /// <summary>
        /// Permet d'insérer les lignes Km erronées pour le 70 dans le fichier de log d'importation
        /// </summary>
        /// <param name="sDirLog">Repertoire des logs</param>
        /// <param name="sNomTtLog">Nom du traitement</param>
        /// <remarks>Certains établissements introduisent des Km incorrects pour le 70 le traitement les repose dans le fichier Ium
        /// pour qu'il soit corrigé par l'établissement
        /// </remarks>
        public void InitLogImportUm(string sDirLog, string sNomTtLog)
        {
            // ouverture du fichier de log
            StreamWriter OStrLogImport = new StreamWriter(sDirLog + @"\" + sNomTtLog + ".ium.import.err.txt", false, Encoding.Default);

            // ouverture du fichier de log erreur Km
            StreamReader OStrLogUMErr = new StreamReader(sDirLog + @"\LignesErrUm.log.txt", Encoding.Default);

            string ligne = string.Empty;
            while ((ligne = OStrLogUMErr.ReadLine()) != null)
            {
                // Each copied line is prefixed with code 9, which none of the import checks use.
                OStrLogImport.WriteLine("9;{0}", ligne);
            }

            OStrLogImport.Close();
            OStrLogUMErr.Close();
        }

        /// <summary>
        /// Permet de verifie que le type UM (correspond à ANNEXE III) donnée est bien un numerique valide
        /// </summary>
        /// <param name="sFicLogImport">Nom du fichier d'import</param>
        /// <param name="nbKO">Nombre de lignes Ko</param>
        /// <remarks>
        /// Enregistrement dont le type n'est pas un type référencé de l'annexe III</remarks>
        public void VerifTypImport(string sFicLogImport, ref int nbKO)
        {
            StreamWriter OStrLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);

            // Called for its effect of padding REFTYP with the extra types before the NOT IN test;
            // the returned table is not used here.
            RenvoiTabRef();
            // Rows are removed from UM_TYP, but they are logged from UM_TYP_WKS, the copy taken
            // before the delete; this order keeps the rejected rows readable.
            OConn.doREQ_ACT("DELETE UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP WHERE TYPUM NOT IN (SELECT TYPUM FROM REFTYP) OR TYPUM ='00'");

            DataTable dtTypErr = OConn.doREQ_SEL_DT("SELECT UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP_WKS WHERE TYPUM NOT IN (SELECT TYPUM FROM REFTYP) OR TYPUM = '00'", "UM_TYP_TEMP");

            for (int i = 0; i < dtTypErr.Rows.Count; i++)
            {
                DataRow OdrLigne = dtTypErr.Rows[i];

                // Log line layout is code;UM;TYPUM;DATEFFET;NBLITS, with code 1 for an unknown
                // type, 2 for a bed count, 3 for a date and 4 for a duplicate.
                OStrLogImport.WriteLine("1;{0};{1};{2};{3}", 
                     OdrLigne["UM"].ToString(),
                     OdrLigne["TYPUM"].ToString(),
                     OdrLigne["DATEFFET"].ToString(),
                     OdrLigne["NBLITS"].ToString());

                // incrémentation du nombre d'items caractérisés KO
                nbKO++;
            }

            // destruction de l'objet
            dtTypErr.Dispose();
            OStrLogImport.Close();
        }

  

        /// <summary>
        /// Permet de vérifier que le nbLits donné est une valeur numerique supérieure à 0
        /// </summary>
        /// <param name="sFicLogImport">Fichier de log valeur incorrecte</param>
        /// <parm name="sParam">Code finess/Année/période</parm>
        /// <param name="nbKO">Nombre de valeurs incorrectes</param>
        /// <remarks>
        /// Met à jour une table avec les lignes à vérifier
        /// </remarks>
        public void VerifNbLitsImport(string sFicLogImport, string sParam, ref int nbKO)
        {
            StreamWriter OStrLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);

             // récupération des diverses parties du fichier
            string[] sValComSup = sParam.Split('.');

            // Only the year part of "finess.annee.periode" is parsed; a name without a numeric
            // second part makes Convert throw.
            int iAnnee = Convert.ToInt32(sValComSup[1]);

            // les Nblits des UM de type 99 sont vidés
            OConn.doREQ_ACT("UPDATE UM_TYP SET NBLITS = '' WHERE TYPUM = '99'");

            IniTableWks("INSERT INTO UM_TYP_WKS(UM,TYPUM,NBLITS,DATEFFET) SELECT UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP");
            DataTable dtValSup = OConn.doREQ_SEL_DT("SELECT UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP_WKS", "UM_TYP_TEMP");

            for (int j = 0; j < dtValSup.Rows.Count; j++)
            {
                DataRow drCur = dtValSup.Rows[j];

                if (drCur["TYPUM"].ToString().Trim() != "99")
                {
                    // le nb de lits doit être un naturel
                    if (!(IsNumericValid(drCur["NBLITS"].ToString().Trim())))
                    {
                        OStrLogImport.WriteLine("2;{0};{1};{2};{3}",
                        drCur["UM"].ToString(),
                        drCur["TYPUM"].ToString(),
                        drCur["DATEFFET"].ToString(),
                        drCur["NBLITS"].ToString());

                        nbKO++;

                        // suppresion des lignes à effacer les 9 sont définitifs ; un nombre de lits
                        // vide est importé à NULL
                        OConn.doREQ_ACT("DELETE UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP WHERE UM = '" +
                            EchapSql(drCur["UM"].ToString(), '\'') +
                            (drCur.IsNull("NBLITS") ? "' AND NBLITS IS NULL AND TYPUM = '" :
                            "'AND NBLITS = '" + EchapSql(drCur["NBLITS"].ToString(), '\'') +
                            "'  AND TYPUM = '") + EchapSql(drCur["TYPUM"].ToString(), '\'') +
                            "' AND DATEFFET = '" + EchapSql(drCur["DATEFFET"].ToString(), '\'') + "'");
                    }
                }
            }

            dtValSup.Dispose();
            OStrLogImport.Close();
        }

        /// <summary>
        /// Permet de vérifier que la date d'effet donnée est une date valide non postérieure à l'année de traitement
        /// </summary>
        /// <param name="sFicLogImport">Fichier de log valeur incorrecte</param>
        /// <parm name="sParam">Code finess/Année/période</parm>
        /// <param name="nbKO">Nombre de lignes incorrectes</param>
        public void VerifDateImport(string sFicLogImport, string sParam, ref int nbKO)
        {
            StreamWriter OStrLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);

            string[] sValComSup = sParam.Split('.');
            int iAnnee = Convert.ToInt32(sValComSup[1]);

            IniTableWks("INSERT INTO UM_TYP_WKS(UM,TYPUM,NBLITS,DATEFFET) SELECT UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP");

            // A null date becomes eight spaces so that ToString gives a length-8 value;
            // IsDateCorrect then rejects it, and the year Substring is never reached.
            OConn.doREQ_ACT("UPDATE UM_TYP_WKS SET DATEFFET='        ' WHERE DATEFFET IS NULL");

            DataTable dtValSup = OConn.doREQ_SEL_DT("SELECT UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP_WKS", "UM_TYP_TEMP");

            for (int j = 0; j < dtValSup.Rows.Count; j++)
            {
                DataRow drCur = dtValSup.Rows[j];

                // la date doit être une date correcte et l'année non postérieure à l'année de traitement
                if (!IsDateCorrect(drCur["DATEFFET"].ToString()) ||
                Convert.ToInt32(drCur["DATEFFET"].ToString().Substring(4, 4)) > iAnnee)
                {
                    OStrLogImport.WriteLine("3;{0};{1};{2};{3}",
                        drCur["UM"].ToString(),
                        drCur["TYPUM"].ToString(),
                        drCur["DATEFFET"].ToString(),
                        drCur["NBLITS"].ToString());

                    nbKO++;

                    // suppresion des lignes à effacer les 9 sont définitifs
                    OConn.doREQ_ACT("DELETE UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP WHERE UM = '" +
                    EchapSql(drCur["UM"].ToString(), '\'') +
                    "'AND NBLITS = '" + EchapSql(drCur["NBLITS"].ToString(), '\'') +
                    "' AND TYPUM = '" + EchapSql(drCur["TYPUM"].ToString(), '\'') +
                    "' AND DATEFFET = '" + EchapSql(drCur["DATEFFET"].ToString(), '\'') +
                    "' OR DATEFFET IS NULL");
                }
            }

            dtValSup.Dispose();
            OStrLogImport.Close();
        }

        /// <summary>
        /// Permet de vérifier qu'il n'existe pas de doublons par UM.Type.DATE
        /// S'il en existe on prend le premier init
        /// </summary>
        /// <param name="sFicLogImport">Fichier de log valeur doublon effectif</param>
        /// <param name="nbKO">Nombre de lignes doublonnées</param>
        public void VerifDoub(string sFicLogImport, ref int nbKO)        
        {
            StreamWriter OStrLogImport = new StreamWriter(sFicLogImport, true, Encoding.Default);

            
            // pour chaque UM on selectionne un type dans le cas de doublon par initialisation
            IniTableWks("INSERT INTO UM_TYP_WKS ( UM, TYPUM,NBLITS, DATEFFET)" +
                "SELECT WKS.UM, " +
                    "WKS.TYPE, " +
                    "FIRST(UM_TYP.NBLITS), " +
                    "WKS.DATEDEF " +
                    "FROM UM_TYP,(SELECT TAB_DATE.UM, First(UM_TYP.TYPUM) AS TYPE, TAB_DATE.DATEDEF FROM UM_TYP, (SELECT DISTINCT(DATEFFET) AS DATEDEF, UM FROM UM_TYP GROUP BY DATEFFET, UM) AS TAB_DATE "+
                                "WHERE UM_TYP.UM=TAB_DATE.UM " +
                                "And TAB_DATE.DATEDEF=UM_TYP.DATEFFET " +
                                "GROUP BY TAB_DATE.UM, TAB_DATE.DATEDEF) AS WKS " +
                    "WHERE WKS.UM = UM_TYP.UM " +
                    "AND  WKS.TYPE = UM_TYP.TYPUM " +
                    "AND WKS.DATEDEF  = UM_TYP.DATEFFET " +
                    "GROUP BY WKS.UM,WKS.TYPE,WKS.DATEDEF");

            DataTable dtUMTyp = OConn.doREQ_SEL_DT("SELECT * FROM UM_TYP", "WKS_TEMP");

            // A UM_TYP row with no match in the deduplicated set is a duplicate of another UM and
            // date; it is logged with code 4 and deleted.
            for (int i = 0; i < dtUMTyp.Rows.Count; i++)
            {
                DataRow drUMTyp = dtUMTyp.Rows[i];

                // The lookup needs exact equality, so a row with a null UM, TYPUM or DATEFFET
                // never matches and would be counted as a duplicate.
                DataTable dtUMTyp2 = OConn.doREQ_SEL_DT("SELECT * FROM UM_TYP_WKS WHERE UM = \"" +
                    EchapSql(drUMTyp["UM"].ToString(), '"') +
                    "\" AND TYPUM = \"" + EchapSql(drUMTyp["TYPUM"].ToString(), '"') +
                    "\" AND DATEFFET =\"" +
                    EchapSql(drUMTyp["DATEFFET"].ToString(), '"') + "\"", "WKS_TEMP");


                if (dtUMTyp2.Rows.Count == 0)
                {
                    OStrLogImport.WriteLine("4;{0};{1};{2};{3}",
                        drUMTyp["UM"].ToString(),
                        drUMTyp["TYPUM"].ToString(),
                        drUMTyp["DATEFFET"].ToString(),
                        drUMTyp["NBLITS"].ToString());

                    nbKO++;

                    // suppresion des lignes à effacer c'est définitif
                    OConn.doREQ_ACT("DELETE UM,TYPUM,NBLITS,DATEFFET FROM UM_TYP WHERE UM = '" +
                            EchapSql(drUMTyp["UM"].ToString(), '\'') +
                            "' AND TYPUM = '" + EchapSql(drUMTyp["TYPUM"].ToString(), '\'') +
                            "' AND DATEFFET = '" + EchapSql(drUMTyp["DATEFFET"].ToString(), '\'') + "'");
                }

                dtUMTyp2.Dispose();
            }

            dtUMTyp.Dispose();
            OStrLogImport.Close();
        }

        /// <summary>
        /// Permet d'insérer les données de UM_TYP filtrées dans IUM
        /// </summary>
        /// <param name="sTableIni">Nom de la table</param>
        public void CreaTabDef(string sTableIni)
        {
            // on importe le tableau UM_TYP dans IUM
            OConn.doREQ_ACT("DROP TABLE IUM");
            // creation de la table
            OConn.doREQ_ACT("CREATE TABLE IUM(UM TEXT(4), TYPUM TEXT(2),NBLITS TEXT(3),DATEFFET TEXT(8))");

            // import des données
            OConn.doREQ_ACT("INSERT INTO IUM(UM,TYPUM,NBLITS,DATEFFET) SELECT UM,TYPUM,NBLITS,DATEFFET FROM " + sTableIni);
        }

        #endregion

        /// <summary>
        /// Permet de renseigner la table de résultat
        /// </summary>
        /// <param name="sMode">creation, modification ou import</param>
        public void CreaDtGridEnrgt(string sMode)
        {
            DataTable dtRESTemp = new DataTable();

            // création de la table d'insertion dans le grid
            CreaTabEngt();
            
            switch (sMode)
            {
                case "MOD" :
                    dtRESTemp = ModifTabDateMod(RecupDtGridEnrgtMOD());
                    break;

                case "MAJ":
                    dtRESTemp = ModifTabDateMod(RecupDtGridEnrgtMAJ()); 
                    break;
            }

            try
            {
                RempliTabEngt(dtRESTemp);
            }
            catch (NullReferenceException)
            {
            }
            finally
            {
                dtRESTemp.Dispose();
            }
        }

        private void CreaTabEngt()
        {
            OConn.doREQ_ACT("DROP TABLE SRC_DATAGRID");
            // contenu de la table grid des UM
            OConn.doREQ_ACT("CREATE TABLE SRC_DATAGRID(ID COUNTER PRIMARY KEY,UM TEXT(4),LIBTYP TEXT(200),NBLITS TEXT(3), DATEFFET TEXT(10))");
        }

        // permet de remplir the table d'insertion des valeurs à partir d'une table
        private void RempliTabEngt(DataTable dtRESTemp)
        {
            for (int i = 0; i < dtRESTemp.Rows.Count; i++)
            {
                OConn.doREQ_ACT("INSERT INTO SRC_DATAGRID (UM,LIBTYP,NBLITS,DATEFFET) VALUES (\"" +
                   EchapSql(dtRESTemp.Rows[i]["UM"].ToString(), '"') + "\",\"" +
                   EchapSql(dtRESTemp.Rows[i]["LIBTYP"].ToString(), '"') + "\",\"" +
                   EchapSql(dtRESTemp.Rows[i]["NBLITS"].ToString(), '"') + "\",\"" +
                   EchapSql(dtRESTemp.Rows[i]["DATEFFET"].ToString(), '"') + "\")");
            }
      }

        // permet de renvoyer la table de résultat pour le datagrid
        public DataTable RecupDtGridEnrgtFIC()
        {
            DataTable dtFin = new DataTable();

            dtFin = RecupTabFinFic();

            if (dtFin == null)
            {
                return new DataTable();
            }

            return dtFin;
        }

        /// <summary>
        /// Permet de récupérer la dataTable effectif et pourcentage par UM
        /// </summary>
        /// <returns></returns>
        public DataTable RecupTabFinFic()
        {
            DataTable dtFin = new DataTable();

            try
            {
                dtFin = OConn.doREQ_SEL_DT("SELECT TAB_EFFRUM.UM," +
                "TAB_EFFRUM.TYPUM," +
                "REFTYP.LIBTYP AS LIBTYP," +
                "TAB_EFFRUM.EFFRUM," +
                "TAB_EFFRUM.PERCENTRUM," +
                "TAB_EFFRUM.EFFRSS," +
                "TAB_EFFRUM.PERCENTRSS " +
                    "FROM REFTYP,TAB_EFFRUM WHERE " +
                "(TAB_EFFRUM.TYPUM=REFTYP.TYPUM OR " +
                "(TAB_EFFRUM.TYPUM NOT IN (SELECT TYPUM FROM REFTYP) AND REFTYP.TYPUM = '00')) " +
                "ORDER BY TAB_EFFRUM.UM, REFTYP.LIBTYP", "ENGT_TEMP");
            }
            catch
            {
                dtFin.Dispose();
                return null;
            }

            return dtFin;
        }

        public DataTable RecupTabFin()
        {
            DataTable dtFin = new DataTable();

            try
            {
                dtFin = OConn.doREQ_SEL_DT("SELECT LISTE_UM.UM, REFTYP.LIBTYP," +
                    "LISTE_UM.NBLITS,LISTE_UM.DATEFFET FROM LISTE_UM, REFTYP WHERE " +
                    "LISTE_UM.TYPUM = REFTYP.TYPUM AND " +
                    "LISTE_UM.UM IN (SELECT DISTINCT(UM) FROM TAB_EFFRUM) " +
                    "ORDER BY LISTE_UM.UM", "ENGT_TEMP");
            }

            catch
            {
                dtFin.Dispose();
                return null;
            }

            return dtFin;
        }
        /// <summary>
        /// Permet de récupérer la dataTable pour la sélection MAJ
        /// </summary>
        /// <returns></returns>
        public DataTable RecupDtGridEnrgtMAJ()
        {
            DataTable dtFin = new DataTable();
            DataTable dtFic = new DataTable();

            // si un fichier import est présent on continu avec ca
            dtFic = RenvoiTabImport();

            // The import table is used as soon as it exists; LISTE_UM is read only when IUM is
            // absent, and its contents replace IUM.
            if (dtFic != null)
            {
                dtFin = dtFic;
                // The table being returned is disposed here; callers get back a disposed
                // DataTable.
                dtFic.Dispose();
            }
            else
            {
                // besoin de recupérer le fichier maj le plus récent
                if (RecupTabFin() != null)
                {
                    CreaTabDef("LISTE_UM");

                    if (RenvoiTabImport() != null)
                    {
                        // The query runs a third time to fetch the result; the two earlier calls
                        // only check that it can run.
                        dtFin = RenvoiTabImport();
                    }
                }
            }
            return dtFin;
        }

        /// <summary>
        /// Permet de récupérer la datatable résultat pour la sélection MODIFICATION
        /// </summary>
        /// <returns>Renvoie une DataTable temporaire</returns>
        public DataTable RecupDtGridEnrgtMOD()
        {
            DataTable dtFin = new DataTable();

            dtFin = RecupTabFin();

            if (dtFin == null)
            {
                return new DataTable();
            }

            return dtFin;
        }

        // Permet d'acceder par table à la retranscription en caractères delphi de la date 8
        public DataTable ModifTabDateMod(DataTable dtEntree)
        {
            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow drCur = dtEntree.Rows[i];
                // Empty dates stay empty; dates that do not parse become "" through RenvoiDate10.
                if (drCur["DATEFFET"].ToString().Trim() != "")
                {
                    drCur["DATEFFET"] = RenvoiDate10(drCur["DATEFFET"].ToString().Trim());
                }
                else
                {
                    drCur["DATEFFET"] = "";
                }
            }

            return dtEntree;
        }

        /// <summary>
        /// Permet de vérifier que la date 8 donnée est une vraie date
        /// </summary>
        /// <param name="sDateDonnee">8 caractères</param>
        /// <returns> True , false</returns>
        public bool IsDateCorrect(string sDateDonnee)
        {
            try
            {
                if (sDateDonnee.Length == 8)
                {
                    // DateTime checks the date itself, so "30022024" throws and is rejected like a
                    // non-numeric value.
                    DateTime dtTestDate = new DateTime(Convert.ToInt32(sDateDonnee.Substring(4, 4)), Convert.ToInt32(sDateDonnee.Substring(2, 2)), Convert.ToInt32(sDateDonnee.Substring(0, 2)));
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        // renvoi la date à 10 caractères
        public string RenvoiDate10(string sDateDonnee)
        {
            DateTime dtTestDate;
            try
            {
                if (sDateDonnee.Length == 8)
                {
                    dtTestDate = new DateTime(Convert.ToInt32(sDateDonnee.Substring(4, 4)), Convert.ToInt32(sDateDonnee.Substring(2, 2)), Convert.ToInt32(sDateDonnee.Substring(0, 2)));
                    return dtTestDate.Day.ToString("00") + "/" + dtTestDate.Month.ToString("00") + "/" + dtTestDate.Year.ToString("0000");
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
        }

        // permet de récupérer une datetime à patir d'un entier
        public DateTime RenvoiDateTime(string sDateDonnee8)
        {
            string[] sDate;
            try
            {
                if (sDateDonnee8.Length == 8)
                {
                    sDate = new string[3] { sDateDonnee8.Substring(0, 2), sDateDonnee8.Substring(2, 2), sDateDonnee8.Substring(4, 4) };
                    return new DateTime(Convert.ToInt32(sDate[2]), Convert.ToInt32(sDate[1]), Convert.ToInt32(sDate[0]));
                }
            }
            catch
            {
                // Every failure gives default(DateTime), so a caller cannot tell a bad date from
                // 01/01/0001.
                return default(DateTime);
            }

            return default(DateTime);
        }

        /// <summary>
        /// Permet de vérifier que la date donnée est valide et non postérieure à l'année en cours de traitement
        /// </summary>
        /// <param name="sDate">Date à 8 caractères</param>
        /// <returns>True ou false</returns>
        public bool ValidDate(string sDate)
        {
            EtapTrait OTrait = new EtapTrait();
            string[] sValComSup = NomFicTt().Split('.');
            int iAnnee = Convert.ToInt32(sValComSup[1]);

            if (!IsDateCorrect(sDate) ||
                Convert.ToInt32(sDate.Substring(4, 4)) > iAnnee)
            {
                MessageBox.Show("Format de date non valide ou la date proposée est postérieure à l'année en cours de traitement",
                 "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        public bool IsNumeriqueNaturel(string sEntier)
        {
            try
            {
                int iLeNum = Convert.ToInt32(sEntier);
                if (iLeNum < 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool IsNumericValid(string sEntier)
        {
            // Accepts only whole numbers that Convert.ToInt32 can parse and that are above zero;
            // "0", "-3", "2.5" and empty are rejected.
            if ((IsNumeriqueNaturel(sEntier)) && (Convert.ToInt32(sEntier) > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Permet de vérifier que la valeur donnée est un entier strictement positif
        /// </summary>
        /// <param name="sValeur">valeur à vérifier</param>
        /// <returns>True ou false</returns>
        public bool ValidNumerique(string sValeur)
        {
            if (!IsNumericValid(sValeur))
            {
                MessageBox.Show("Veuillez vérifier la valeur indiquée du champs 'Volume d'activité autorisé'",
                 "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            
                return false;
            }

            return true;
        }

        public DataTable RenvoiTabRef()
        {
            DataTable dtRef = new DataTable();

            dtRef = OConn.doREQ_SEL_DT("SELECT * FROM REFTYP", "TMP");
            // REFTYP is topped up only when it holds exactly 18 rows; at any other count nothing
            // is added, and repeated calls never insert twice.
            if (dtRef.Rows.Count == 18)
            {
                OConn.doREQ_ACT("INSERT INTO REFTYP(TYPUM,LIBTYP) VALUES(\"09\",\"09 - Classement ex-OQN soins pariculièrement coûteux (SRA)\")");
                OConn.doREQ_ACT("INSERT INTO REFTYP(TYPUM,LIBTYP) VALUES(\"10\",\"10 - Classement ex-OQN surveillance continue (SSC)\")");
                OConn.doREQ_ACT("INSERT INTO REFTYP(TYPUM,LIBTYP) VALUES(\"16\",\"16 - Unité d'hématologie équipée d'un système de traitement de l'air\")");
                OConn.doREQ_ACT("INSERT INTO REFTYP(TYPUM,LIBTYP) VALUES(\"17\",\"17 - Unité neurovasculaire hors soins intensifs\")");
                OConn.doREQ_ACT("INSERT INTO REFTYP(TYPUM,LIBTYP) VALUES(\"18\",\"18 - Soins intensifs en unité neurovasculaire\")");
                OConn.doREQ_ACT("INSERT INTO REFTYP(TYPUM,LIBTYP) VALUES(\"19\",\"19 - Unité d'addictologie pour sevrage alcoolique complexe\")");
            }

            // Type 00 is left out of the returned list, although it stays in REFTYP for use as the
            // fallback label in RecupTabFinFic.
            return OConn.doREQ_SEL_DT("SELECT TYPUM,LIBTYP FROM REFTYP WHERE TYPUM <> '00' ORDER BY LIBTYP", "REF_TEMP");
        }

        // renvoi de la table de resultat de l'importation du fichier UM
        public DataTable RenvoiTabImport()
        {
            DataTable dtImport = new DataTable("ENGT_TEMP");

            try
            {
                dtImport = OConn.doREQ_SEL_DT("SELECT IUM.UM, REFTYP.LIBTYP, IUM.NBLITS, IUM.DATEFFET " +
                    "FROM IUM, REFTYP WHERE IUM.TYPUM=REFTYP.TYPUM " +
                    "AND IUM.TYPUM <> '00' AND IUM.UM IN (SELECT DISTINCT(UM) FROM TAB_EFFRUM)", "ENGT_TEMP");
            }
            catch
            {
                dtImport.Dispose();
                return null;
            }
            return dtImport;
        }

        /// <summary>
        /// Permet de lister l'ensemble des UM essistantes dans UM_TYP
        /// </summary>
        /// <returns></returns>
        public DataTable RenvoiUMPst()
        {
            return OConn.doREQ_SEL_DT("SELECT DISTINCT(UM) FROM UM_TYP WHERE UM IS NOT NULL","UM_TEMP");
        }

        public string RenvoiFicUm(string sNomFic)
        {
            IniFile OFicIni = new IniFile(OCnfCur.sFicIni);

            // si le fichier n'est pas référencé dans le fichier ini il est relatif à un fmt relatif au 112
            try
            {
                return OFicIni.IniReadValue("fmt", "fmt_111_112");
            }
            catch
            {
            }

            return string.Empty;
        }

        public string RenvoiFicUmImport()
        {
            return OCnfCur.sDirFmt + @"\" + "um_typum.fmt";
        }

        /// <summary>
        /// Renvoie une date à 8 caractères à partir d'une date à 10 caractères
        /// </summary>
        /// <param name="sDateDonnee10">Donnée à tranformer</param>
        /// <returns>Date à 8 caractères</returns>
        public string RenvoiDate8(string sDateDonnee10)
        {
            string[] sDate;
            string sSplitter = "/-";
            char[] cDate = sSplitter.ToCharArray();
            try
            {
                if (sDateDonnee10.Length == 10)
                {
                    sDate = sDateDonnee10.Split(cDate);
                    DateTime dtTestDate = new DateTime(Convert.ToInt32(sDate[2]), Convert.ToInt32(sDate[1]), Convert.ToInt32(sDate[0]));
                    return dtTestDate.Day.ToString("00") + dtTestDate.Month.ToString("00") + dtTestDate.Year.ToString("0000");
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Permet de créer le OleDataAdapter permettant de modifier correctement le datagrid d'entrée
        /// </summary>
        public OleDbDataAdapter CreaOleDatagrid(OleDbConnection OConnCurr)
        {
            // Opening the connection here is not needed to build the adapter, and it is closed
            // again before return.
            if (OConnCurr.State == ConnectionState.Closed)
            {
                OConnCurr.Open();
            }

            // Create the commands and their parameters
            OleDbDataAdapter OAdaptGrid = new OleDbDataAdapter("SELECT ID,UM,LIBTYP,DATEFFET,NBLITS " +
                    "FROM [SRC_DATAGRID] ORDER BY UM,MID(DATEFFET,7,4)+MID(DATEFFET,4,2)+MID(DATEFFET,1,2)", OConnCurr);


            OleDbCommand OLDBCmdIns = new OleDbCommand("INSERT INTO [SRC_DATAGRID] (UM,LIBTYP,NBLITS,DATEFFET) " +
                "VALUES (@UM,@LIBTYP,@NBLITS,@DATEFFET)", OConnCurr);

            OLDBCmdIns.Parameters.Add("@UM", OleDbType.Char, 4, "UM");
            OLDBCmdIns.Parameters.Add("@LIBTYP", OleDbType.Char, 200, "LIBTYP");
            OLDBCmdIns.Parameters.Add("@NBLITS", OleDbType.Char, 3, "NBLITS");
            OLDBCmdIns.Parameters.Add("@DATEFFET", OleDbType.Char, 10, "DATEFFET");

            OleDbCommand OLDBCmdDel = new OleDbCommand("DELETE * FROM [SRC_DATAGRID] " +
                "WHERE ID = @ID", OConnCurr);
            // The delete and update keys are bound as BigInt to an ID column made by COUNTER.
            OLDBCmdDel.Parameters.Add("@ID", OleDbType.BigInt, 5, "ID");

            OleDbCommand OLDBCmdUpd = new OleDbCommand("UPDATE [SRC_DATAGRID] " +
                "SET UM = @UM, LIBTYP = @LIBTYP,NBLITS = @NBLITS, DATEFFET = @DATEFFET " +
                "WHERE ID = @ID", OConnCurr);

            OLDBCmdUpd.Parameters.Add("@UM", OleDbType.Char, 4, "UM");
            OLDBCmdUpd.Parameters.Add("@LIBTYP", OleDbType.Char, 200, "LIBTYP");
            OLDBCmdUpd.Parameters.Add("@NBLITS", OleDbType.Char, 3, "NBLITS");
            OLDBCmdUpd.Parameters.Add("@DATEFFET", OleDbType.Char, 10, "DATEFFET");
            OLDBCmdUpd.Parameters.Add("@ID", OleDbType.BigInt, 5, "ID");


            OAdaptGrid.DeleteCommand = OLDBCmdDel;
            OAdaptGrid.InsertCommand = OLDBCmdIns;
            OAdaptGrid.UpdateCommand = OLDBCmdUpd;

            // The connection is closed again before return; the adapter opens and closes it on
            // each Fill or Update.
            OConnCurr.Close();

            return OAdaptGrid;
        }

        /// <summary>
        /// Permet de renvoyer le nombre de valeurs identiques du code UM et de sa date d'effet
        /// </summary>
        /// <param name="sID">Dans le cas de modification il faut absolument prendre la valeur de l'ID qu'il faut exclure du contrôle</param>
        /// <param name="sUMCurr">UM courante à vérifier</param>
        /// <param name="sDatEffetCurr">Date d'effet actuelle</param>
        /// <param name="sParam">"MAJ" = Mise à jour, ici on exploite sID ; sinon creation</param>
        /// <returns></returns>
        public int RenvoiNbMemeCarDate(string sID, string sUMCurr, string sDatEffetCurr, string sParam)
        {
            DataTable dtRenv = new DataTable();

            int iCount = 0;

            if (sParam == "MAJ")
            {
                int iID;
                int.TryParse(sID, out iID);

                // In update mode the row being edited is left out by ID, so saving it unchanged is
                // not a duplicate; an ID that does not parse becomes 0.
                dtRenv = OConn.doREQ_SEL_DT("SELECT * FROM SRC_DATAGRID WHERE UM = \"" +
                    EchapSql(sUMCurr, '"') +
                    "\" AND DATEFFET = \"" +
                    EchapSql(sDatEffetCurr, '"') + "\"" +
                    " AND ID <> " + iID, "TEMP");
            }
            else
            {
                // on vérifie en spécifiant UM et DATE
                dtRenv = OConn.doREQ_SEL_DT("SELECT * FROM SRC_DATAGRID WHERE UM = \"" +
                    EchapSql(sUMCurr, '"') +
                    "\" AND DATEFFET = \"" +
                    EchapSql(sDatEffetCurr, '"') + "\"", "TEMP");
            }


            // comptage du nombre d'items
            iCount = dtRenv.Rows.Count;

            if (iCount != 0)
            {
                // si l'on obtient au moins un item
                MessageBox.Show("Date d'effet déjà saisie pour cette UM","Information",MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            dtRenv.Dispose();

            return iCount;
        }

        /// <summary>
        /// Permet de vérifier que les UM exhaustives sont présentes dans le datagrid
        /// </summary>
        /// <param name="oldbcCurr">Connexion courante</param>
        /// <param name="OTrait">Traitement contenant le fichier récap xml</param>
        /// <returns>True ou false</returns>
        /// <remarks>
        /// Si toutes les UM relatives aux effectifs sont renseignées la valeur du boolean est à true
        /// </remarks>
        public bool UmExhaustif(OleDbConnection oldbcCurr, TraitUM OTrait)
        {
            DataTable dtUMManquantes = new DataTable();
            int iNbRec = 0;

            dtUMManquantes = OConn.doREQ_SEL_DT("SELECT UM FROM TAB_EFFRUM WHERE UM NOT IN " +
                "(SELECT DISTINCT (UM) FROM SRC_DATAGRID)", "TEMP");

            iNbRec = dtUMManquantes.Rows.Count;

            // Recapitulatif must run first: the XML file reads SRC_DATAGRID_TEMP, which it
            // rebuilds.
            Recapitulatif(oldbcCurr);
            // Creation fichier Récap xml
            CreaFicRecapXml(OTrait, dtUMManquantes, oldbcCurr);

            if (iNbRec != 0)
            {
                // The recap is shown even when units are missing, and this call blocks until the
                // browser process exits.
                MessageBox.Show("RESULTATS NON VALIDES" + '\n' +
                    "Il manque " + iNbRec + " UM non renseignée(s), veuillez compléter",
                    "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                AfficheRecap();
                dtUMManquantes.Dispose();
                return false;
            }

            AfficheRecap();
            dtUMManquantes.Dispose();
            return true;
        }

        /// <summary>
        /// Permet ce créer le tableau de résultats valides
        /// </summary>
        /// <remarks>
        /// Pour chaque data une date de fin inclue s'il y a une date d'effet après le premier une ligne est crée 
        /// </remarks>
        private void Recapitulatif(OleDbConnection OConnCurr)
        {
            EtapTrait OTrait = new EtapTrait();

            string sUmEnCours = "";
            string sUmEnCoursOrig = "";
            string sDateEnCours = "";
            string sDateEnCoursOrig = "";

            string[] sValComSup = NomFicTt().Split('.');
            int iAnnee = Convert.ToInt32(sValComSup[1]);
            // Initialisation de la table de récapitulatif
            OConn.doREQ_ACT("DROP TABLE SRC_DATAGRID_TEMP");
            OConn.doREQ_ACT("CREATE TABLE SRC_DATAGRID_TEMP " +
                "(UM TEXT(4)," +
                "LIBTYP TEXT(200)," +
                "NBLITS TEXT(3)," +
                "DATEDEBUT TEXT(10)," +
                "DATEFIN TEXT(10))");

            // selection du tableau de résultat par ordre de date décroissante
            string mySelectQuery = "SELECT UM,LIBTYP,NBLITS,DATEFFET FROM SRC_DATAGRID " +
                "ORDER BY UM, MID(DATEFFET,7,4) + MID(DATEFFET,4,2) + MID(DATEFFET,1,2) DESC";

            OleDbCommand OLDBCmdLoad = new OleDbCommand(
                mySelectQuery, OConnCurr);

            if (OConnCurr.State == ConnectionState.Closed)
            {
                OConnCurr.Open();
            }

            OleDbDataReader myReader = OLDBCmdLoad.ExecuteReader();


            try
            {
                // Rows arrive newest first within each UM, so the newest period ends 31/12 of the
                // processing year and each older one ends the day before the next start.
                while (myReader.Read())
                {
                    // si on passe à une autre UM on initialise la fin à 31/12/AA
                    sUmEnCours = myReader["UM"].ToString();
                    sDateEnCours = myReader["DATEFFET"].ToString();

                    // The first row of every UM takes the year-end branch, since sUmEnCoursOrig is
                    // still the previous UM or empty.
                    if (sUmEnCours != sUmEnCoursOrig)
                    {
                        OConn.doREQ_ACT("INSERT INTO SRC_DATAGRID_TEMP(UM,LIBTYP,NBLITS,DATEDEBUT,DATEFIN) " +
                        "VALUES (\"" +
                        EchapSql(sUmEnCours, '"') + "\", \"" +
                        EchapSql(myReader["LIBTYP"].ToString(), '"') + "\",\"" +
                        EchapSql(myReader["NBLITS"].ToString(), '"') + "\", \"" +
                        EchapSql(sDateEnCours, '"') + "\", \"" +
                        "31/12/" + iAnnee + "\")");
                    }
                    else
                    {
                        // si lui même on passe à la date précédente
                        OConn.doREQ_ACT("INSERT INTO SRC_DATAGRID_TEMP(UM,LIBTYP,NBLITS,DATEDEBUT,DATEFIN) " +
                        "VALUES (\"" +
                        EchapSql(sUmEnCours, '"') + "\", \"" +
                        EchapSql(myReader["LIBTYP"].ToString(), '"') + "\",\"" +
                        EchapSql(myReader["NBLITS"].ToString(), '"') + "\", \"" +
                        EchapSql(sDateEnCours, '"') + "\", \"" +
                        RenvoiJourPrec(sDateEnCoursOrig) + "\")");
                    }

                    sUmEnCoursOrig = sUmEnCours;
                    sDateEnCoursOrig = sDateEnCours;
                }
            }
            catch
            {
                // Any failure inside the loop is replaced by this general exception, so the cause
                // is not kept; the reader and connection are still closed by finally.
                throw new Exception("Problème dans la création des résultats définitifs");
            }
            finally
            {
                myReader.Close();
                OLDBCmdLoad.Dispose();
                OConnCurr.Close();
            }
        }

        /// <summary>
        /// Permet de créer un fichier xml de récapitulatif des tables datagrid temp et des umExhastive
        /// </summary>
        /// <param name="OTrait">Traitement contenant le nom du fichier xml de recapitulatif</param>
        /// <param name="dtUMManquantes">Table des UM manquantes</param>
        /// <param name="oledbCurr">Objet de connexion</param>
        private void CreaFicRecapXml(TraitUM OTrait, DataTable dtUMManquantes, OleDbConnection oledbCurr)
        {
            FileInfo LeFichierXml = new FileInfo(OTrait.sFicRecapXml);
            StreamWriter OLeStrXml = new StreamWriter(LeFichierXml.FullName, false, Encoding.Default);

            OLeStrXml.WriteLine("<?xml version=" + '"' + "1.0" + '"' + " encoding=" + '"' + "ISO-8859-1" + '"' + "?>");
            OLeStrXml.WriteLine("<?xml:stylesheet href=" + '"' + "module_recap.xsl" + '"' + " type=" + '"' + "text/xsl" + '"' + "?>");
            OLeStrXml.Write("<RECAPITULATIF>");
            OLeStrXml.Write(RenvoiDsRecap(oledbCurr,"TABLE").GetXml());
            // dtUMManquantes.DataSet must not be null here, which depends on doREQ_SEL_DT placing the
            // table in a DataSet.
            OLeStrXml.Write(dtUMManquantes.DataSet.GetXml());
            OLeStrXml.Write("</RECAPITULATIF>");
            OLeStrXml.Close();

        }

        /// <summary>
        /// Permet de renvoyer le dataset récap
        /// </summary>
        /// <param name="sNomTable">Nom de la table</param>
        /// <returns></returns>
        private DataSet RenvoiDsRecap(OleDbConnection oledbcCurr, string sNomTable)
        {
            OleDbDataAdapter OAdaptRecap = new OleDbDataAdapter("SELECT * FROM SRC_DATAGRID_TEMP " +
                "ORDER BY UM,MID(DATEDEBUT,7,4) + MID(DATEDEBUT,4,2) + MID(DATEDEBUT,1,2)",
                oledbcCurr);

            DataSet myDataSet = new DataSet("UM_RECAP");
            try
            {
                OAdaptRecap.Fill(myDataSet, sNomTable);
                return myDataSet;
            }
            finally
            {
                OAdaptRecap.Dispose();
            }

        }

        public void AfficheRecap()
        {
            // affichage du récap
            FileInfo fiResultat = new FileInfo(sFicRecapXml);

            if (fiResultat.Exists)
            {
                // Affichage du récapitulatif final
                Process OProcRecap = Process.Start("Iexplore.exe", fiResultat.FullName);
                OProcRecap.WaitForExit();
            }
        }

        /// <summary>
        /// Permet de renvoyer la valeur antérieure à la date
        /// </summary>
        /// <param name="sDate10">Doit être une date à 10 caractères</param>
        /// <returns>La date anterieure</returns>
        private string RenvoiJourPrec(string sDate10)
        {
            // The date goes through two conversions: 10 characters to DDMMYYYY, then to DateTime.
            // A bad date gives default(DateTime), and AddDays(-1) on that throws.
            DateTime dtValide = RenvoiDateTime(RenvoiDate8(sDate10));
            // retrait d'un jour
            dtValide = dtValide.AddDays(-1);
            return dtValide.Day.ToString("00") + "/" + dtValide.Month.ToString("00") + "/" + dtValide.Year.ToString("0000");
        }

        public DataTable CompUmNonSaisies(DataTable dtDataGrid)
        {
            DataTable dtTRTTemp = new DataTable();
            string sCurNomFic = NomFicTt();
            dtTRTTemp = OConn.doREQ_SEL_DT("SELECT DISTINCT(UM) FROM TAB_EFFRUM WHERE UM NOT IN (SELECT UM FROM SRC_DATAGRID)", "TEMP");
            
            for (int i = 0; i < dtTRTTemp.Rows.Count; i++)
            {
                DataRow drUMNonSaisie = dtDataGrid.NewRow();

                // la valeur par défaut est 'Autre' pour que l'hopital puisse saisir que ce soit l'abonnement d'origine
                drUMNonSaisie["UM"] = dtTRTTemp.Rows[i]["UM"].ToString();
                drUMNonSaisie["LIBTYP"] = "Autre";
                drUMNonSaisie["NBLITS"] = "";
                // New rows get 1 January of the processing year read from the ini file, with the
                // "Autre" label, as the grid's pre-filled defaults.
                drUMNonSaisie["DATEFFET"] = "01/01/" + sCurNomFic.Split('.')[1];
                
                dtDataGrid.Rows.Add(drUMNonSaisie);
            }

            dtTRTTemp.Dispose();
            return dtDataGrid;
        }

        // Permet d'écrire une valeur de la section AGRAF dans le fichier de configuration
        public void AjoutIni(string sSection, string sFicUM)
        {
            // Ecriture dans le fichier Ini
            IniFile OFicIni = new IniFile(OCnfCur.sFicIni);
            OFicIni.IniWriteValue("AGRAF", sSection, sFicUM);
        }

        /// <summary>
        /// Permet de créer le fichier d'export en mode creation ou modification du fichier UM
        /// </summary>
        public void CreaFicExpUm()
        {
            DataTable dtTRTTemp = new DataTable();

            // initialisation d'une chaine de 17 characteres
            StringBuilder sbLigne = new StringBuilder("                 ");

            // Creation du fichier ium.res.txt
            // Ouverture ium.res.txt en ecriture
            StreamWriter StrFicOrig;

            string FicUM = OCnfCur.sDirWks + @"\temp\ium.res.txt";
            StrFicOrig = new StreamWriter(FicUM, false, Encoding.Default);

            AjoutIni("FicUm", FicUM);

            dtTRTTemp = ModifTabDefDatagrid(OConn.doREQ_SEL_DT("SELECT * FROM SRC_DATAGRID_TEMP ORDER BY UM, LIBTYP, MID(DATEDEBUT,7,4) + MID(DATEDEBUT,4,2) + MID(DATEDEBUT,1,2)", "UM_TEMP"));

            for (int i = 0; i < dtTRTTemp.Rows.Count; i++)
            {
                try
                {
                    // StringBuilder.Replace with a range only replaces where the old text occurs
                    // in that range, so each field is written only while its slot is still blank.
                    sbLigne.Replace("    ", dtTRTTemp.Rows[i]["UM"].ToString().PadRight(4), 0, 4);
                    // vu que c'est la valeur par défaut on remplace pas
                    if (dtTRTTemp.Rows[i]["LIBTYP"].ToString() != "99")
                    {
                        sbLigne.Replace("  ", dtTRTTemp.Rows[i]["LIBTYP"].ToString(), 4, 2);
                    }

                    // date de début si renseignée
                    if (dtTRTTemp.Rows[i]["DATEDEBUT"].ToString().Trim() != "")
                    {
                        sbLigne.Replace("        ", dtTRTTemp.Rows[i]["DATEDEBUT"].ToString(), 6, 8);
                    }
                    // nombre de lits de l'UM

                    if (dtTRTTemp.Rows[i]["NBLITS"].ToString().Trim() != "")
                    {
                        // Bed counts are zero-padded to three digits, e.g. "7" gives "007"; blanks
                        // leave spaces.
                        sbLigne.Replace("   ", dtTRTTemp.Rows[i]["NBLITS"].ToString().PadLeft(3, '0'), 14, 3);
                    }

                    StrFicOrig.WriteLine(sbLigne.ToString());
                    // The buffer is reset to 17 spaces after each line; if a row throws before
                    // this, the next row starts from that row's part-filled text.
                    sbLigne.Remove(0, sbLigne.Length);
                    sbLigne.Append("                 ");
                }
                catch (Exception exErr)
                {
                    MessageBox.Show(exErr.Message);
                }
            }

            dtTRTTemp.Dispose();
            StrFicOrig.Close();
        }

        /// <summary>
        /// Permet de transformer un datagrid en valeurs valides par l'QUATEVIA
        /// </summary>
        /// <param name="dtEntree">DataTable entrant</param>
        /// <returns>DataTable</returns>
        /// <remarks>
        /// Transforme dans le cas où le libellés des types/dates et dates en int
        /// </remarks>
        public DataTable ModifTabDefDatagrid(DataTable dtEntree)
        {
            DataTable dtRESTemp = new DataTable();

            // Labels become type codes before the dates are converted; both edits happen in place
            // on dtEntree.
            dtRESTemp = ModifTabDefLib(dtEntree, "LIBTYP");
            dtRESTemp = ModifTabDefDate(dtRESTemp, "DATEDEBUT");
            return ModifTabDefDate(dtRESTemp, "DATEFIN");
        }

        /// <summary>
        /// Permet de créer un fichier de signature c'est à dire rajouter les lignes de controle par UM (4) + Annexe 3(2)  
        /// </summary>
        public void CreaSignFicUm()
        {
            // fichier manifeste
            string MaStrManif = OCnfCur.sDirWks + @"\temp\ium.mnf";

            string sCurrFicInput = OCnfCur.sDirWks + @"\temp\ium.res.txt";
            EtapTrait.CreaSignManif(sCurrFicInput, MaStrManif);
        }


        /// <summary>
        /// Permet de vérifier que le fichier n'a pas évolué depuis la création du fichier de sortie
        /// </summary>
        /// <returns></returns>
        public bool VerifSignFicUm()
        {
            // fichier manifeste
            string MaStrManif = OCnfCur.sDirWks + @"\temp\ium.mnf";

            string sCurrFicInput = OCnfCur.sDirWks + @"\temp\ium.res.txt";
            return EtapTrait.VerifSignManif(sCurrFicInput, MaStrManif);
        }

        /// <summary>
        /// Suppresion des tables temporaires
        /// </summary>
        public void SupprTabTemp()
        {
            OConn.doREQ_ACT("DROP TABLE UM_TYP");
            OConn.doREQ_ACT("DROP TABLE IUM");
            OConn.doREQ_ACT("DROP TABLE TAB_EFFRUM");
            OConn.doREQ_ACT("DROP TABLE UM_TYP_WKS");
            OConn.doREQ_ACT("DROP TABLE SRC_DATAGRID");
            OConn.doREQ_ACT("DROP TABLE SRC_DATAGRID_TEMP");
        }

        /// <summary>
        /// Permet de vérifier que toutes les valeurs du datagrid sont renseignées
        /// </summary>
        /// <param name="dtTable">DataTable</param>
        /// <returns>True or false</returns>
        public bool VerifDonneeUmRempli(DataTable dtTable)
        {
            int iNonRemplies = LignesNonRemplies(dtTable);

            if (iNonRemplies != 0)
            {
                MessageBox.Show("RESULTATS NON VALIDES" + '\n' +
                    "Il reste " + iNonRemplies + " UM non renseignée(s), veuillez compléter",
                    "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Permet de mettre à jour la table défintive
        /// </summary>
        /// <param name="dtEntree">Table en entrée pour la mise à jour</param>
        public void MajDefTab(DataTable dtEntree)
        {
            DataTable dtTRTTemp = new DataTable();

            dtTRTTemp = dtEntree.Copy();
            
            dtTRTTemp = ModifTabDef(dtTRTTemp);
            ImportTabDef(dtTRTTemp);

            dtTRTTemp.Dispose();
        }

        /// <summary>
        /// Permet de modifier l'importation d'une table après avoir récupérer la donnée issue du CRT
        /// </summary>
        /// <param name="dtEntree">DataTable à intervertir</param>
        /// <returns></returns>
        public DataTable ModifTabDef(DataTable dtEntree)
        {
            return ModifTabDefDate(ModifTabDefLib(dtEntree, "LIBTYP"), "DATEFFET");
        }

        /// <summary>
        /// Permet de modifier une table contenant une date 10 au format 8
        /// </summary>
        /// <param name="dtEntree">Donnée à vérifier</param>
        /// <param name="sNomChampDate">Nom du champs date</param>
        /// <returns></returns>
        public DataTable ModifTabDefDate(DataTable dtEntree, string sNomChampDate)
        {
            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow drCur = dtEntree.Rows[i];
                // RenvoiDate8 needs exactly 10 characters split on '/' or '-'; any other value
                // becomes an empty string.
                drCur[sNomChampDate] = RenvoiDate8(drCur[sNomChampDate].ToString().Trim());
            }

            return dtEntree;
        }

        /// <summary>
        /// Permet de renvoyer la table d'entrée correctement filtrée
        /// </summary>
        /// <param name="dtEntree">DataTable à filtrer</param>
        /// <param name="sNomChampTypAutorisation">Nom de la colonne pour modification</param>
        /// <returns>Renvoi une table corrigée</returns>
        public DataTable ModifTabDefLib(DataTable dtEntree, string sNomChampTypAutorisation)
        {
            DataTable dtRESTemp = new DataTable();

            dtRESTemp = RenvoiTabRef();

            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow drCur = dtEntree.Rows[i];
                for (int j = 0; j < dtRESTemp.Rows.Count; j++)
                {
                    DataRow drRef = dtRESTemp.Rows[j];
                    // Match is on the trimmed label; a label with no match in REFTYP is left as is
                    // and so is exported as text.
                    if (drCur[sNomChampTypAutorisation].ToString().Trim() == drRef["LIBTYP"].ToString().Trim())
                    {
                        drCur[sNomChampTypAutorisation] = drRef["TYPUM"].ToString().Trim();
                    }
                }
            }

            dtRESTemp.Dispose();
            return dtEntree;
        }

        /// <summary>
        /// Permet de renvoyer le nombre de lignes non renseignées dans le grid
        /// </summary>
        /// <param name="dtEntree">DataTable d'entrée</param>
        /// <returns>Renvoie un entier relatif au nombre de lignes non renseignées</returns>
        public int LignesNonRemplies(DataTable dtEntree)
        {
            int iNonRemplies = 0;

            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                // A row needs both a date and a type; the bed count is not checked here.
                if (dtEntree.Rows[i]["DATEFFET"].ToString().Trim() == "" ||
                    dtEntree.Rows[i]["LIBTYP"].ToString().Trim() == "")
                {
                    iNonRemplies++;
                }
            }

            return iNonRemplies;
        }

        /// <summary>
        /// Permet d'importer la table défintive dans la table provisoire pour le récapitulatif
        /// </summary>
        /// <param name="dtEntree">DataTable d'entrée</param>
        public void ImportTabDef(DataTable dtEntree)
        {
            string FicUM = OCnfCur.sDirFmt + @"\fic_um_def.txt";

            // Insertion du data dans le dataGrid
            FileInfo LeFicDef = new FileInfo(FicUM);

            CreaFicCsvDef( dtEntree, FicUM);
            // Import into LISTE_UM reads the schema.ini section named after this file, which is
            // why CreaFicCsvDef writes the section.
            OConn.ImporterFichier(LeFicDef.FullName, "LISTE_UM", iACCESS);

            // suppresion du fichier
            LeFicDef.Delete();
        }

        /// <summary>
        /// Engagement d'écriture de fichier 
        /// </summary>
        /// <param name="dtEntree">DataTable d'entrée</param>
        /// <remarks>
        /// Besoin pour l'importation d'un fichier schema car ciels n'lis pas les runs d'espaces puor éclater les champs
        /// </remarks>
        public void CreaFicCsvDef(DataTable dtEntree, string sFicSortie)
        {
            StreamWriter OStrUMDef = new StreamWriter(sFicSortie, false, Encoding.Default);

            FileInfo OFicInfo = new FileInfo(sFicSortie);

            for (int i = 0; i < dtEntree.Rows.Count; i++)
            {
                DataRow drCur = dtEntree.Rows[i];
                OStrUMDef.WriteLine(drCur["UM"].ToString() + ";" +  drCur["LIBTYP"].ToString() + ";"
                + drCur["DATEFFET"].ToString() + ";" + drCur["NBLITS"].ToString());
            }

            // schema.ini is opened in append mode, so running it again adds another section with
            // the same name.
            CreaFicUmDefSchema('[' + OFicInfo.Name + ']');
            OStrUMDef.Close();
        }

        /// <summary>
        /// Permet de créer le fichier shéma de l'importation en ASCII
        /// </summary>
        /// <param name="sNomFicSchema">Nom du fichier shéma but de l'entique dans le fichier Schema.ini</param>
        /// <returns></returns>
        public void CreaFicUmDefSchema(string sNomFicSchema)
        {
            StreamWriter OStrFicSchema = new StreamWriter(OCnfCur.sDirFmt + @"\schema.ini", true, Encoding.Default);
            OStrFicSchema.WriteLine(sNomFicSchema);
            OStrFicSchema.WriteLine("ColNameHeader=False");
            OStrFicSchema.WriteLine("Format=Delimited(;)");
            OStrFicSchema.WriteLine("MaxScanRows=10");
            OStrFicSchema.WriteLine("CharacterSet=ANSI");
            OStrFicSchema.WriteLine("col1=UM Char Width 4");
            OStrFicSchema.WriteLine("col2=TYPUM Char Width 2");
            OStrFicSchema.WriteLine("col3=DATEFFET Char Width 8");
            // The schema names the columns in file order UM;type;date;beds, matching the WriteLine
            // above.
            OStrFicSchema.WriteLine("col4=NBLITS Char Width 8");
            OStrFicSchema.Close();
        }
        
        /// <summary>
        /// Permet de traiter le fichier de type U de l'QUATEVIA
        /// </summary>
        /// <param name="sFicUm">Fichier U de l'QUATEVIA</param>
        /// <param name="sParam">Code Finess, Année, Peiode</param>
        public void TraitFicComp(string sFicUm, string sParam)
        {
            string[] sValComSup = sParam.Split('.');

            IniFile OFicIni = new IniFile(OCnfCur.sFicIni);
            CreaFicUmDef(sFicUm, OFicIni.IniReadValue("AGRAF", "FicUMDef"), sValComSup[0], sValComSup[1], sValComSup[2]);
        }

        /// <summary>
        /// Permet de créer le fichier d'UM définitif
        /// </summary>
        /// <param name="sFicUm">Fichier d'entrée</param>
        /// <param name="sFicUmDef">Fichier de sortie</param>
        /// <param name="sFiness">Code Finess</param>
        /// <param name="sAnnee">Année</param>
        /// <param name="sPeriode">Période</param>
        private void CreaFicUmDef(string sFicUm, string sFicUmDef, string sFiness, string sAnnee, string sPeriode)
        {
            // On ouvre le fichier en lecture
            string ligne = string.Empty;
            StreamReader FicUmReader = new StreamReader(sFicUm, Encoding.Default);

            // On ouvre le fichier en écriture
            StreamWriter FicDefWriteur = new StreamWriter(sFicUmDef, false, Encoding.Default);

            try
            {
                // On recopie le fichier lignes par lignes avec ADD en début de chaîne
                while ((ligne = FicUmReader.ReadLine()) != null)
                {
                    // Each line gets a prefix: FINESS right-aligned in 9 characters, "J07", the
                    // year padded to 4 and the period zero-padded to 2.
                    FicDefWriteur.WriteLine("{0}J07{1}{2}{3}", sFiness.PadLeft(9, ' '), sAnnee.PadLeft(4, '0'),
                        sPeriode.PadLeft(2, '0'), ligne);
                }
            }
            catch
            {
                throw new OException("Traitement du fichier d'UM définitif erroné");
            }
            finally
            {
                // On ferme les fichiers
                FicUmReader.Close();
                FicDefWriteur.Close();
            }
        }

        /// <summary>
        /// Permet de renvoyer le nom du fichier à partir du fichier de configuration
        /// </summary>
        /// <returns>renvoie le nom final du traitement</returns>
        public string NomFicTt()
        {
            IniFile OFicIni = new IniFile(OCnfCur.sFicIni);
            string sFinessTt = OFicIni.IniReadValue("Param", "Finess");
            string sPeriodeTt = OFicIni.IniReadValue("Param", "PeriodeTri");
            string sAnneeTt = OFicIni.IniReadValue("Param", "Annee");

            // Builds "finess.annee.periode", which callers split on '.' and read at index 1 for
            // the year, so a finess containing '.' breaks them.
            return sFinessTt + "." + sAnneeTt + "." + sPeriodeTt;
        }
    }
}
