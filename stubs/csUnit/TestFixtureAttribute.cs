// Stand-in (remplaçant) de csUnit : ce n'est pas le produit csUnit, seulement de quoi compiler et
// exécuter les tests du projet (QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test) sous Mono.
// Marque une classe de tests (fixture) : le lanceur en crée une instance et exécute ses méthodes [Test].

using System;

namespace csUnit
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class TestFixtureAttribute : Attribute
	{
		public TestFixtureAttribute()
		{
		}
	}
}
