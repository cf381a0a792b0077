// Stand-in (remplaçant) de System.Data.OleDb.OleDbParameter (fournisseur Microsoft Jet 4.0) : ce
// n'est pas le produit réel. Paramètre lié par position ; l'adaptateur y place la valeur de la
// colonne SourceColumn de la ligne à enregistrer.
using System;

namespace System.Data.OleDb
{
	public sealed class OleDbParameter
	{
		private OleDbType OType;
		private int iTaille;
		private string sColonneSource;
		private object OValeur = null;

		public OleDbParameter(OleDbType OType, int iTaille, string sColonneSource)
		{
			this.OType = OType;
			this.iTaille = iTaille;
			this.sColonneSource = (sColonneSource == null) ? "" : sColonneSource;
		}

		public string SourceColumn
		{
			get { return sColonneSource; }
		}

		public object Value
		{
			set { OValeur = value; }
		}

		/// <summary>
		/// Valeur à lier dans SQLite : convertie selon le type, texte coupé à Size caractères
		/// </summary>
		internal object ValeurSqlite()
		{
			if (OValeur == null || OValeur is DBNull)
			{
				return DBNull.Value;
			}
			if (OType == OleDbType.BigInt)
			{
				return Convert.ToInt64(OValeur);
			}
			string sValeur = Convert.ToString(OValeur);
			return (sValeur.Length > iTaille) ? sValeur.Substring(0, iTaille) : sValeur;
		}
	}
}
