// Stand-in (remplaçant) de la fonction d'agrégat First du moteur Microsoft Jet 4.0 : ce n'est pas
// le produit réel. Agrégat SQLite FIRST(x) : renvoie la valeur (NULL compris) du premier
// enregistrement lu du groupe.
using System;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	[SqliteFunction(Name = "FIRST", Arguments = 1, FuncType = FunctionType.Aggregate)]
	internal sealed class JetFonctionFirst : SqliteFunction
	{
		public override void Step(object[] args, int stepNumber, ref object contextData)
		{
			if (contextData == null)
			{
				// la valeur est gardée dans un tableau pour distinguer « rien lu » d'un NULL lu
				contextData = new object[] { args[0] };
			}
		}

		public override object Final(object contextData)
		{
			object[] tOValeur = contextData as object[];
			return (tOValeur == null) ? DBNull.Value : tOValeur[0];
		}
	}
}
