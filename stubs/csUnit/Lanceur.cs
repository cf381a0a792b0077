// Stand-in (remplaçant) du lanceur de csUnit : ce n'est pas le produit csUnit, seulement un lanceur
// en mode console pour les tests du projet (QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test) sous Mono.
// Usage : mono csUnitRunner.exe a.dll [b.dll ...] [--run Fixture.Methode ...]
// Charge chaque assemblage de tests ; pour chaque classe publique [TestFixture], crée une instance et
// exécute chaque méthode publique [Test] non marquée [Ignore], dans l'ordre de déclaration, entre la
// méthode [SetUp] et la méthode [TearDown] (TearDown s'exécute même après un échec). Affiche chaque
// échec (fixture.méthode : message de l'exception la plus interne, son type, le début de sa pile) et
// chaque test ignoré avec sa raison, puis la dernière ligne "N passed, N failed".
// Code retour : 1 si un test a échoué ou si un assemblage n'a pu être chargé, 0 sinon.
// --run Fixture.Methode (Fixture : nom court ou complet de la classe) n'exécute que les méthodes
// nommées ; une méthode ainsi nommée est appelée directement, même sans [Test] ou avec [Ignore].
// Les tests s'exécutent sur le thread principal, en STA, comme dans une application WinForms.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace csUnitRunner
{
	public class Lanceur
	{
		private const int iNB_LIGNES_PILE = 6;	// Nb de lignes de pile affichées par échec

		private static List<string> lRepertoires = new List<string>();	// Répertoires où chercher les dépendances
		private static List<string> lFiltres = new List<string>();	// Tests nommés par --run
		private static int iNbReussis = 0;
		private static int iNbEchecs = 0;
		private static int iNbIgnores = 0;

		[STAThread]
		public static int Main(string[] tArgs)
		{
			List<string> lFichiers = new List<string>();
			for (int i = 0; i < tArgs.Length; i++)
			{
				if (tArgs[i] == "--run" && i + 1 < tArgs.Length)
				{
					lFiltres.Add(tArgs[++i]);
				}
				else if (tArgs[i].StartsWith("--run="))
				{
					lFiltres.Add(tArgs[i].Substring(6));
				}
				else
				{
					lFichiers.Add(tArgs[i]);
				}
			}
			if (lFichiers.Count == 0)
			{
				Console.WriteLine("Usage : mono csUnitRunner.exe a.dll [b.dll ...] [--run Fixture.Methode]");
				return 1;
			}

			// Comme une application WinForms, mais une exception dans un gestionnaire d'événement
			// remonte au test au lieu d'ouvrir la boîte de dialogue d'erreur
			try
			{
				System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.ThrowException);
			}
			catch (Exception)
			{
			}

			lRepertoires.Add(AppDomain.CurrentDomain.BaseDirectory);
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResoudreAssemblage);

			foreach (string sFichier in lFichiers)
			{
				ExecuterAssemblage(sFichier);
			}

			Console.WriteLine(iNbReussis + " passed, " + iNbEchecs + " failed");
			Console.Out.Flush();
			// Exit ferme aussi les threads de premier plan laissés par les tests
			int iCodeRetour = iNbEchecs > 0 ? 1 : 0;
			Environment.Exit(iCodeRetour);
			return iCodeRetour;
		}

		// Cherche une dépendance dans le répertoire du lanceur et dans ceux des assemblages de tests
		private static Assembly ResoudreAssemblage(object oSource, ResolveEventArgs args)
		{
			string sNom = new AssemblyName(args.Name).Name;
			foreach (string sRep in lRepertoires)
			{
				foreach (string sExt in new string[] { ".dll", ".exe" })
				{
					string sChemin = Path.Combine(sRep, sNom + sExt);
					if (File.Exists(sChemin))
					{
						return Assembly.LoadFrom(sChemin);
					}
				}
			}
			return null;
		}

		private static void ExecuterAssemblage(string sFichier)
		{
			Assembly OAssemblage;
			Type[] tTypes;
			try
			{
				string sChemin = Path.GetFullPath(sFichier);
				string sRep = Path.GetDirectoryName(sChemin);
				if (!lRepertoires.Contains(sRep))
				{
					lRepertoires.Add(sRep);
				}
				OAssemblage = Assembly.LoadFrom(sChemin);
				tTypes = OAssemblage.GetTypes();
			}
			catch (Exception e)
			{
				iNbEchecs++;
				Console.WriteLine("ÉCHEC " + sFichier + " : assemblage non chargé : " + e.Message + " [" + e.GetType().FullName + "]");
				ReflectionTypeLoadException eChargement = e as ReflectionTypeLoadException;
				if (eChargement != null)
				{
					foreach (Exception eType in eChargement.LoaderExceptions)
					{
						if (eType != null)
						{
							Console.WriteLine("    " + eType.Message);
						}
					}
				}
				return;
			}

			Array.Sort(tTypes, new ComparateurJeton());
			foreach (Type OType in tTypes)
			{
				if (OType.IsClass && !OType.IsAbstract && (OType.IsPublic || OType.IsNestedPublic)
					&& Attribut(OType, "csUnit.TestFixtureAttribute") != null)
				{
					ExecuterFixture(OType);
				}
			}
		}

		private static void ExecuterFixture(Type OType)
		{
			MethodInfo[] tMethodes = OType.GetMethods(BindingFlags.Public | BindingFlags.Instance);
			Array.Sort(tMethodes, new ComparateurJeton());
			MethodInfo OSetUp = null;
			MethodInfo OTearDown = null;
			List<MethodInfo> lTests = new List<MethodInfo>();
			foreach (MethodInfo OMethode in tMethodes)
			{
				if (OSetUp == null && Attribut(OMethode, "csUnit.SetUpAttribute") != null)
				{
					OSetUp = OMethode;
				}
				if (OTearDown == null && Attribut(OMethode, "csUnit.TearDownAttribute") != null)
				{
					OTearDown = OMethode;
				}
				if (lFiltres.Count > 0)
				{
					if (EstFiltre(OType, OMethode) && OMethode.GetParameters().Length == 0)
					{
						lTests.Add(OMethode);
					}
				}
				else if (Attribut(OMethode, "csUnit.TestAttribute") != null)
				{
					lTests.Add(OMethode);
				}
			}
			if (lTests.Count == 0)
			{
				return;
			}

			// Fixture ignorée en entier (sauf test nommé par --run)
			string sRaisonFixture = Raison(Attribut(OType, "csUnit.IgnoreAttribute"));
			object OFixture = null;
			Exception eCreation = null;
			foreach (MethodInfo OTest in lTests)
			{
				string sNomTest = OType.Name + "." + OTest.Name;
				if (lFiltres.Count == 0)
				{
					string sRaison = sRaisonFixture;
					if (sRaison == null)
					{
						sRaison = Raison(Attribut(OTest, "csUnit.IgnoreAttribute"));
					}
					if (sRaison != null)
					{
						iNbIgnores++;
						Console.WriteLine("IGNORÉ " + sNomTest + " : " + sRaison);
						continue;
					}
				}

				// Une instance par fixture, créée au premier test exécuté
				if (OFixture == null && eCreation == null)
				{
					try
					{
						OFixture = Activator.CreateInstance(OType);
					}
					catch (Exception e)
					{
						eCreation = e;
					}
				}
				if (eCreation != null)
				{
					Echec(sNomTest, eCreation);
					continue;
				}
				if (OTest.GetParameters().Length != 0)
				{
					Echec(sNomTest, new Exception("Une méthode de test ne prend pas de paramètre"));
					continue;
				}

				Exception eTest = null;
				try
				{
					if (OSetUp != null)
					{
						OSetUp.Invoke(OFixture, null);
					}
					OTest.Invoke(OFixture, null);
				}
				catch (Exception e)
				{
					eTest = e;
				}
				try
				{
					if (OTearDown != null)
					{
						OTearDown.Invoke(OFixture, null);
					}
				}
				catch (Exception e)
				{
					if (eTest == null)
					{
						eTest = e;
					}
				}

				if (eTest == null)
				{
					iNbReussis++;
					Console.WriteLine("RÉUSSI " + sNomTest);
				}
				else
				{
					Echec(sNomTest, eTest);
				}
			}
		}

		// Affiche un échec : message, type et début de pile de l'exception la plus interne
		private static void Echec(string sNomTest, Exception e)
		{
			iNbEchecs++;
			while (e.InnerException != null)
			{
				e = e.InnerException;
			}
			Console.WriteLine("ÉCHEC " + sNomTest + " : " + e.Message + " [" + e.GetType().FullName + "]");
			if (e.StackTrace != null)
			{
				// Sans les lignes des assertions ni celles de l'appel par réflexion du lanceur
				string[] tLignes = e.StackTrace.Split('\n');
				int iNbLignes = 0;
				for (int i = 0; i < tLignes.Length && iNbLignes < iNB_LIGNES_PILE; i++)
				{
					string sLigne = tLignes[i].Trim();
					if (sLigne.StartsWith("at (wrapper managed-to-native) System.Reflection."))
					{
						break;
					}
					if (sLigne.Length > 0 && !sLigne.StartsWith("at csUnit.Assert."))
					{
						Console.WriteLine("    " + sLigne);
						iNbLignes++;
					}
				}
			}
		}

		// Vrai si la méthode est nommée par un --run (Fixture.Methode, nom court ou complet)
		private static bool EstFiltre(Type OType, MethodInfo OMethode)
		{
			foreach (string sFiltre in lFiltres)
			{
				if (sFiltre == OType.Name + "." + OMethode.Name || sFiltre == OType.FullName + "." + OMethode.Name)
				{
					return true;
				}
			}
			return false;
		}

		// Attribut reconnu par le nom complet de son type (indépendant de l'exemplaire de csUnit.dll chargé)
		private static object Attribut(MemberInfo OMembre, string sNomType)
		{
			foreach (object OAttribut in OMembre.GetCustomAttributes(true))
			{
				if (OAttribut.GetType().FullName == sNomType)
				{
					return OAttribut;
				}
			}
			return null;
		}

		// Raison d'un attribut Ignore (null si pas d'attribut)
		private static string Raison(object OIgnore)
		{
			if (OIgnore == null)
			{
				return null;
			}
			PropertyInfo OPropriete = OIgnore.GetType().GetProperty("Reason");
			object OValeur = OPropriete == null ? null : OPropriete.GetValue(OIgnore, null);
			return OValeur == null ? "" : OValeur.ToString();
		}
	}
}
