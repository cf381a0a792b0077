using System;
using System.Reflection;

namespace tests.Outils
{
	/// <summary>
	/// Accès des tests aux gestionnaires et aux champs privés des fenêtres, pour les faire tourner
	/// comme le ferait un clic de l'utilisateur.
	/// </summary>
	public class Prive
	{
		const BindingFlags Drapeaux = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

		public static object Appelle(object OObjet, string sMethode, params object[] tArgs)
		{
			try
			{
				return OObjet.GetType().GetMethod(sMethode, Drapeaux).Invoke(OObjet, tArgs);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>
		/// Fait tourner un gestionnaire d'événement (sender, EventArgs) comme un clic.
		/// </summary>
		public static void Clic(object OObjet, string sGestionnaire)
		{
			Appelle(OObjet, sGestionnaire, null, EventArgs.Empty);
		}

		public static object Champ(object OObjet, string sChamp)
		{
			return OObjet.GetType().GetField(sChamp, Drapeaux).GetValue(OObjet);
		}

		public static void FixeChamp(object OObjet, string sChamp, object OValeur)
		{
			OObjet.GetType().GetField(sChamp, Drapeaux).SetValue(OObjet, OValeur);
		}
	}
}
