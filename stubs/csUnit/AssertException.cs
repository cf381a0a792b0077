// Stand-in (remplaçant) de csUnit : ce n'est pas le produit csUnit, seulement de quoi compiler et
// exécuter les tests du projet (partie 001) sous Mono.
// Exception levée par une assertion en échec (classe Assert).

using System;

namespace csUnit
{
	public class AssertException : Exception
	{
		public AssertException(string message) : base(message)
		{
		}
	}
}
