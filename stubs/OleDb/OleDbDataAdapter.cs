// Stand-in (remplaçant) de System.Data.OleDb.OleDbDataAdapter (fournisseur Microsoft Jet 4.0) : ce
// n'est pas le produit réel. Fill remplit une DataTable par SqliteDataAdapter ; Update enregistre
// chaque ligne ajoutée, modifiée ou supprimée par InsertCommand, UpdateCommand ou DeleteCommand,
// chaque paramètre recevant la valeur de sa colonne SourceColumn (valeur d'origine pour une ligne
// supprimée). Comme l'adaptateur réel, il ouvre puis referme la connexion si elle est fermée et
// lève DBConcurrencyException quand une modification ou suppression ne touche aucune ligne.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataAdapter : IDisposable
	{
		private OleDbCommand OSelect = null;
		private OleDbCommand OInsert = null;
		private OleDbCommand OUpdate = null;
		private OleDbCommand ODelete = null;

		public OleDbDataAdapter()
		{
		}

		public OleDbDataAdapter(string sSelect, OleDbConnection OConnexion)
		{
			OSelect = new OleDbCommand(sSelect, OConnexion);
		}

		public OleDbCommand InsertCommand
		{
			set { OInsert = value; }
		}

		public OleDbCommand UpdateCommand
		{
			set { OUpdate = value; }
		}

		public OleDbCommand DeleteCommand
		{
			set { ODelete = value; }
		}

		public int Fill(DataTable dtTable)
		{
			return Remplir(null, null, dtTable);
		}

		public int Fill(DataSet dsDonnees, string sTable)
		{
			return Remplir(dsDonnees, sTable, null);
		}

		private int Remplir(DataSet dsDonnees, string sTable, DataTable dtTable)
		{
			if (OSelect == null || OSelect.Connection == null)
			{
				throw new InvalidOperationException("La requête de sélection et sa connexion doivent être renseignées.");
			}
			bool bOuverte = OuvrirSiFermee(OSelect.Connection);
			try
			{
				using (SqliteCommand OCmd = OSelect.PreparerCommande())
				{
					using (SqliteDataAdapter OAdapt = new SqliteDataAdapter(OCmd))
					{
						return (dtTable != null) ? OAdapt.Fill(dtTable) : OAdapt.Fill(dsDonnees, sTable);
					}
				}
			}
			finally
			{
				if (bOuverte)
				{
					OSelect.Connection.Close();
				}
			}
		}

		public int Update(DataTable dtTable)
		{
			List<OleDbConnection> lstOuvertes = new List<OleDbConnection>();
			DataRow[] tdrLignes = new DataRow[dtTable.Rows.Count];
			dtTable.Rows.CopyTo(tdrLignes, 0);
			int iNb = 0;
			try
			{
				foreach (DataRow drLigne in tdrLignes)
				{
					OleDbCommand OCmd;
					DataRowVersion OVersion = DataRowVersion.Current;
					switch (drLigne.RowState)
					{
						case DataRowState.Added:
							OCmd = OInsert;
							break;
						case DataRowState.Modified:
							OCmd = OUpdate;
							break;
						case DataRowState.Deleted:
							OCmd = ODelete;
							OVersion = DataRowVersion.Original;
							break;
						default:
							continue;
					}
					if (OCmd == null || OCmd.Connection == null)
					{
						throw new InvalidOperationException("Update exige une commande valide pour une ligne " + drLigne.RowState + ".");
					}
					if (!lstOuvertes.Contains(OCmd.Connection) && OuvrirSiFermee(OCmd.Connection))
					{
						lstOuvertes.Add(OCmd.Connection);
					}
					for (int i = 0; i < OCmd.Parameters.Count; i++)
					{
						OleDbParameter OParam = OCmd.Parameters[i];
						if (OParam.SourceColumn != "")
						{
							OParam.Value = drLigne[OParam.SourceColumn, OVersion];
						}
					}
					if (OCmd.ExecuteNonQuery() == 0 && drLigne.RowState != DataRowState.Added)
					{
						throw new DBConcurrencyException("Violation d'accès concurrentiel : la commande n'a affecté aucun des enregistrements attendus.",
							null, new DataRow[] { drLigne });
					}
					drLigne.AcceptChanges();
					iNb++;
				}
			}
			finally
			{
				foreach (OleDbConnection OConn in lstOuvertes)
				{
					OConn.Close();
				}
			}
			return iNb;
		}

		private static bool OuvrirSiFermee(OleDbConnection OConnexion)
		{
			if (OConnexion.State == ConnectionState.Closed)
			{
				OConnexion.Open();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The empty body releases nothing and raises no Disposed event, unlike the library
		/// adapter, which as a Component does so on Dispose.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
