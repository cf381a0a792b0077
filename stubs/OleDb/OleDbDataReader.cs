// Stand-in (remplaçant) de System.Data.OleDb.OleDbDataReader (fournisseur Microsoft Jet 4.0) : ce
// n'est pas le produit réel. Lecture en avant du résultat d'une requête sur SQLite ; en mode WAL,
// un lecteur ouvert n'empêche pas d'écrire par une autre connexion.
using System;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader
	{
		private SqliteCommand OCommande;
		private SqliteDataReader OLecteur;

		internal OleDbDataReader(SqliteCommand OCommande, SqliteDataReader OLecteur)
		{
			this.OCommande = OCommande;
			this.OLecteur = OLecteur;
		}

		public bool Read()
		{
			return OLecteur.Read();
		}

		public object this[string sColonne]
		{
			get { return OLecteur[sColonne]; }
		}

		public void Close()
		{
			if (OLecteur != null)
			{
				OLecteur.Close();
				OLecteur = null;
				OCommande.Dispose();
			}
		}
	}
}
