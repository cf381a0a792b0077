// Stand-in (remplaçant) de l'énumération CompressionLevel de la bibliothèque ZipForge (ComponentAce).
// Ce n'est pas le produit réel : seules les valeurs utilisées par QUATEVIAZipLib64 sont fournies.
// QUATEVIAZipLib64 convertit numériquement sa propre énumération : les valeurs 0 à 3 doivent rester alignées.
namespace ComponentAce.Compression.Archiver
{
	/// <summary>
	/// Niveau de compression des entrées ajoutées à une archive.
	/// </summary>
	public enum CompressionLevel
	{
		None    = 0,	// aucune compression (deflate niveau 0)
		Fastest = 1,	// deflate niveau 1
		Normal  = 2,	// deflate niveau 6
		Max     = 3		// deflate niveau 9
	}
}
