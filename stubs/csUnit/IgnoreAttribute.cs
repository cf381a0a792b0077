// Stand-in (remplaçant) de csUnit : ce n'est pas le produit csUnit, seulement de quoi compiler et
// exécuter les tests du projet (QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test) sous Mono.
// Marque un test (ou une fixture entière) à ne pas exécuter ; le lanceur l'affiche avec sa raison.

using System;

namespace csUnit
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class IgnoreAttribute : Attribute
	{
		private string sRaison;

		public IgnoreAttribute(string reason)
		{
			sRaison = reason;
		}

		// Raison affichée par le lanceur
		public string Reason
		{
			get { return sRaison; }
		}
	}
}
