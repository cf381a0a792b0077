/*
 * Builds a zipped export archive through ePOPArchive, naming it from a dotted parameter string and
 * the configured export directory. Callers set OConfCurr, pass the parameters to MajParam, set the
 * two signatures, then call GenereExport, which removes any archive with the same name, fills in
 * the archive's metadata and builds it. AjoutExport hands further files to the same archive
 * object. Dispose sets the archive and the parameters to null, so later calls on the object fail.
 */
using System;


using GestionArchivePop;
using commun;
using configuration;
using QUATEVIA.API.PP.Commun.Utils;

namespace exportation
{
    public  class OExportation : QUATEVIAZipLib64
    {
        OConfig MyConfig ;
        ePOPArchive OArchive ;
        string  SgnApp = System.String.Empty;
        string  SgnDAT = System.String.Empty;
        /// <summary>
        /// These are the parts of the dotted parameter string: index 0 is the finess, 1 the year
        /// and 2 the period. All three stay empty until MajParam runs.
        /// </summary>
        string[] Param = {System.String.Empty, System.String.Empty, System.String.Empty} ;
        string NomExp = System.String.Empty;

        public OExportation()
            : base()
        {
          OArchive = new ePOPArchive();

        }


        public OConfig OConfCurr
        {
            get
            {
                return MyConfig;
            }
            set
            {
                MyConfig = value;
            }
        }

        string sFiness
        {
            get
            {
                return Param[0];
            }
        }

        string sPeriode
        {
            get
            {
                return Param[2];
            }
        }

        string sAnnee
        {
            get
            {
                return Param[1];
            }
        }

        public string sNomExp
        { 
            get
            {
            // With export directory D and NomExp aaa.bbb.ccc, this gives
            // D\aaa.bbb.ccc.ano_rsa_rsfa.zip.
            return OConfCurr.sDirExp + "\\" + NomExp + ".ano_rsa_rsfa.zip";
            }
        }

        public string sSgnAppli
        {
            get
            {
                return SgnApp;
            }
            set
            { 
                SgnApp = value;
            }
        }

        public string sSgnDATIM
        {
            get
            {
                return SgnDAT;
            }
            set
            { 
                SgnDAT = value;
            }
        }

        public void MajParam(string sParametres) 
        { 
            // An empty or null string keeps the previous parameters and name. Splitting
            // "aaa.bbb.ccc" gives finess aaa, year bbb, period ccc and NomExp aaa.bbb.ccc. With
            // fewer than three parts, the sPeriode read throws IndexOutOfRangeException, and any
            // parts past the third are left out of the name.
            if (sParametres != System.String.Empty && sParametres != null)
            {
                Param = sParametres.Split('.');
                NomExp = sFiness + "." + sAnnee + "." + sPeriode;
            }
        }

        public void GenereExport()
        {
            if (System.IO.File.Exists(sNomExp))
            {
                System.IO.File.Delete(sNomExp);
            }
            try
            {
                OArchive.Annee = sAnnee;
                OArchive.Finess = sFiness;
                OArchive.Periode = sPeriode;

                OArchive.ArchiveFilePath = sNomExp;
                OArchive.ApplicationCible = "mat2a";
                OArchive.ChampPMSI = "mco";
                OArchive.Statut = "oqn";
                OArchive.TypeArchive = "ano-rsa-fact-rsfa";
                OArchive.ApplicationGeneratrice = OConfCurr.RenvoiNomLogiciel() +
                 " " + OConfCurr.RenvoiVersionLogiciel();
                OArchive.SignatureApplicationGeneratrice = sSgnAppli;
                OArchive.ArchiveID = sSgnDATIM;
                OArchive.NbPartiesArchive = "1";
                OArchive.NumeroArchive = "0";
                OArchive.DatafileName = "data.zip";
                OArchive.construitArchive();
            }
            catch (Exception Exept)
            {
                // The rethrown OException carries the caught exception's InnerException, not the
                // caught exception itself.
                throw new OException("Création de l'archive" + System.Environment.NewLine +
                    Exept.Message, Exept.InnerException);
            }
        }

        public void AjoutExport(string sFichier)
        {
            OArchive.ajoutFichier(sFichier);
        }

        public void Dispose()
        {
            OArchive = null ;
            Param = null;
            NomExp = null;
        }

    }
}
