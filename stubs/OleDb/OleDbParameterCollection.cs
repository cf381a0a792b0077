// Stand-in (remplaçant) de System.Data.OleDb.OleDbParameterCollection (fournisseur Microsoft Jet
// 4.0) : ce n'est pas le produit réel. Liste ordonnée des paramètres d'une commande : comme avec
// Jet, le n-ième paramètre est lié au n-ième @nom (ou ?) de la requête, quel que soit son nom.
using System.Collections.Generic;

namespace System.Data.OleDb
{
	public sealed class OleDbParameterCollection
	{
		private List<OleDbParameter> lstParametres = new List<OleDbParameter>();

		public OleDbParameter Add(string sNom, OleDbType OType, int iTaille, string sColonneSource)
		{
			OleDbParameter OParam = new OleDbParameter(OType, iTaille, sColonneSource);
			lstParametres.Add(OParam);
			return OParam;
		}

		public int Count
		{
			get { return lstParametres.Count; }
		}

		public OleDbParameter this[int iIndex]
		{
			get { return lstParametres[iIndex]; }
		}
	}
}
