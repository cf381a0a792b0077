namespace configuration.format
{
	/// <summary>
	/// Données de formatage utilisées par l'interface.
	/// </summary>
	public class OFmtInterface
	{
		/// <summary>
		/// Liste des mois en Français.
		/// </summary>
		public static string[] Mois = {"Janvier","Février","Mars","Avril","Mai","Juin","Juillet","Aout","Septembre","Octobre","Novembre","Décembre"};

		/// <summary>
		/// Only the static Mois array is used, so instances carry no state.
		/// </summary>
		public OFmtInterface()
		{
		}
	}
}
