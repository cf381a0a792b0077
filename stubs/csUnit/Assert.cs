// Stand-in (remplaçant) de csUnit : ce n'est pas le produit csUnit, seulement de quoi compiler et
// exécuter les tests du projet (QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test) sous Mono.
// Assertions : chaque assertion en échec lève une csUnit.AssertException portant le message donné.

using System;

namespace csUnit
{
	public static class Assert
	{
		// Vérifie qu'une condition est vraie
		public static void True(bool bCondition, string sMessage)
		{
			if (!bCondition)
			{
				Echec(sMessage, "attendu : vrai");
			}
		}

		// Vérifie qu'une condition est fausse
		public static void False(bool bCondition, string sMessage)
		{
			if (bCondition)
			{
				Echec(sMessage, "attendu : faux");
			}
		}

		// Vérifie l'égalité de deux valeurs ; deux null sont égaux
		public static void Equals(object oAttendu, object oObtenu, string sMessage)
		{
			bool bEgal;
			if (oAttendu == null || oObtenu == null)
			{
				bEgal = (oAttendu == null && oObtenu == null);
			}
			else
			{
				bEgal = oAttendu.Equals(oObtenu);
			}
			if (!bEgal)
			{
				Echec(sMessage, "attendu <" + Texte(oAttendu) + ">, obtenu <" + Texte(oObtenu) + ">");
			}
		}

		// Échec inconditionnel
		public static void Fail(string sMessage)
		{
			throw new AssertException(sMessage == null ? "Échec" : sMessage);
		}

		private static string Texte(object oValeur)
		{
			return oValeur == null ? "null" : oValeur.ToString();
		}

		private static void Echec(string sMessage, string sDetail)
		{
			if (sMessage == null || sMessage.Length == 0)
			{
				throw new AssertException(sDetail);
			}
			throw new AssertException(sMessage + " (" + sDetail + ")");
		}
	}
}
