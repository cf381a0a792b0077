// Stand-in (remplaçant) de csUnit : ce n'est pas le produit csUnit, seulement de quoi compiler et
// exécuter les tests du projet (QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test) sous Mono.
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
