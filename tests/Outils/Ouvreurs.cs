using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace tests.Outils
{
	/// <summary>
	/// Le temps d'un test, l'ouvreur de documents (xdg-open) et Internet Explorer (Iexplore.exe) sont des
	/// scripts placés en tête du PATH qui notent dans un journal le premier argument reçu.
	/// </summary>
	public class Ouvreurs : IDisposable
	{
		string sPathOrig = Environment.GetEnvironmentVariable("PATH");
		string sDossier = Path.Combine(Directory.GetCurrentDirectory(), "ouvreurs");

		public Ouvreurs()
		{
			Directory.CreateDirectory(sDossier);
			File.Delete(Journal);
			foreach (string sProg in new string[] { "xdg-open", "Iexplore.exe" })
			{
				string sScript = Path.Combine(sDossier, sProg);
				File.WriteAllText(sScript, "#!/bin/sh\nprintf '%s\\n' \"" + sProg + " $1\" >> '" + Journal + "'\n");
				ProcessStartInfo OInfo = new ProcessStartInfo("chmod", "+x " + sScript);
				OInfo.UseShellExecute = false;
				Process.Start(OInfo).WaitForExit();
			}
			Environment.SetEnvironmentVariable("PATH", sDossier + ":" + sPathOrig);
		}

		string Journal
		{
			get
			{
				return Path.Combine(sDossier, "journal.txt");
			}
		}

		/// <summary>
		/// Ce que le programme donné a reçu (attendu quelques secondes), "" s'il n'a pas été lancé.
		/// </summary>
		public string Recu(string sProg)
		{
			for (int i = 0; i < 100; i++)
			{
				if (File.Exists(Journal))
				{
					foreach (string sLigne in File.ReadAllLines(Journal))
					{
						if (sLigne.StartsWith(sProg + " "))
						{
							return sLigne.Substring(sProg.Length + 1);
						}
					}
				}
				Thread.Sleep(50);
			}
			return "";
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("PATH", sPathOrig);
		}
	}
}
