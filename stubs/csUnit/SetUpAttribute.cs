// Stand-in (remplaçant) de csUnit : ce n'est pas le produit csUnit, seulement de quoi compiler et
// exécuter les tests du projet (QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test) sous Mono.
// Marque la méthode exécutée avant chaque test de la fixture.

using System;

namespace csUnit
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class SetUpAttribute : Attribute
	{
		public SetUpAttribute()
		{
		}
	}
}
