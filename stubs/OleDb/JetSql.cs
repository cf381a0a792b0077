// Stand-in (remplaçant) du moteur Microsoft Jet 4.0 : ce n'est pas le produit réel.
// Traduit le SQL Jet envoyé par le programme en SQL SQLite et ouvre la base (un fichier SQLite
// nommé .mdb) désignée par une chaîne de connexion OLE DB Jet. Partagé, en source, par les
// classes System.Data.OleDb de remplacement et par QUATEVIA.API.PP.UTILS.BD.BDLib.
// Règles de traduction (hors littéraux entre quotes et hors noms entre crochets) :
//   "texte" -> 'texte'             @nom ou ? -> @p0, @p1... (liaison par position, comme Jet)
//   MID( -> substr(                a / b -> a *1.0/ b (division réelle)
//   chaîne + chaîne -> ||          DELETE * FROM t, DELETE c1,c2 FROM t -> DELETE FROM t
//   CREATE INDEX ID2 ON t(c) -> CREATE INDEX [ID2_t] ON t(c) (noms d'index propres à chaque table)
//   CREATE TABLE : COUNTER -> INTEGER PRIMARY KEY AUTOINCREMENT, colonnes texte COLLATE NOCASE
//   (Jet compare sans casse), DECIMAL(p,s) -> déclencheurs qui arrondissent à s décimales la
//   valeur insérée ou modifiée ('33,3333' ou '33.3333').
// CLNG et FIRST sont des fonctions SQLite déclarées par JetFonctionClng et JetFonctionFirst.
// TRIM, TEXT(n), [noms], Is Null, LEFT JOIN sont compris tels quels par SQLite ; DROP TABLE d'une
// table absente échoue comme dans Jet.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal static class JetSql
	{
		private static bool bFonctionsEnregistrees = false;
		private static readonly object OVerrou = new object();

		// Fonctions texte du SQL envoyé (MID est déjà devenu substr) : un + à côté d'elles est une concaténation
		private static readonly string[] tsFonctionsTexte = new string[] { "SUBSTR", "TRIM" };

		#region OUVERTURE DE LA BASE
		/// <summary>
		/// Ouvre la base désignée par la chaîne de connexion Jet (clé Data Source)
		/// </summary>
		internal static SqliteConnection OuvrirBase(string sConnexion)
		{
			EnregistrerFonctions();
			// Un lecteur ouvert sur une connexion ne doit pas bloquer l'écriture par une autre :
			// journal WAL (sans cette clé, Open remettrait le journal en mode Delete, ce qui échoue
			// tant qu'un lecteur est ouvert) et attente de 30 s sur un verrou
			SqliteConnection OConn = new SqliteConnection("Data Source=" + CheminBase(sConnexion) +
				";Version=3;Journal Mode=WAL;Default Timeout=30");
			OConn.Open();
			try
			{
				using (SqliteCommand OCmd = new SqliteCommand("PRAGMA busy_timeout=30000", OConn))
				{
					OCmd.ExecuteNonQuery();
				}
			}
			catch
			{
				OConn.Close();
				throw;
			}
			return OConn;
		}

		private static void EnregistrerFonctions()
		{
			lock (OVerrou)
			{
				if (!bFonctionsEnregistrees)
				{
					SqliteFunction.RegisterFunction(typeof(JetFonctionClng));
					SqliteFunction.RegisterFunction(typeof(JetFonctionFirst));
					bFonctionsEnregistrees = true;
				}
			}
		}

		/// <summary>
		/// Renvoie le chemin du fichier de la clé Data Source (toute casse, espaces permis),
		/// les '\' devenus '/' ; "F:\A\b.mdb" reste relatif au répertoire courant (F:/A/b.mdb)
		/// </summary>
		internal static string CheminBase(string sConnexion)
		{
			foreach (string sPartie in sConnexion.Split(';'))
			{
				int iEgal = sPartie.IndexOf('=');
				if (iEgal < 0)
				{
					continue;
				}
				string sCle = sPartie.Substring(0, iEgal).Replace(" ", "").ToUpperInvariant();
				if (sCle == "DATASOURCE")
				{
					string sValeur = sPartie.Substring(iEgal + 1).Trim().Trim('"', '\'');
					return CheminReel(sValeur);
				}
			}
			throw new ArgumentException("Chaîne de connexion sans Data Source : " + sConnexion);
		}

		/// <summary>
		/// Remplace les '\' par des '/' et retrouve, sans tenir compte de la casse, chaque
		/// dossier ou fichier existant (le code natif de SQLite ne profite pas de MONO_IOMAP)
		/// </summary>
		internal static string CheminReel(string sChemin)
		{
			sChemin = sChemin.Replace('\\', '/');
			string sRes = sChemin.StartsWith("/") ? "/" : "";
			foreach (string sNom in sChemin.Split('/'))
			{
				if (sNom == "" || sNom == ".")
				{
					continue;
				}
				string sTrouve = sNom;
				string sParent = (sRes == "") ? "." : sRes;
				if (sNom != ".." && Directory.Exists(sParent))
				{
					foreach (string sEntree in Directory.GetFileSystemEntries(sParent))
					{
						string sNomEntree = Path.GetFileName(sEntree);
						if (sNomEntree == sNom)
						{
							sTrouve = sNom;
							break;
						}
						if (string.Compare(sNomEntree, sNom, StringComparison.OrdinalIgnoreCase) == 0)
						{
							sTrouve = sNomEntree;
						}
					}
				}
				sRes = (sRes == "" || sRes.EndsWith("/")) ? sRes + sTrouve : sRes + "/" + sTrouve;
			}
			return sRes;
		}
		#endregion

		#region TRADUCTION
		/// <summary>
		/// Traduit une requête Jet en SQLite
		/// </summary>
		internal static string Traduire(string sSql)
		{
			int iNbParam;
			return Traduire(sSql, out iNbParam);
		}

		/// <summary>
		/// Traduit une requête Jet en SQLite ; iNbParam reçoit le nombre de paramètres,
		/// renommés @p0, @p1... dans l'ordre où ils apparaissent
		/// </summary>
		internal static string Traduire(string sSql, out int iNbParam)
		{
			List<string> lstJetons = Decouper(sSql);
			iNbParam = 0;
			string sSuffixe = "";

			for (int i = 0; i < lstJetons.Count; i++)
			{
				string sJeton = lstJetons[i];
				if (sJeton.StartsWith("@") || sJeton == "?")
				{
					lstJetons[i] = "@p" + iNbParam;
					iNbParam++;
				}
				else if (EstMot(sJeton, "MID") && Texte(lstJetons, Suivant(lstJetons, i)) == "(")
				{
					lstJetons[i] = "substr";
				}
				else if (sJeton == "/")
				{
					// Jet divise toujours en réel, SQLite divise deux entiers en entier
					lstJetons[i] = "*1.0/";
				}
			}
			for (int i = 0; i < lstJetons.Count; i++)
			{
				if (lstJetons[i] == "+" && (FinitParTexte(lstJetons, Precedent(lstJetons, i)) ||
					CommenceParTexte(lstJetons, Suivant(lstJetons, i))))
				{
					lstJetons[i] = "||";
				}
			}

			int iPremier = Suivant(lstJetons, -1);
			int iSecond = Suivant(lstJetons, iPremier);
			if (EstMot(Texte(lstJetons, iPremier), "DELETE") && !EstMot(Texte(lstJetons, iSecond), "FROM"))
			{
				SupprimerListeDelete(lstJetons, iPremier);
			}
			else if (EstMot(Texte(lstJetons, iPremier), "CREATE"))
			{
				if (EstMot(Texte(lstJetons, iSecond), "INDEX"))
				{
					RenommerIndex(lstJetons, iSecond);
				}
				else if (EstMot(Texte(lstJetons, iSecond), "TABLE"))
				{
					sSuffixe = TraduireCreateTable(lstJetons, iSecond);
				}
			}

			StringBuilder sbRes = new StringBuilder();
			foreach (string sJeton in lstJetons)
			{
				sbRes.Append(sJeton);
			}
			return sbRes.ToString() + sSuffixe;
		}

		/// <summary>
		/// DELETE c1,c2 FROM t ... et DELETE * FROM t ... deviennent DELETE FROM t ...
		/// </summary>
		private static void SupprimerListeDelete(List<string> lstJetons, int iDelete)
		{
			int iFrom = iDelete + 1;
			while (iFrom < lstJetons.Count && !EstMot(lstJetons[iFrom], "FROM"))
			{
				iFrom++;
			}
			if (iFrom < lstJetons.Count)
			{
				lstJetons.RemoveRange(iDelete + 1, iFrom - iDelete - 1);
				lstJetons.Insert(iDelete + 1, " ");
			}
		}

		/// <summary>
		/// Dans Jet un nom d'index est propre à sa table : ID2 sur t devient [ID2_t]
		/// </summary>
		private static void RenommerIndex(List<string> lstJetons, int iIndex)
		{
			int iNom = Suivant(lstJetons, iIndex);
			int iOn = Suivant(lstJetons, iNom);
			int iTable = Suivant(lstJetons, iOn);
			if (iTable > 0 && EstMot(lstJetons[iOn], "ON"))
			{
				lstJetons[iNom] = "[" + SansCrochets(lstJetons[iNom]) + "_" + SansCrochets(lstJetons[iTable]) + "]";
			}
		}

		/// <summary>
		/// Traduit les types de colonnes de CREATE TABLE et renvoie les déclencheurs à ajouter
		/// pour les colonnes DECIMAL
		/// </summary>
		private static string TraduireCreateTable(List<string> lstJetons, int iTable)
		{
			int iNomTable = Suivant(lstJetons, iTable);
			if (iNomTable < 0)
			{
				return "";
			}
			string sTable = SansCrochets(lstJetons[iNomTable]);
			List<string> lstDecimales = new List<string>();
			int iProfondeur = 0;
			bool bDebutColonne = false;
			string sColonne = null;

			for (int i = iNomTable + 1; i < lstJetons.Count; i++)
			{
				string sJeton = lstJetons[i];
				if (sJeton.Trim() == "")
				{
					continue;
				}
				if (sJeton == "(" || sJeton == ")")
				{
					iProfondeur += (sJeton == "(") ? 1 : -1;
					bDebutColonne = (sJeton == "(" && iProfondeur == 1);
					continue;
				}
				if (iProfondeur != 1)
				{
					continue;
				}
				if (sJeton == ",")
				{
					bDebutColonne = true;
					continue;
				}
				if (bDebutColonne)
				{
					sColonne = sJeton;
					bDebutColonne = false;
					int iType = Suivant(lstJetons, i);
					if (iType < 0)
					{
						break;
					}
					string sType = lstJetons[iType].ToUpperInvariant();
					if (sType == "COUNTER")
					{
						lstJetons[iType] = "INTEGER PRIMARY KEY AUTOINCREMENT";
						int iPrimary = Suivant(lstJetons, iType);
						int iKey = Suivant(lstJetons, iPrimary);
						if (EstMot(Texte(lstJetons, iPrimary), "PRIMARY") && EstMot(Texte(lstJetons, iKey), "KEY"))
						{
							lstJetons.RemoveRange(iPrimary, iKey - iPrimary + 1);
						}
					}
					else if (sType == "TEXT")
					{
						lstJetons.Insert(FinType(lstJetons, iType) + 1, " COLLATE NOCASE");
					}
					else if (sType == "DECIMAL")
					{
						lstDecimales.Add(sColonne);
						lstDecimales.Add(EchelleDecimal(lstJetons, iType).ToString());
					}
					i = iType;
				}
			}

			if (lstDecimales.Count == 0)
			{
				return "";
			}
			StringBuilder sbAffect = new StringBuilder();
			for (int i = 0; i < lstDecimales.Count; i += 2)
			{
				string sCol = "[" + SansCrochets(lstDecimales[i]) + "]";
				if (sbAffect.Length > 0)
				{
					sbAffect.Append(", ");
				}
				sbAffect.Append(sCol + " = CASE WHEN " + sCol + " IS NULL OR TRIM(" + sCol + ") = '' THEN NULL ELSE ROUND(CAST(REPLACE(" +
					sCol + ", ',', '.') AS REAL), " + lstDecimales[i + 1] + ") END");
			}
			string sCorps = " FOR EACH ROW BEGIN UPDATE [" + sTable + "] SET " + sbAffect.ToString() +
				" WHERE rowid = NEW.rowid; END";
			return ";\nCREATE TRIGGER [JETDEC_I_" + sTable + "] AFTER INSERT ON [" + sTable + "]" + sCorps +
				";\nCREATE TRIGGER [JETDEC_U_" + sTable + "] AFTER UPDATE ON [" + sTable + "]" + sCorps;
		}

		/// <summary>
		/// Renvoie l'indice du dernier jeton du type (la parenthèse fermante de TEXT(n))
		/// </summary>
		private static int FinType(List<string> lstJetons, int iType)
		{
			int iOuvrante = Suivant(lstJetons, iType);
			if (Texte(lstJetons, iOuvrante) != "(")
			{
				return iType;
			}
			int i = iOuvrante;
			while (i < lstJetons.Count && lstJetons[i] != ")")
			{
				i++;
			}
			return (i < lstJetons.Count) ? i : iType;
		}

		/// <summary>
		/// Renvoie s de DECIMAL(p,s) ; 0 par défaut comme dans Jet
		/// </summary>
		private static int EchelleDecimal(List<string> lstJetons, int iType)
		{
			int iFin = FinType(lstJetons, iType);
			int iVirgule = -1;
			for (int i = iType; i < iFin; i++)
			{
				if (lstJetons[i] == ",")
				{
					iVirgule = i;
				}
			}
			int iEchelle = 0;
			if (iVirgule > 0)
			{
				int.TryParse(Texte(lstJetons, Suivant(lstJetons, iVirgule)), out iEchelle);
			}
			return iEchelle;
		}

		/// <summary>
		/// Le jeton précédent est-il la fin d'une chaîne (littéral ou appel de fonction texte) ?
		/// </summary>
		private static bool FinitParTexte(List<string> lstJetons, int i)
		{
			if (i < 0)
			{
				return false;
			}
			if (lstJetons[i].StartsWith("'"))
			{
				return true;
			}
			if (lstJetons[i] != ")")
			{
				return false;
			}
			int iProfondeur = 0;
			for (int j = i; j >= 0; j--)
			{
				if (lstJetons[j] == ")")
				{
					iProfondeur++;
				}
				else if (lstJetons[j] == "(")
				{
					iProfondeur--;
					if (iProfondeur == 0)
					{
						return EstFonctionTexte(Texte(lstJetons, Precedent(lstJetons, j)));
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Le jeton suivant est-il le début d'une chaîne (littéral ou appel de fonction texte) ?
		/// </summary>
		private static bool CommenceParTexte(List<string> lstJetons, int i)
		{
			if (i < 0)
			{
				return false;
			}
			return lstJetons[i].StartsWith("'") ||
				(EstFonctionTexte(lstJetons[i]) && Texte(lstJetons, Suivant(lstJetons, i)) == "(");
		}

		private static bool EstFonctionTexte(string sJeton)
		{
			foreach (string sFonction in tsFonctionsTexte)
			{
				if (EstMot(sJeton, sFonction))
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region DECOUPAGE EN JETONS
		/// <summary>
		/// Découpe la requête en jetons : blancs, littéraux '...' (les "..." de Jet sont
		/// convertis en '...'), noms [..], mots, nombres, paramètres @nom et ?, symboles
		/// </summary>
		private static List<string> Decouper(string sSql)
		{
			List<string> lstJetons = new List<string>();
			int i = 0;
			while (i < sSql.Length)
			{
				char c = sSql[i];
				int iDebut = i;
				if (char.IsWhiteSpace(c))
				{
					while (i < sSql.Length && char.IsWhiteSpace(sSql[i]))
					{
						i++;
					}
					lstJetons.Add(sSql.Substring(iDebut, i - iDebut));
				}
				else if (c == '\'' || c == '"')
				{
					StringBuilder sbValeur = new StringBuilder();
					i++;
					while (i < sSql.Length)
					{
						if (sSql[i] == c)
						{
							if (i + 1 < sSql.Length && sSql[i + 1] == c)
							{
								sbValeur.Append(c);
								i += 2;
								continue;
							}
							i++;
							break;
						}
						sbValeur.Append(sSql[i]);
						i++;
					}
					lstJetons.Add("'" + sbValeur.ToString().Replace("'", "''") + "'");
				}
				else if (c == '[')
				{
					int iFin = sSql.IndexOf(']', i);
					i = (iFin < 0) ? sSql.Length : iFin + 1;
					lstJetons.Add(sSql.Substring(iDebut, i - iDebut));
				}
				else if (char.IsLetterOrDigit(c) || c == '_' || c == '@')
				{
					i++;
					while (i < sSql.Length && (char.IsLetterOrDigit(sSql[i]) || sSql[i] == '_' ||
						(char.IsDigit(c) && sSql[i] == '.')))
					{
						i++;
					}
					lstJetons.Add(sSql.Substring(iDebut, i - iDebut));
				}
				else
				{
					i++;
					lstJetons.Add(c.ToString());
				}
			}
			return lstJetons;
		}

		private static int Suivant(List<string> lstJetons, int i)
		{
			for (int j = i + 1; j < lstJetons.Count; j++)
			{
				if (lstJetons[j].Trim() != "")
				{
					return j;
				}
			}
			return -1;
		}

		private static int Precedent(List<string> lstJetons, int i)
		{
			for (int j = i - 1; j >= 0; j--)
			{
				if (lstJetons[j].Trim() != "")
				{
					return j;
				}
			}
			return -1;
		}

		private static string Texte(List<string> lstJetons, int i)
		{
			return (i < 0 || i >= lstJetons.Count) ? "" : lstJetons[i];
		}

		private static bool EstMot(string sJeton, string sMot)
		{
			return string.Compare(sJeton, sMot, StringComparison.OrdinalIgnoreCase) == 0;
		}

		private static string SansCrochets(string sNom)
		{
			return sNom.Trim('[', ']');
		}
		#endregion
	}
}
