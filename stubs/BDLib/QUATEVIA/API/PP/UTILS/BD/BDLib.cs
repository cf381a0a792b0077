// Stand-in (remplaçant) de QUATEVIA.API.PP.UTILS.BD.BDLib (QuateviaBDLib.dll) : ce n'est pas le
// produit réel. Accès simple à la base du programme, un fichier SQLite désigné par une chaîne de
// connexion Jet (clé Data Source). Chaque appel ouvre puis referme sa connexion ; le SQL Jet est
// traduit par System.Data.OleDb.JetSql.
//   doREQ_ACT      : requête action, son échec est ignoré (DROP TABLE d'une table absente...)
//   doREQ_SEL_DT   : requête de sélection, DataTable du nom donné placée dans un DataSet
//                    (nommé NewDataSet) ; lève une exception en cas d'échec
//   TableExists    : la table (ou vue) existe-t-elle, sans tenir compte de la casse
//   ImporterFichier: import d'un fichier texte comme le pilote texte de Jet, d'après la section
//                    [nom du fichier] du schema.ini voisin (la première si elle est répétée), de
//                    la forme qu'écrit le programme : ColNameHeader=False, Format=FixedLength ou
//                    Delimited(c), CharacterSet=ANSI, colN=NOM Type [Width W].
//                    La table est supprimée et recréée (colonnes texte),
//                    chaque ligne non blanche insérée, champs sans blancs autour, champ vide ->
//                    NULL, le tout dans une transaction.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace QUATEVIA.API.PP.UTILS.BD
{
	public class BDLib
	{
		private string sConnexion;

		public BDLib(string sConnexion)
		{
			this.sConnexion = sConnexion;
		}

		/// <summary>
		/// Exécute une requête action ; un échec est ignoré
		/// </summary>
		public void doREQ_ACT(string sRequete)
		{
			try
			{
				using (SqliteConnection OConn = JetSql.OuvrirBase(sConnexion))
				{
					using (SqliteCommand OCmd = new SqliteCommand(JetSql.Traduire(sRequete), OConn))
					{
						OCmd.ExecuteNonQuery();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Exécute une requête de sélection et renvoie la table sNomTable d'un DataSet
		/// </summary>
		public DataTable doREQ_SEL_DT(string sRequete, string sNomTable)
		{
			DataSet dsDonnees = new DataSet();
			DataTable dtTable = dsDonnees.Tables.Add(sNomTable);
			using (SqliteConnection OConn = JetSql.OuvrirBase(sConnexion))
			{
				using (SqliteCommand OCmd = new SqliteCommand(JetSql.Traduire(sRequete), OConn))
				{
					using (SqliteDataAdapter OAdapt = new SqliteDataAdapter(OCmd))
					{
						OAdapt.Fill(dtTable);
					}
				}
			}
			return dtTable;
		}

		/// <summary>
		/// Indique si la table existe
		/// </summary>
		public bool TableExists(string sNomTable)
		{
			using (SqliteConnection OConn = JetSql.OuvrirBase(sConnexion))
			{
				using (SqliteCommand OCmd = new SqliteCommand("SELECT COUNT(*) FROM sqlite_master WHERE type IN ('table','view') " +
					"AND name = @p0 COLLATE NOCASE", OConn))
				{
					OCmd.Parameters.Add(new SqliteParameter("@p0", sNomTable.Trim('[', ']')));
					return Convert.ToInt64(OCmd.ExecuteScalar()) > 0;
				}
			}
		}

		/// <summary>
		/// Importe le fichier texte sFichier dans la table sNomTable d'après le schema.ini voisin
		/// </summary>
		/// <param name="iMode">1 = base Access (seul mode utilisé), sans effet ici</param>
		public void ImporterFichier(string sFichier, string sNomTable, int iMode)
		{
			string sChemin = JetSql.CheminReel(sFichier);
			if (!File.Exists(sChemin))
			{
				throw new FileNotFoundException("Fichier à importer absent : " + sFichier, sFichier);
			}
			Dictionary<string, string> dicSchema = LireSectionSchema(sChemin);

			// colonnes col1, col2... : nom et largeur
			List<string> lstNoms = new List<string>();
			List<int> lstLargeurs = new List<int>();
			string sCol;
			while (dicSchema.TryGetValue("COL" + (lstNoms.Count + 1), out sCol))
			{
				LireColonne(sCol, lstNoms, lstLargeurs);
			}
			if (lstNoms.Count == 0)
			{
				throw new InvalidDataException("Aucune colonne décrite dans le schema.ini pour " + Path.GetFileName(sChemin));
			}

			// FixedLength, sinon Delimited(c)
			string sFormat = dicSchema["FORMAT"].Replace(" ", "").ToUpperInvariant();
			bool bFixe = (sFormat == "FIXEDLENGTH");
			char cSeparateur = bFixe ? ' ' : sFormat[10];

			StringBuilder sbCreation = new StringBuilder("CREATE TABLE [" + sNomTable + "] (");
			StringBuilder sbInsertion = new StringBuilder("INSERT INTO [" + sNomTable + "] (");
			StringBuilder sbValeurs = new StringBuilder(") VALUES (");
			for (int i = 0; i < lstNoms.Count; i++)
			{
				string sSep = (i == 0) ? "" : ", ";
				sbCreation.Append(sSep + "[" + lstNoms[i] + "] TEXT(255)");
				sbInsertion.Append(sSep + "[" + lstNoms[i] + "]");
				sbValeurs.Append(sSep + "@p" + i);
			}
			sbCreation.Append(")");
			sbInsertion.Append(sbValeurs.ToString() + ")");

			using (SqliteConnection OConn = JetSql.OuvrirBase(sConnexion))
			{
				using (SqliteTransaction OTrans = OConn.BeginTransaction())
				{
					ExecuterDansTransaction(OConn, OTrans, "DROP TABLE IF EXISTS [" + sNomTable + "]");
					ExecuterDansTransaction(OConn, OTrans, JetSql.Traduire(sbCreation.ToString()));
					using (SqliteCommand OCmd = new SqliteCommand(sbInsertion.ToString(), OConn, OTrans))
					{
						for (int i = 0; i < lstNoms.Count; i++)
						{
							OCmd.Parameters.Add(new SqliteParameter("@p" + i, DbType.String));
						}
						using (StreamReader srFic = new StreamReader(sChemin, Encoding.Default, true))
						{
							string sLigne;
							while ((sLigne = srFic.ReadLine()) != null)
							{
								if (sLigne.Trim() == "")
								{
									continue;
								}
								string[] tsChamps = bFixe ? CouperLargeurs(sLigne, lstLargeurs) : sLigne.Split(cSeparateur);
								for (int i = 0; i < lstNoms.Count; i++)
								{
									string sChamp = (i < tsChamps.Length) ? tsChamps[i].Trim() : "";
									OCmd.Parameters[i].Value = (sChamp == "") ? (object)DBNull.Value : sChamp;
								}
								OCmd.ExecuteNonQuery();
							}
						}
					}
					OTrans.Commit();
				}
			}
		}

		private static void ExecuterDansTransaction(SqliteConnection OConn, SqliteTransaction OTrans, string sRequete)
		{
			using (SqliteCommand OCmd = new SqliteCommand(sRequete, OConn, OTrans))
			{
				OCmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Coupe une ligne à largeurs fixes ; les champs au-delà de la ligne sont vides
		/// </summary>
		private static string[] CouperLargeurs(string sLigne, List<int> lstLargeurs)
		{
			string[] tsChamps = new string[lstLargeurs.Count];
			int iPos = 0;
			for (int i = 0; i < lstLargeurs.Count; i++)
			{
				int iLong = Math.Max(0, Math.Min(lstLargeurs[i], sLigne.Length - iPos));
				tsChamps[i] = (iLong > 0) ? sLigne.Substring(iPos, iLong) : "";
				iPos += lstLargeurs[i];
			}
			return tsChamps;
		}

		/// <summary>
		/// Lit « NOM Type [Width W] »
		/// </summary>
		private static void LireColonne(string sDefinition, List<string> lstNoms, List<int> lstLargeurs)
		{
			string[] tsMots = sDefinition.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			int iLargeur = 0;
			for (int i = 1; i + 1 < tsMots.Length; i++)
			{
				if (string.Compare(tsMots[i], "Width", StringComparison.OrdinalIgnoreCase) == 0)
				{
					int.TryParse(tsMots[i + 1], out iLargeur);
				}
			}
			lstNoms.Add(tsMots[0]);
			lstLargeurs.Add(iLargeur);
		}

		/// <summary>
		/// Renvoie les clés (en majuscules) de la première section [nom du fichier] du schema.ini
		/// placé à côté du fichier ; la première valeur d'une clé répétée l'emporte
		/// </summary>
		private static Dictionary<string, string> LireSectionSchema(string sChemin)
		{
			string sDossier = Path.GetDirectoryName(sChemin);
			string sSchema = JetSql.CheminReel(Path.Combine((sDossier == null) ? "" : sDossier, "schema.ini"));
			if (!File.Exists(sSchema))
			{
				throw new FileNotFoundException("schema.ini absent à côté de " + sChemin, sSchema);
			}
			string sContenu = File.ReadAllText(sSchema, Encoding.Default);

			string sSection = "[" + Path.GetFileName(sChemin) + "]";
			Dictionary<string, string> dicCles = null;
			foreach (string sBrute in sContenu.Split('\n'))
			{
				string sLigne = sBrute.Trim();
				if (sLigne.StartsWith("["))
				{
					if (dicCles != null)
					{
						break;
					}
					if (string.Compare(sLigne, sSection, StringComparison.OrdinalIgnoreCase) == 0)
					{
						dicCles = new Dictionary<string, string>();
					}
				}
				else if (dicCles != null && sLigne.IndexOf('=') > 0 && !sLigne.StartsWith(";"))
				{
					int iEgal = sLigne.IndexOf('=');
					string sCle = sLigne.Substring(0, iEgal).Trim().ToUpperInvariant();
					if (!dicCles.ContainsKey(sCle))
					{
						dicCles.Add(sCle, sLigne.Substring(iEgal + 1).Trim());
					}
				}
			}
			if (dicCles == null)
			{
				throw new InvalidDataException("Section " + sSection + " absente de " + sSchema);
			}
			return dicCles;
		}
	}
}
