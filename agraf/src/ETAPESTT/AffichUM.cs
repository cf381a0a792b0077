/*
 * Builds an XML result file in the configured format directory and opens it in Internet Explorer.
 * Callers set OCnfCur and OTraitUM, then call Initialise, which fixes the path and writes the
 * file, and only after that Affiche, which reads the stored path; before Initialise, NomFicRes is
 * still null.
 */
using System.Text;

using System.IO;
using configuration;

namespace ETAPESTT
{
    public class AffichUM
    {
        OConfig CnfCur;
        TraitUM TraitUM;
        string NomFicRes;

        public AffichUM()
        {
        }

        public OConfig OCnfCur
        {
            get
            {
                return CnfCur;
            }
            set
            {
                CnfCur = value;
            }
        }

        public TraitUM OTraitUM
        {
            get
            {
                return this.TraitUM;
            }
            set
            {
                this.TraitUM = value;
            }
        }

        public void Initialise()
        {
            // The path is the format directory, a backslash, then result_fic.xml.
            NomFicRes = OCnfCur.sDirFmt + @"\result_fic.xml";
            InitializeDtGrid(NomFicRes);
        }

        private void InitializeDtGrid(string sNomFic)
        {
            FileInfo  OfichRes;
            int iPos = 0;

            OfichRes = new FileInfo(sNomFic);
            // Passing false overwrites any earlier result file instead of appending to it.
            StreamWriter SwTrtFic = new StreamWriter(OfichRes.FullName, false, Encoding.Default);

            SwTrtFic.WriteLine("<" + "?xml" + " version=" + '"' + "1.0" + '"' + " encoding=" + '"' + "ISO-8859-1" + '"' + "?" + ">");
            SwTrtFic.WriteLine("<" + "?xml:stylesheet" + " href=" + '"' + "module_genrsap.xsl" + '"' + " type=" + '"' + "text/xsl" + '"' + "?" + ">");
            // When the TAB_EFFRUM check fails, the file keeps only the two header lines.
            if (OTraitUM.VerifTabValid("TAB_EFFRUM", ref iPos))
            {
              SwTrtFic.Write(OTraitUM.RecupDtGridEnrgtFIC().DataSet.GetXml());
            }
            SwTrtFic.Close();

        }

        public void Affiche()
        {
            FileInfo OfichRes;

            OfichRes = new FileInfo(NomFicRes);
            // If the file is missing, nothing is opened.
            if (OfichRes.Exists)
            {
                System.Diagnostics.Process.Start("Iexplore.exe", OfichRes.FullName);
            }

        }

    }
}
