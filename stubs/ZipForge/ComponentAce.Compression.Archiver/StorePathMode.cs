// Stand-in (remplaçant) de l'énumération StorePathMode de la bibliothèque ZipForge (ComponentAce).
// Ce n'est pas le produit réel : seules les valeurs utilisées par QUATEVIAZipLib64 sont fournies.
namespace ComponentAce.Compression.Archiver
{
	/// <summary>
	/// Chemin enregistré dans le nom des entrées ajoutées.
	/// </summary>
	public enum StorePathMode
	{
		NoPath       = 0,	// nom du fichier seul
		RelativePath = 1	// chemin relatif au BaseDir, séparateurs '/'
	}
}
