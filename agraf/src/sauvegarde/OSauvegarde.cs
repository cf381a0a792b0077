using System;
using System.Collections;
using System.IO;
using System.Text;

using commun;
using configuration;
using QUATEVIA.API.PP.UTILS;
using QUATEVIA.API.PP.Commun.Utils;

namespace sauvegarde
{
	/// <summary>
	/// Sauvegarde des fichiers d'entrée et de sortie d'un traitement et signature DATIM.
	/// MajParam fixe le nom FINESS.ANNEE.PERIODE, AjoutSauvegarde met des fichiers en attente,
	/// CreaSauvegarde les recopie puis zippe les dossiers sauvin et sauvout dans le dossier sauvegarde.
	/// </summary>
	public class OSauvegarde : QUATEVIAZipLib64
	{
		OConfig MyConfig;
		// Fichiers en attente : dossier de destination et fichier à y recopier
		ArrayList LstAttente = new ArrayList();
		string NomSauv = String.Empty;
		string SgnCNAM = String.Empty;
		string SgnDATIM = String.Empty;
		string FicSIGDATIM = String.Empty;

		public OSauvegarde()
			: base()
		{
		}

		public OConfig OConfCurr
		{
			get
			{
				return MyConfig;
			}
			set
			{
				MyConfig = value;
			}
		}

		public string sSgnCNAM
		{
			get
			{
				return SgnCNAM;
			}
			set
			{
				SgnCNAM = value;
			}
		}

		public string sSgnDATIM
		{
			get
			{
				return SgnDATIM;
			}
		}

		public string sFicSIGDATIM
		{
			get
			{
				return FicSIGDATIM;
			}
		}

		public void MajParam(string sParametres)
		{
			if (sParametres != null && sParametres != String.Empty)
			{
				NomSauv = sParametres;
			}
		}

		/// <summary>
		/// Vide la liste d'attente et la signature du traitement précédent.
		/// </summary>
		public void Initialise()
		{
			LstAttente.Clear();
			SgnDATIM = String.Empty;
			FicSIGDATIM = String.Empty;
		}

		/// <summary>
		/// Met un fichier en attente : il sera recopié dans sDossier par CreaSauvegarde.
		/// </summary>
		public void AjoutSauvegarde(string sDossier, string sFichier)
		{
			LstAttente.Add(new string[] { sDossier, sFichier });
		}

		/// <summary>
		/// Recopie les fichiers en attente puis zippe les dossiers d'entrée et de sortie
		/// dans le dossier de sauvegarde sous le nom FINESS.ANNEE.PERIODE.zip.
		/// </summary>
		public void CreaSauvegarde(string sDirIn, string sDirOut)
		{
			foreach (string[] sAttente in LstAttente)
			{
				FileInfo OFic = new FileInfo(sAttente[1]);
				File.Copy(OFic.FullName, sAttente[0] + "\\" + OFic.Name, true);
			}
			LstAttente.Clear();

			EmptyLOF();
			foreach (string sFic in Directory.GetFiles(sDirIn))
			{
				AddFileToZip(sFic);
			}
			foreach (string sFic in Directory.GetFiles(sDirOut))
			{
				AddFileToZip(sFic);
			}
			ZipFileName = OConfCurr.sDirSauv + "\\" + NomSauv + ".zip";
			Zip();
		}

		/// <summary>
		/// Ecrit dans sauvout le fichier de signature DATIM : une empreinte des fichiers
		/// d'entrée et de sortie et de la signature CNAM.
		/// </summary>
		public void CreaFicSignDatim(string[] sFicIn, string[] sFicOut)
		{
			string[] sList = new string[sFicIn.Length + sFicOut.Length];
			sFicIn.CopyTo(sList, 0);
			sFicOut.CopyTo(sList, sFicIn.Length);

			FicSIGDATIM = OConfCurr.sDirSauvOut + "\\" + NomSauv + ".datim";
			StreamWriter swSign = new StreamWriter(FicSIGDATIM, false, Encoding.Default);
			swSign.WriteLine(ControlIntegrite.CalculVersion(sList));
			swSign.WriteLine(SgnCNAM);
			swSign.Close();
			SgnDATIM = ControlIntegrite.CalculHashFile(FicSIGDATIM);

			swSign = new StreamWriter(FicSIGDATIM, false, Encoding.Default);
			swSign.WriteLine(SgnDATIM);
			swSign.Close();
		}

		public void Dispose()
		{
			LstAttente = null;
			NomSauv = null;
		}
	}
}
