// Stand-in (remplaçant) de l'outil de conversion « any2ansi » (classe UtilPOP.Any2ansi de atihutils.dll).
// Ce n'est pas le produit réel : ce code est écrit d'après le seul besoin de l'appelant
// (EtapTrait.CreaFicEpur) pour que l'étape « 1- Gestion des unités médicales » fonctionne.
// Ce qu'il fait :
//  - lit le fichier d'entrée (ANSI, ou UTF-8/UTF-16 s'il porte une marque BOM, ou UTF-8 sans BOM
//    s'il en est un valide) ;
//  - recopie chaque ligne non vide dans le fichier de sortie, en Encoding.Default (ANSI, sans BOM) ;
//  - une ligne dont la longueur (CR de fin retirés) est hors de [iLgMin, iLgMax] part dans le
//    fichier des défauts, sous la forme "<n° de ligne>;<ligne>" ; ce fichier est toujours écrit,
//    même vide (TraitUM.InitLogImportUm le relit) ;
//  - les lignes vides (ou faites seulement d'espaces) sont ignorées et ne sont pas comptées ;
//  - rend le nombre de lignes lues, écrites et en défaut.

using System;
using System.IO;
using System.Text;
using Remplacants;

namespace UtilPOP
{
	public class Any2ansi
	{
		public Any2ansi()
		{
		}

		// ******************
		// Conversion d'un fichier texte en ANSI avec contrôle de la longueur des lignes
		// IN  : string sFicEntree : fichier à convertir
		// IN  : string sFicSortie : fichier converti (ANSI)
		// IN  : string sFicDefauts : fichier des lignes en défaut ("<n° de ligne>;<ligne>")
		// IN  : bool bEcrase : toujours true : les fichiers de sortie et de défauts sont remplacés
		// IN  : int iLgMin : longueur minimale d'une ligne
		// IN  : int iLgMax : longueur maximale d'une ligne
		// OUT : long lNbTotLignes : nombre de lignes lues (lignes vides exclues)
		// OUT : long lNbLignesEcrites : nombre de lignes recopiées dans le fichier de sortie
		// OUT : long lNbDefauts : nombre de lignes envoyées dans le fichier des défauts
		// Les exceptions (fichier absent...) remontent à l'appelant ; le fichier des défauts
		// est alors déjà créé.

		public void any2ansi(string sFicEntree, string sFicSortie, string sFicDefauts, bool bEcrase,
			int iLgMin, int iLgMax, ref long lNbTotLignes, ref long lNbLignesEcrites, ref long lNbDefauts)
		{
			string sEntree = CheminWindows.Local(sFicEntree);
			string sSortie = CheminWindows.Local(sFicSortie);
			string sDefauts = CheminWindows.Local(sFicDefauts);
			string sLigne;
			StringBuilder sbLigne = new StringBuilder(4400);
			long lNoLigne = 0;

			lNbTotLignes = 0;
			lNbLignesEcrites = 0;
			lNbDefauts = 0;

			// bornes données à l'envers : on les remet dans l'ordre
			if (iLgMin > iLgMax)
			{
				int iTmp = iLgMin;
				iLgMin = iLgMax;
				iLgMax = iTmp;
			}

			// Le fichier des défauts est créé en premier pour exister même si l'entrée est illisible
			StreamWriter swDefauts = new StreamWriter(sDefauts, false, Encoding.Default);
			StreamReader srEntree = null;
			StreamWriter swSortie = null;
			try
			{
				srEntree = new StreamReader(sEntree, EncodageEntree(sEntree), true);
				swSortie = new StreamWriter(sSortie, false, Encoding.Default);

				while ((sLigne = sLitLigne(srEntree, sbLigne)) != null)
				{
					lNoLigne++;
					// CR de fin (un ou plusieurs) et fin de fichier DOS (Ctrl-Z)
					sLigne = sLigne.TrimEnd('\r', '\x1A');
					if (sLigne.Trim().Length == 0)
					{
						continue;
					}

					lNbTotLignes++;
					if (sLigne.Length < iLgMin || sLigne.Length > iLgMax)
					{
						swDefauts.WriteLine(lNoLigne.ToString() + ";" + sLigne);
						lNbDefauts++;
					}
					else
					{
						swSortie.WriteLine(sLigne);
						lNbLignesEcrites++;
					}
				}
			}
			finally
			{
				if (srEntree != null)
				{
					srEntree.Close();
				}
				if (swSortie != null)
				{
					swSortie.Close();
				}
				swDefauts.Close();
			}
		}

		// Lecture d'une ligne terminée par LF (les CR restent, pour compter les lignes comme un
		// éditeur) ; null en fin de fichier
		private static string sLitLigne(StreamReader srEntree, StringBuilder sbLigne)
		{
			int iCar;
			sbLigne.Length = 0;
			while ((iCar = srEntree.Read()) != -1)
			{
				if (iCar == '\n')
				{
					return sbLigne.ToString();
				}
				sbLigne.Append((char)iCar);
			}
			return sbLigne.Length > 0 ? sbLigne.ToString() : null;
		}

		// Encodage de lecture : UTF-8 si le fichier est de l'UTF-8 valide contenant des caractères
		// non ASCII, sinon ANSI (les marques BOM sont reconnues par le StreamReader)
		private static Encoding EncodageEntree(string sFichier)
		{
			Decoder dUtf8 = new UTF8Encoding(false, true).GetDecoder();
			byte[] tOctets = new byte[65536];
			char[] tCar = new char[65536 + 4];
			bool bNonAscii = false;
			int iLus;

			FileStream fsEntree = new FileStream(sFichier, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				while ((iLus = fsEntree.Read(tOctets, 0, tOctets.Length)) > 0)
				{
					for (int i = 0; i < iLus && !bNonAscii; i++)
					{
						if (tOctets[i] >= 0x80)
						{
							bNonAscii = true;
						}
					}
					dUtf8.GetChars(tOctets, 0, iLus, tCar, 0, false);
				}
				dUtf8.GetChars(tOctets, 0, 0, tCar, 0, true);
			}
			catch (DecoderFallbackException)
			{
				return Encoding.Default;
			}
			finally
			{
				fsEntree.Close();
			}
			return bNonAscii ? new UTF8Encoding(false) : Encoding.Default;
		}
	}
}
