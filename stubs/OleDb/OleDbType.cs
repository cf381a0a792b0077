// Stand-in (remplaçant) de System.Data.OleDb.OleDbType (fournisseur Microsoft Jet 4.0) : ce n'est
// pas le produit réel. Types des paramètres que le programme déclare ; les valeurs reprennent les
// codes OLE DB.
namespace System.Data.OleDb
{
	public enum OleDbType
	{
		BigInt = 20,
		Char = 129
	}
}
