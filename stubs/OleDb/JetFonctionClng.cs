// Stand-in (remplaçant) de la fonction CLng du moteur Microsoft Jet 4.0 : ce n'est pas le produit
// réel. Fonction scalaire SQLite CLNG(x) : convertit un nombre ou un texte numérique (espaces
// tolérés, virgule ou point décimal) en entier long, arrondi au pair le plus proche comme Jet.
// NULL donne NULL ; un texte non numérique ou hors des bornes d'un Long fait échouer la requête.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	[SqliteFunction(Name = "CLNG", Arguments = 1, FuncType = FunctionType.Scalar)]
	internal sealed class JetFonctionClng : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			object OValeur = args[0];
			if (OValeur == null || OValeur is DBNull)
			{
				return DBNull.Value;
			}
			double dValeur;
			if (OValeur is long || OValeur is double)
			{
				dValeur = Convert.ToDouble(OValeur, CultureInfo.InvariantCulture);
			}
			else if (!double.TryParse(Convert.ToString(OValeur, CultureInfo.InvariantCulture).Trim().Replace(',', '.'),
				NumberStyles.Float, CultureInfo.InvariantCulture, out dValeur))
			{
				return new InvalidCastException("Type incompatible dans l'expression (CLNG).");
			}
			dValeur = Math.Round(dValeur, MidpointRounding.ToEven);
			if (dValeur < int.MinValue || dValeur > int.MaxValue)
			{
				return new OverflowException("Valeur hors des bornes d'un Long (CLNG).");
			}
			return (long)dValeur;
		}
	}
}
