// Stand-in (remplaçant) de la bibliothèque ControlIntegrite.dll (contrôle d'intégrité des fichiers).
// Ce n'est pas le produit réel : seuls les membres appelés par AGRAF sont fournis.
// Empreintes SHA-1 en hexadécimal majuscule (40 caractères) :
//  - CalculHashFile : empreinte du contenu d'un fichier ;
//  - VerifieIntegrite : compare la première ligne d'un fichier manifeste à l'empreinte du fichier ;
//  - CalculVersion : empreinte unique du contenu des fichiers listés, mis bout à bout dans l'ordre
//    (entrées nulles et fichiers absents ignorés) ; équivaut à « cat f1 f2 ... | sha1sum » en majuscules.
// Les chemins absolus écrits avec des '\' sont convertis en '/'.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Remplacants;

namespace QUATEVIA.API.PP.UTILS
{
	/// <summary>
	/// Empreintes SHA-1 de fichiers et contrôle par fichier manifeste.
	/// </summary>
	public static class ControlIntegrite
	{
		/// <summary>
		/// Empreinte SHA-1 (hexadécimal majuscule) du contenu du fichier ; fichier absent : exception.
		/// </summary>
		public static string CalculHashFile(string sFichier)
		{
			string sChemin = CheminWindows.Local(sFichier);
			if (sChemin == null || !File.Exists(sChemin))
				throw new FileNotFoundException("Fichier à signer introuvable : " + sFichier, sFichier);

			SHA1 OSha = SHA1.Create();
			FileStream fsFic = new FileStream(sChemin, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			try
			{
				return Hexa(OSha.ComputeHash(fsFic));
			}
			finally
			{
				fsFic.Close();
			}
		}

		/// <summary>
		/// true si la première ligne du manifeste (espaces retirés) est l'empreinte du fichier ;
		/// false si l'un des deux fichiers est absent.
		/// </summary>
		public static bool VerifieIntegrite(string sFichier, string sManifeste)
		{
			string sCheminFic = CheminWindows.Local(sFichier);
			string sCheminManif = CheminWindows.Local(sManifeste);
			if (sCheminFic == null || sCheminManif == null || !File.Exists(sCheminFic) || !File.Exists(sCheminManif))
				return false;

			string sLigne;
			StreamReader srManif = new StreamReader(sCheminManif, Encoding.Default);
			try
			{
				sLigne = srManif.ReadLine();
			}
			finally
			{
				srManif.Close();
			}
			if (sLigne == null)
				return false;
			return string.Compare(sLigne.Trim(), CalculHashFile(sCheminFic), StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// Empreinte SHA-1 (hexadécimal majuscule) du contenu des fichiers listés, dans l'ordre ;
		/// les entrées nulles ou vides et les fichiers absents sont ignorés.
		/// </summary>
		public static string CalculVersion(string[] sFichiers)
		{
			SHA1 OSha = SHA1.Create();
			byte[] bTampon = new byte[65536];
			if (sFichiers != null)
			{
				foreach (string sFichier in sFichiers)
				{
					string sChemin = CheminWindows.Local(sFichier);
					if (sChemin == null || sChemin == string.Empty || !File.Exists(sChemin))
						continue;
					FileStream fsFic = new FileStream(sChemin, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					try
					{
						int iLu;
						while ((iLu = fsFic.Read(bTampon, 0, bTampon.Length)) > 0)
							OSha.TransformBlock(bTampon, 0, iLu, null, 0);
					}
					finally
					{
						fsFic.Close();
					}
				}
			}
			OSha.TransformFinalBlock(bTampon, 0, 0);
			return Hexa(OSha.Hash);
		}

		private static string Hexa(byte[] bOctets)
		{
			StringBuilder sbHexa = new StringBuilder(bOctets.Length * 2);
			foreach (byte bOctet in bOctets)
				sbHexa.Append(bOctet.ToString("X2"));
			return sbHexa.ToString();
		}
	}
}
