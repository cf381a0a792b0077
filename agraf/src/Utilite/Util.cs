using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text;

namespace Utilite
{
		public class Util
		{
		public Util()
			{

			}
		// *************
		// Fonction de suppression sans plantage d'un fichier s'il existe
		// IN : variable contenant le nom du fichier que l'on veut supprimer
		public static void Suppr(string sFic)
			{
            try
            {
                // An empty name is skipped; any deletion error is shown in a message box and not
                // passed on to the caller.
                if (sFic != "")
                {
                    // ne supprimer que s'il existe
                    FileInfo fi = new FileInfo(sFic);
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }

                }
            }
            catch
            {
				MessageBox.Show("Erreur dans le suppression du fichier :" + sFic) ;
            }
        }

        public static void SupprDoss(string sDir)
        {
            DirectoryInfo di = new DirectoryInfo(sDir);
            // Only top-level files are deleted; subfolders stay. The first failure stops the loop
            // and leaves the remaining files in place.
            FileInfo[] f = di.GetFiles();
            try
            {
                for (int i = 0; i < f.Length; i++)
                {
                    // on efface uniquement les fichiers
                    f[i].Delete();

                }
            }
            catch(Exception)
            {
                MessageBox.Show("Erreur dans la suppression des fichiers du dossier " + di.Name);
            }  
        }

        // *************
        // Fonction de renommage de fichier si existance du fichier source et suppr de la cible
        // IN : variable contenant le nom du fichier que l'on veut convertir (sPath1)
        // IN : variable contenant le nom du fichier que l'on obtiendra (sPath2)

        public static bool Rename(string sPath1, string sPath2)
        {
            try
            {
                if (File.Exists(sPath1))
                {
                    // The move is done as copy then delete, after the target has been removed. If
                    // the delete fails after the copy, both files exist and false is returned.
                    Suppr(sPath2);
                    File.Copy(sPath1, sPath2, true);
                    File.Delete(sPath1);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }

        // *************
		// Fonction de concaténation de deux fichiers
		// IN : variable contenant le nom du fichier que l'on veut concaténer
		//		On l'ajoute au fichier ouvert en écriture
		// IN-OUT : le StreamWriter du fichier résultat
		public static void ConcatFic(string sNomFic, StreamWriter swFic)
		{	
			// On teste si le fichier existe
			if (File.Exists(sNomFic))
			{
				// Lecture du fichier
				StreamReader srLecture = new StreamReader(sNomFic, System.Text.Encoding.Default);
				try
				{
					// On l'ajoute dans le fichier déjà ouvert
					swFic.WriteLine(srLecture.ReadToEnd());
				}
				finally
				{
					// On ferme le fichier de lecture
					srLecture.Close();
				}
			} //fin if
		} // fin del méthode
		
		// *************
		// Fonction de gestion d'affichage de fichiers résultat
		// IN : variable contenant le nom du fichier que l'on veut afficher
        // Si le fichier se finit par .xml, le visualiser avec internet explorer
        // Sinon, le lancer directement (il vaut mieux éviter de tomber dessus pour la visu de .log)
		public static void Affiche(string sVarFic)
		{
			try 
			{
                // Any name that ends in "xml" opens in Internet Explorer; any other name is
                // started through the shell's file association.
                if (sVarFic.EndsWith("xml"))
                {
                    Process.Start("Iexplore.exe", "\"" + sVarFic + "\"");
                }
                else
                {
                    Process.Start(sVarFic);
                }
            }
			catch 
			{
				MessageBox.Show("Le rapport indiqué n'a pas été généré ou ne peut s'ouvrir", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);          
			}
		} // fin del méthode

		// *************
		// Fonction de suppression des fichiers résultats
		// IN : chemin pour supprimer les fichiers
		public static void SupprTemp(string sPath)
		{
			// Only this fixed list of files is removed, from the folder and its log subfolder;
			// files that are missing are skipped.
			Suppr(sPath + "\\fact.$$$");
			Suppr(sPath + "\\index.$$$");
			Suppr(sPath + "\\rsap.$$$");
			Suppr(sPath + "\\rsap1.$$$");
			Suppr(sPath + "\\rsfa.$$$");
			Suppr(sPath + "\\rsa.sor");
			Suppr(sPath + "\\diffghm.rsa");
			Suppr(sPath + "\\genrsap.log");
			Suppr(sPath + "\\rsa.err");
			Suppr(sPath + "\\fact.sor");
			Suppr(sPath + "\\fact.res");
			Suppr(sPath + "\\rsfa.sor");
			Suppr(sPath + "\\fact.err");
			Suppr(sPath + "\\merge.err");
			Suppr(sPath + "\\merge.res");
			Suppr(sPath + "\\merge2.res");
			Suppr(sPath + "\\chainage.sor");
			Suppr(sPath + "\\rss.ssent.txt");
			Suppr(sPath + "\\ctlrsf.log.txt");
			Suppr(sPath + "\\lsterr.log.txt");
			Suppr(sPath + "\\lsterr.out.txt");
			Suppr(sPath + "\\lsterrfact.txt");
			Suppr(sPath + "\\lstfact.sor");
			Suppr(sPath + "\\rsf_tt.txt");
			Suppr(sPath + "\\Log.txt");
			Suppr(sPath + "\\log\\LignesErr.log.txt");
			Suppr(sPath + "\\log\\LignesErrUM.log.txt");
			Suppr(sPath + "\\log\\LignesErrFact.log.txt");
		}
		
		// *************
		// Fonction renvoi de fichier suivant masque
		// IN : chemin du repertoire
		// IN : masque de recherche
		private static string RenvoiFicRep(string sPath, string sPattern)
		{
			try 
			{
				// Returns the first match in the order returned by Directory.GetFiles, or "" when
				// there is no match or on any error.
				string[] sTabFiles = Directory.GetFiles(sPath, sPattern);
				if(sTabFiles.Length > 0)
					return sTabFiles[0];
				else
					return "";
			}
			catch 
			{
				return "";
			}
		}
    }

    }
