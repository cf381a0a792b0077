// Stand-in (remplaçant) des options de découpage en volumes de la bibliothèque ZipForge (ComponentAce).
// Ce n'est pas le produit réel : la valeur est conservée mais sans effet (pas de découpage).
namespace ComponentAce.Compression.ZipForge
{
	/// <summary>
	/// Options de ZipForge.SpanningOptions.
	/// </summary>
	public class SpanningOptions
	{
		private bool bAdvancedNaming = false;

		/// <summary>
		/// Nommage des volumes (sans effet, l'archive n'est jamais découpée).
		/// </summary>
		public bool AdvancedNaming
		{
			get { return bAdvancedNaming; }
			set { bAdvancedNaming = value; }
		}
	}
}
