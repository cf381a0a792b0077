// Stand-in (remplaçant) de l'énumération Zip64Mode de la bibliothèque ZipForge (ComponentAce).
// Ce n'est pas le produit réel : la valeur est conservée mais n'a pas d'effet,
// SharpZipLib décide seul du format Zip64 d'après la taille des entrées.
namespace ComponentAce.Compression.Archiver
{
	/// <summary>
	/// Emploi des extensions Zip64 (archives et fichiers de plus de 4 Go).
	/// </summary>
	public enum Zip64Mode
	{
		Disabled = 0,
		Enabled  = 1
	}
}
