// Stand-in (remplaçant) de System.Data.OleDb.OleDbConnection (fournisseur Microsoft Jet 4.0) : ce
// n'est pas le produit réel. Connexion à la base SQLite (fichier .mdb) de la clé Data Source de la
// chaîne de connexion Jet ; ouverte en mode WAL avec attente sur verrou (voir JetSql.OuvrirBase).
using System;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : IDisposable
	{
		private string sConnexion;
		private SqliteConnection OConnSqlite = null;

		public OleDbConnection(string sConnexion)
		{
			this.sConnexion = sConnexion;
		}

		public ConnectionState State
		{
			get { return (OConnSqlite == null) ? ConnectionState.Closed : ConnectionState.Open; }
		}

		/// <summary>
		/// Connexion SQLite sous-jacente, null si la connexion est fermée
		/// </summary>
		internal SqliteConnection ConnexionSqlite
		{
			get { return OConnSqlite; }
		}

		public void Open()
		{
			if (OConnSqlite != null)
			{
				throw new InvalidOperationException("La connexion est déjà ouverte.");
			}
			OConnSqlite = JetSql.OuvrirBase(sConnexion);
		}

		public void Close()
		{
			if (OConnSqlite != null)
			{
				OConnSqlite.Close();
				OConnSqlite.Dispose();
				OConnSqlite = null;
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
