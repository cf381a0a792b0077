using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Internal;
using System.Reflection;

namespace tests.Outils
{
	/// <summary>
	/// Change, le temps d'un test, un réglage de la configuration de l'application (appSettings) tel que
	/// le programme le lit : le système de configuration est doublé d'une collection modifiable.
	/// </summary>
	public class Reglages : IInternalConfigSystem
	{
		static FieldInfo fiSysteme = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
		IInternalConfigSystem OOrigine;
		NameValueCollection nvcReglages;

		public static void Fixe(string sCle, string sValeur)
		{
			Reglages ORegl = fiSysteme.GetValue(null) as Reglages;
			if (ORegl == null)
			{
				ORegl = new Reglages();
				ORegl.OOrigine = (IInternalConfigSystem)fiSysteme.GetValue(null);
				ORegl.nvcReglages = new NameValueCollection(ConfigurationSettings.AppSettings);
				fiSysteme.SetValue(null, ORegl);
			}
			ORegl.nvcReglages[sCle] = sValeur;
		}

		public static void Retablit()
		{
			Reglages ORegl = fiSysteme.GetValue(null) as Reglages;
			if (ORegl != null)
			{
				fiSysteme.SetValue(null, ORegl.OOrigine);
			}
		}

		public object GetSection(string sNom)
		{
			return sNom == "appSettings" ? nvcReglages : OOrigine.GetSection(sNom);
		}

		public void RefreshConfig(string sNom)
		{
			OOrigine.RefreshConfig(sNom);
		}

		public bool SupportsUserConfig
		{
			get
			{
				return OOrigine.SupportsUserConfig;
			}
		}
	}
}
