// Stand-in (remplaçant) de System.Data.OleDb.OleDbParameter (fournisseur Microsoft Jet 4.0) : ce
// n'est pas le produit réel. Paramètre lié par position ; l'adaptateur y place la valeur de la
// colonne SourceColumn de la ligne à enregistrer.
using System;

namespace System.Data.OleDb
{
	public sealed class OleDbParameter
	{
		private string sNom;
		private OleDbType OType;
		private int iTaille;
		private string sColonneSource;
		private object OValeur = null;

		public OleDbParameter(string sNom, OleDbType OType, int iTaille, string sColonneSource)
		{
			this.sNom = sNom;
			this.OType = OType;
			this.iTaille = iTaille;
			this.sColonneSource = (sColonneSource == null) ? "" : sColonneSource;
		}

		public string ParameterName
		{
			get { return sNom; }
		}

		public OleDbType OleDbType
		{
			get { return OType; }
		}

		public int Size
		{
			get { return iTaille; }
		}

		public string SourceColumn
		{
			get { return sColonneSource; }
		}

		public object Value
		{
			get { return OValeur; }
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
			switch (OType)
			{
				case OleDbType.BigInt:
				case OleDbType.Integer:
					return Convert.ToInt64(OValeur);
				case OleDbType.Double:
					return Convert.ToDouble(OValeur);
				case OleDbType.Char:
				case OleDbType.WChar:
				case OleDbType.VarChar:
				case OleDbType.VarWChar:
					string sValeur = Convert.ToString(OValeur);
					return (iTaille > 0 && sValeur.Length > iTaille) ? sValeur.Substring(0, iTaille) : sValeur;
				default:
					return OValeur;
			}
		}
	}
}
