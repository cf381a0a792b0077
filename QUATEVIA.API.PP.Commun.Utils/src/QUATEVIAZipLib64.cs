/*
 * Wraps the ZipForge archiver to create, extract and inspect zip archives. Callers first set
 * instance properties, not method arguments: ZipFileName, and as needed FolderToZip, BaseDir,
 * OutputFolder, Password and NiveaudeCompression. They then call one method. Each method builds
 * and disposes its own ZipForge object, so no archive stays open between calls. Folder methods
 * read files straight from FolderToZip, while Zip and ZipWithPassword use a list filled beforehand
 * by AddFileToZip and reset by EmptyLOF; every zip method deletes any existing archive at
 * ZipFileName before writing.
 */
using System;

using System.Collections;
using System.IO;
using ComponentAce.Compression.Archiver;
using ComponentAce.Compression.ZipForge;

namespace QUATEVIA.API.PP.Commun.Utils
{
    public class QUATEVIAZipLib64
    {
        const long DEFAULT_MAX_SIZE = 2147483648;

        private string zipname;
        private string folder2zip;
        private long volumesize;
        /// <summary>
        /// Full paths queued by AddFileToZip. The list survives across calls to Zip and
        /// ZipWithPassword until EmptyLOF clears it, so a reused instance also re-adds files queued
        /// for an earlier archive.
        /// </summary>
        private ArrayList LOF;
        private string destfolder;
        private string _password;
        private string _basedir;

        /// <summary>
        /// Each zip method casts these values straight to ComponentAce's CompressionLevel, so the
        /// numbers 0 to 3 must keep matching that enum's members one for one.
        /// </summary>
        public enum CompressionLevel
        {
            None    = 0,
            Fastest = 1,
            Normal  = 2,
            Max     = 3
        };

        /// <summary>
        /// Names and folders start as empty strings so the string.Empty checks in the methods work;
        /// Password and BaseDir stay null until assigned, and compression defaults to Normal.
        /// </summary>
        public QUATEVIAZipLib64()
        {
            ZipFileName = string.Empty;
            FolderToZip = string.Empty;
            LOF  = new ArrayList ();
            OutputFolder = string.Empty;
            NiveaudeCompression = QUATEVIAZipLib64.CompressionLevel.Normal;
        }

        /// <summary>
        /// Attribute le basedir du zip
        /// </summary>
        public string BaseDir {
            // Write-only. It is read only by ZipFolderWithPath and ZipFolderWithPathWithPassword,
            // where it becomes the archiver's base directory for computing the relative paths
            // stored in the archive.
            set { _basedir = value; }
        }

        /// <summary>
        /// Attribut le chemin du ZIP avec son extension
        /// </summary>
        public string ZipFileName
        {
            get { return this.zipname;  }
            set { zipname = value;  }
        }

        /// <summary>
        /// Attribut le chemin du dossier à zipper
        /// </summary>
        public string FolderToZip
        {
            get { return this.folder2zip;  }
            set { folder2zip = value;  }
        }

        /// <summary>
        /// Attribut le chemin de destination pour l'action d'unzip !
        /// </summary>
        public string OutputFolder
        {
            get { return this.destfolder;  }
            set { destfolder = value;  }
        }

        /// <summary>
        /// Attribut le mot de passe du ZIP
        /// </summary>
        public string Password
        {
            get { return this._password;  }
            set { _password = value;  }
        }

        public CompressionLevel NiveaudeCompression { get; set; }


        /// <summary>
        /// Zip un dossier
        /// </summary>
        public void ZipFolder()
        {
            ZipForge zip = new ZipForge();

            try
            {
                // Only an empty name is rejected here; a null ZipFileName passes this check and
                // fails at File.Delete instead.
                if (ZipFileName == string.Empty)
                    throw new Exception("Veuillez donner un nom au ZIP.");

                if (!Directory.Exists(FolderToZip))
                    throw new Exception("Le dossier à zipper n'existe pas !");

                // File.Delete does nothing when the file is absent, so this succeeds on a first
                // run and otherwise makes sure the archive is built from scratch.
                File.Delete(ZipFileName);

                zip.FileName = ZipFileName;
                zip.OpenArchive(System.IO.FileMode.Create);

                zip.CompressionLevel = (ComponentAce.Compression.Archiver.CompressionLevel)NiveaudeCompression;
                // The "*.*" mask below is resolved against this base directory, so it picks up the
                // files of FolderToZip.
                zip.BaseDir = FolderToZip;

                zip.Zip64Mode = Zip64Mode.Enabled;
                // NoPath stores bare file names, so two files with the same name would map to one
                // entry name.
                zip.Options.StorePath = StorePathMode.NoPath;

                zip.AddFiles("*.*");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.CloseArchive();
                zip.Dispose();
            }
        }

        /// <summary>
        /// Zipper un dossier en spécifiant le niveau de compression
        /// et le mot de passe pour le ZIP
        /// </summary>
        public void ZipFolderWithPassword ()
        {
            ZipForge zip = new ZipForge();

            try
            {
                if (ZipFileName == string.Empty)
                    throw new Exception("Veuillez donner un nom au ZIP.");

                if (!Directory.Exists(FolderToZip))
                    throw new Exception("Le dossier à zipper n'existe pas !");

                File.Delete(ZipFileName);

                zip.FileName = ZipFileName;
                zip.OpenArchive(System.IO.FileMode.Create);

                zip.CompressionLevel = (ComponentAce.Compression.Archiver.CompressionLevel)NiveaudeCompression;
                zip.BaseDir = FolderToZip;

                zip.Zip64Mode = Zip64Mode.Enabled;
                zip.Options.StorePath = StorePathMode.NoPath;
                // The password is set after opening and before AddFiles, so the files added next
                // are written with it.
                zip.Password = _password;
                
                zip.AddFiles("*.*");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.CloseArchive();
                zip.Dispose();
            }
        }

        /// <summary>
        /// Zipper un dossier avec path
        /// </summary>
        public void ZipFolderWithPath ()
        {
            ZipForge zip = new ZipForge();
            try
            {
                if (ZipFileName == string.Empty)
                    throw new Exception("Veuillez donner un nom au ZIP.");

                if (!Directory.Exists(FolderToZip))
                    throw new Exception("Le dossier à zipper n'existe pas !");

                File.Delete(ZipFileName);

                zip.FileName = ZipFileName;
                zip.OpenArchive(System.IO.FileMode.Create);
                zip.CompressionLevel = (ComponentAce.Compression.Archiver.CompressionLevel)NiveaudeCompression;
                // Unlike ZipFolder, the base is _basedir, not FolderToZip. With RelativePath, an
                // entry's stored path is taken relative to it; for example, base C:\data and file
                // C:\data\in\a.txt give in\a.txt. FolderToZip should therefore lie under BaseDir.
                zip.BaseDir = _basedir;

                zip.Zip64Mode = Zip64Mode.Enabled;
                zip.Options.CreateDirs = true;
                zip.Options.StorePath = StorePathMode.RelativePath;
                // Directory.GetFiles without a search option returns only the files directly in
                // FolderToZip, not those of its subfolders; each full path is added on its own.
                foreach(string file in System.IO.Directory.GetFiles(FolderToZip))
                    zip.AddFiles(file);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.CloseArchive();
                zip.Dispose();
            }
        }

        /// <summary>
        /// Zipper un dossier avec path + mot de passe
        /// </summary>
        public void ZipFolderWithPathWithPassword()
        {
            ZipForge zip = new ZipForge();
            try
            {
                if (ZipFileName == string.Empty)
                    throw new Exception("Veuillez donner un nom au ZIP.");

                if (!Directory.Exists(FolderToZip))
                    throw new Exception("Le dossier à zipper n'existe pas !");

                File.Delete(ZipFileName);

                zip.FileName = ZipFileName;
                zip.OpenArchive(System.IO.FileMode.Create);
                zip.CompressionLevel = (ComponentAce.Compression.Archiver.CompressionLevel)NiveaudeCompression;
                zip.BaseDir = _basedir;

                zip.Zip64Mode = Zip64Mode.Enabled;
                zip.Options.CreateDirs = true;
                zip.Options.StorePath = StorePathMode.RelativePath;
                // Same steps as ZipFolderWithPath, but the password is applied before files are
                // added, so every entry is written with it.
                zip.Password = _password;
                foreach (string file in System.IO.Directory.GetFiles(FolderToZip))
                    zip.AddFiles(file);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.CloseArchive();
                zip.Dispose();
            }
        }

        #region zip files list
        /*
         *  Ajout d'un ficheir à la liste des fichiers à zippers
         *  + Vidage de la liste
         */

        /// <summary>
        /// Vider la liste des fichiers à zipper
        /// </summary>
        public void EmptyLOF()
        {
            try
            {
                // Only empties the queue; it touches no archive on disk.
                this.LOF.Clear();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Ajout d'un fichier à la liste des fichiers à zipper !
        /// </summary>
        public void AddFileToZip(string FileName)
        {
            try
            {
                // Existence is checked here when the file is queued, and again in Zip, because the
                // file can disappear between the two calls.
                if (!File.Exists(FileName))
                    throw new FileNotFoundException();
                
                this.LOF.Add(FileName); 
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Création d'un ZIP à partir d'une liste de fichier (Fichiers invalides pas de prise en compte)
        /// </summary>
        public void Zip()
        {
            ZipForge zip = new ZipForge();
            try
            {
                if (ZipFileName == string.Empty)
                    throw new Exception("Veuillez donner un nom au ZIP.");

                // Only ZipFileName is validated; an empty LOF is not rejected before the archive
                // is opened.
                File.Delete(ZipFileName);

                zip.FileName = ZipFileName;
                zip.CompressionLevel = (ComponentAce.Compression.Archiver.CompressionLevel)NiveaudeCompression;

                zip.Zip64Mode = Zip64Mode.Enabled;
                // Zip itself sets BaseDir per file in the loop below, so this file-list path
                // ignores the BaseDir property.
                zip.Options.StorePath = StorePathMode.NoPath; // cette option fait que n'importe où est le fichier, il sera zippé sans arboresence de fichier !
                // No spanning: the output is one archive file, with Zip64 enabled for large
                // content.
                zip.SpanningMode = SpanningMode.None;
                zip.SpanningOptions.AdvancedNaming = true;

                zip.OpenArchive();

                FileInfo fi;

                // For each queued path the base directory is switched to the file's own folder and
                // only its name is added. For example, C:\a\x.txt gives BaseDir C:\a and
                // AddFiles("x.txt"), so files from different folders end up flat at the archive
                // root.
                foreach(string FileName in LOF)
                {
                    // A queued file that no longer exists throws FileNotFoundException and stops
                    // the loop, so the rest of the list is not added.
                    if (File.Exists(FileName) == true)
                    {
                        fi = new FileInfo(FileName);
                        zip.BaseDir = fi.DirectoryName ;
                        zip.AddFiles(fi.Name);
                    }else
                        throw new FileNotFoundException();
                }

                // Closing is inside the try, so when an exception is thrown only Dispose in the
                // finally block runs.
                zip.CloseArchive();
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.Dispose();
            }
        }

        /// <summary>
        /// Same flow as Zip, with _password assigned before OpenArchive so every file added from
        /// LOF goes in with it.
        /// </summary>
        public void ZipWithPassword ()
        {
            ZipForge zip = new ZipForge();

            try
            {
                if (ZipFileName == string.Empty)
                    throw new Exception("Veuillez donner un nom au ZIP.");

                File.Delete(ZipFileName);

                zip.FileName = ZipFileName;
                zip.CompressionLevel = (ComponentAce.Compression.Archiver.CompressionLevel)NiveaudeCompression;
                zip.Zip64Mode = Zip64Mode.Enabled;
                zip.Options.StorePath = StorePathMode.NoPath; // cette option fait que n'importe où est le fichier, il sera zippé sans arboresence de fichier !
                zip.SpanningMode = SpanningMode.None;
                zip.SpanningOptions.AdvancedNaming = true;
                zip.Password = _password;
                zip.OpenArchive();

                FileInfo fi;

                foreach (string FileName in LOF)
                {
                    if (File.Exists(FileName) == true)
                    {
                        fi = new FileInfo(FileName);
                        zip.BaseDir = fi.DirectoryName;
                        zip.AddFiles(fi.Name);
                    }
                    else
                        throw new FileNotFoundException();
                }

                zip.CloseArchive();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.Dispose();
            }
        }

        /// <summary>
        /// Dezip un fichier vers le répertoire donnée dans OutputFolder !
        /// </summary>
        public void Unzip()
        {
            ZipForge zip = new ZipForge();
            try
            {
                // CreateDirectory also creates any missing parent folders of OutputFolder.
                if (!Directory.Exists(OutputFolder))
                {
                    System.IO.Directory.CreateDirectory(OutputFolder);
                }

                zip.FileName = ZipFileName;
                // Password is passed as it stands, including null when none was set.
                zip.Password = Password;
                zip.OpenArchive();

                // The base directory is set after opening, and it is the target into which the
                // entries are extracted.
                zip.BaseDir = OutputFolder;
                // With CreateDirs off, entries land directly in OutputFolder and their stored
                // folders are not recreated.
                zip.Options.CreateDirs = false;

                zip.ExtractFiles("*.*");

                zip.CloseArchive();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.Dispose();
            }
        }

        /// <summary>
        /// Dezip un fichier vers le répertoire donnée dans OutputFolder avec les sous répertoires !
        /// </summary>
        public void UnzipWithPath ()
        {
            ZipForge zip = new ZipForge();
            try
            {
                if (!Directory.Exists(OutputFolder))
                {
                    System.IO.Directory.CreateDirectory(OutputFolder);
                }

                zip.FileName = ZipFileName;
                zip.Password = Password;
                zip.OpenArchive();

                zip.BaseDir = OutputFolder;
                // With CreateDirs on, the relative folders stored in the archive, such as those
                // written by ZipFolderWithPath, are recreated under OutputFolder.
                zip.Options.CreateDirs = true;

                zip.ExtractFiles("*.*");

                zip.CloseArchive();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.Dispose();
            }
        }

        /// <summary>
        /// Vérifier l'intégrité d'une archive
        /// </summary>
        public bool IsValideArchive()
        {
            // Any exception is rethrown, so the method returns only a value read from
            // IsValidArchiveFile.
            bool isValide = false;

            ZipForge zip = new ZipForge();
            try
            {
                // Creates OutputFolder as a side effect even though this method only checks the
                // archive.
                if (!Directory.Exists(OutputFolder))
                {
                    System.IO.Directory.CreateDirectory(OutputFolder);
                }

                zip.FileName = ZipFileName;
                zip.Password = _password;
                zip.BaseDir = OutputFolder;

                // The check runs on the file named by ZipFileName without an explicit OpenArchive
                // call here.
                isValide = zip.IsValidArchiveFile();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.Dispose();
            }
            return isValide;
        }
        /// <summary>
        /// Vérifier si le password passé en paramètre si correspond à l'archive !
        /// </summary>
        public bool IsPasswordValid(string password)
        {
            bool isValide = false;
            ZipForge zip = new ZipForge();
            try
            {
                // Empty OutputFolder is rejected up front because it is used as the base directory
                // below.
                if (OutputFolder == string.Empty)
                    throw new Exception("OutputFolder obligatoire - QUATEVIAZipLib64.IsPasswordValid");

                if (!Directory.Exists(OutputFolder))
                {
                    System.IO.Directory.CreateDirectory(OutputFolder);
                }

                zip.FileName = ZipFileName;
                zip.BaseDir = OutputFolder;
                // FileMode.Open requires the archive to exist already.
                zip.OpenArchive(FileMode.Open);
                // The checked password is the parameter, not the Password property; the instance's
                // own password is left as it was.
                zip.Password = password;

                // The "*.*" mask makes the check run against the archive's entries rather than a
                // single named file.
                isValide = zip.IsFilePasswordValid("*.*", password);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.Dispose();
            }
            return isValide;
        }

        /// <summary>
        /// Retourne le nombre de fichier dans une archive 
        /// </summary>
        public long FileCount()
        {
            // The -1 starting value is replaced by zip.FileCount on success, and any failure is
            // rethrown before the return is reached.
            long count = -1;
            ZipForge zip = new ZipForge();
            try
            {
                if (OutputFolder == string.Empty)
                    throw new Exception("OutputFolder obligatoire - QUATEVIAZipLib64.FileCount");

                if (!Directory.Exists(OutputFolder))
                {
                    System.IO.Directory.CreateDirectory(OutputFolder);
                }

                zip.FileName = ZipFileName;
                zip.BaseDir = OutputFolder;
                zip.OpenArchive(FileMode.Open);
                // The stored password is applied after opening; the count comes from the open
                // archive.
                zip.Password = _password;

                count = zip.FileCount;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                zip.Dispose();
            }
            return count;
        }
    }
}
