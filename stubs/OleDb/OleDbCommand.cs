// Stand-in (remplaçant) de System.Data.OleDb.OleDbCommand (fournisseur Microsoft Jet 4.0) : ce
// n'est pas le produit réel. Exécute sur SQLite la requête Jet traduite par JetSql ; les
// paramètres sont liés par position, comme le fait Jet.
using System;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand : IDisposable
	{
		private string sTexte = "";
		private OleDbConnection OConnexion = null;
		private OleDbParameterCollection OParametres = new OleDbParameterCollection();

		public OleDbCommand()
		{
		}

		public OleDbCommand(string sTexte, OleDbConnection OConnexion)
		{
			this.sTexte = sTexte;
			this.OConnexion = OConnexion;
		}

		public OleDbConnection Connection
		{
			get { return OConnexion; }
			set { OConnexion = value; }
		}

		public string CommandText
		{
			set { sTexte = value; }
		}

		public OleDbParameterCollection Parameters
		{
			get { return OParametres; }
		}

		public OleDbDataReader ExecuteReader()
		{
			SqliteCommand OCmd = PreparerCommande();
			try
			{
				return new OleDbDataReader(OCmd, OCmd.ExecuteReader());
			}
			catch
			{
				OCmd.Dispose();
				throw;
			}
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand OCmd = PreparerCommande())
			{
				return OCmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Commande SQLite équivalente : requête traduite, paramètres @p0, @p1... pris dans l'ordre
		/// de la collection ; la connexion doit être ouverte
		/// </summary>
		internal SqliteCommand PreparerCommande()
		{
			if (OConnexion == null || OConnexion.State != ConnectionState.Open)
			{
				throw new InvalidOperationException("La connexion doit être ouverte pour exécuter la commande.");
			}
			int iNbParam;
			SqliteCommand OCmd = new SqliteCommand(JetSql.Traduire(sTexte, out iNbParam), OConnexion.ConnexionSqlite);
			if (iNbParam > OParametres.Count)
			{
				OCmd.Dispose();
				throw new InvalidOperationException("Aucune valeur donnée pour un ou plusieurs des paramètres requis.");
			}
			for (int i = 0; i < iNbParam; i++)
			{
				OCmd.Parameters.Add(new SqliteParameter("@p" + i, OParametres[i].ValeurSqlite()));
			}
			return OCmd;
		}

		public void Dispose()
		{
		}
	}
}
