// Stand-in (remplaçant) des options d'archive de la bibliothèque ZipForge (ComponentAce).
// Ce n'est pas le produit réel : seules les options utilisées par QUATEVIAZipLib64 sont fournies.
using ComponentAce.Compression.Archiver;

namespace ComponentAce.Compression.ZipForge
{
	/// <summary>
	/// Options de ZipForge.Options : chemin enregistré à l'ajout, dossiers recréés à l'extraction.
	/// </summary>
	public class ArchiverOptions
	{
		private StorePathMode eStorePath = StorePathMode.RelativePath;
		private bool bCreateDirs = true;

		/// <summary>
		/// Chemin enregistré dans le nom des entrées ajoutées par AddFiles.
		/// </summary>
		public StorePathMode StorePath
		{
			get { return eStorePath; }
			set { eStorePath = value; }
		}

		/// <summary>
		/// true : ExtractFiles recrée les dossiers enregistrés ; false : extraction par nom seul.
		/// </summary>
		public bool CreateDirs
		{
			get { return bCreateDirs; }
			set { bCreateDirs = value; }
		}
	}
}
