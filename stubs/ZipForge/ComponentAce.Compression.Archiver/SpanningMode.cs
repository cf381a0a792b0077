// Stand-in (remplaçant) de l'énumération SpanningMode de la bibliothèque ZipForge (ComponentAce).
// Ce n'est pas le produit réel : le découpage en volumes n'est pas géré, seule la valeur None existe.
namespace ComponentAce.Compression.Archiver
{
	/// <summary>
	/// Découpage de l'archive en volumes (non géré : archive en un seul fichier).
	/// </summary>
	public enum SpanningMode
	{
		None = 0
	}
}
