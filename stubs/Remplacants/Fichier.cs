// Outil commun des remplaçants (stand-ins) gérés : ce fichier est compilé dans ceux qui comptent les
// lignes d'un fichier texte (genrsa, CtlSejOqn).
using System.IO;
using System.Text;

namespace Remplacants
{
	internal static class Fichier
	{
		/// <summary>
		/// Nombre de lignes non blanches du fichier (ANSI)
		/// </summary>
		internal static int CompteLignes(string sFic)
		{
			int iNb = 0;
			StreamReader srFic = new StreamReader(sFic, Encoding.Default);
			try
			{
				string sLigne;
				while ((sLigne = srFic.ReadLine()) != null)
				{
					if (sLigne.Trim().Length > 0)
						iNb++;
				}
			}
			finally
			{
				srFic.Close();
			}
			return iNb;
		}
	}
}
