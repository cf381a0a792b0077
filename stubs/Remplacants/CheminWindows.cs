// Outil commun des remplaçants (stand-ins) gérés : ce fichier est compilé dans chacun d'eux.
// Le programme leur passe des chemins Windows ("/.../install\sys\fmt\x.fmt") ; ils les ramènent
// au séparateur du système pour les ouvrir, avec ou sans MONO_IOMAP.
using System.IO;

namespace Remplacants
{
	internal static class CheminWindows
	{
		internal static string Local(string sChemin)
		{
			return sChemin == null ? null : sChemin.Replace('\\', Path.DirectorySeparatorChar);
		}
	}
}
