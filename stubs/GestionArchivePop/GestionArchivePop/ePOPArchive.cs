// Stand-in (remplaçant) de la bibliothèque d'archives e-POP (GestionArchivePOP.dll, classe ePOPArchive).
// Ce n'est pas le produit réel : seuls les membres appelés par OExportation sont fournis.
// construitArchive écrit ArchiveFilePath, un zip contenant :
//  - DatafileName (data.zip par défaut) : zip des fichiers donnés à ajoutFichier, rangés sous leur nom seul ;
//  - descripteur.xml : description de l'archive (UTF-8), un élément par propriété puis la liste des fichiers :
//    <descripteur><Annee>..</Annee>...<NumeroArchive>..</NumeroArchive><DateCreation>aaaa-mm-jjThh:mm:ss</DateCreation>
//    <FichierDonnees nom="data.zip"><Fichier nom=".." taille=".." />...</FichierDonnees></descripteur>
// Le travail zip est confié à ICSharpCode.SharpZipLib ; les chemins absolus écrits avec des '\' sont convertis en '/'.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Remplacants;

namespace GestionArchivePop
{
	/// <summary>
	/// Archive e-POP : renseigner les propriétés, ajouter les fichiers (ajoutFichier) puis construitArchive.
	/// </summary>
	public class ePOPArchive
	{
		const string NOM_DESCRIPTEUR = "descripteur.xml";
		const string NOM_DONNEES_DEFAUT = "data.zip";

		private string sAnnee = string.Empty;
		private string sFiness = string.Empty;
		private string sPeriode = string.Empty;
		private string sArchiveFilePath = string.Empty;
		private string sApplicationCible = string.Empty;
		private string sChampPMSI = string.Empty;
		private string sStatut = string.Empty;
		private string sTypeArchive = string.Empty;
		private string sApplicationGeneratrice = string.Empty;
		private string sSignatureApplicationGeneratrice = string.Empty;
		private string sArchiveID = string.Empty;
		private string sNbPartiesArchive = string.Empty;
		private string sNumeroArchive = string.Empty;
		private string sDatafileName = string.Empty;
		// Fichiers à placer dans l'archive de données (chemins complets)
		private ArrayList LstFichiers = new ArrayList();

		public ePOPArchive()
		{
		}

		/// <summary>
		/// Année du PMSI
		/// </summary>
		public string Annee
		{
			get { return sAnnee; }
			set { sAnnee = value; }
		}

		/// <summary>
		/// N° FINESS de l'établissement
		/// </summary>
		public string Finess
		{
			get { return sFiness; }
			set { sFiness = value; }
		}

		/// <summary>
		/// Période transmise
		/// </summary>
		public string Periode
		{
			get { return sPeriode; }
			set { sPeriode = value; }
		}

		/// <summary>
		/// Chemin de l'archive à écrire
		/// </summary>
		public string ArchiveFilePath
		{
			get { return sArchiveFilePath; }
			set { sArchiveFilePath = value; }
		}

		/// <summary>
		/// Application destinataire
		/// </summary>
		public string ApplicationCible
		{
			get { return sApplicationCible; }
			set { sApplicationCible = value; }
		}

		/// <summary>
		/// Champ PMSI (mco...)
		/// </summary>
		public string ChampPMSI
		{
			get { return sChampPMSI; }
			set { sChampPMSI = value; }
		}

		/// <summary>
		/// Statut de l'établissement
		/// </summary>
		public string Statut
		{
			get { return sStatut; }
			set { sStatut = value; }
		}

		/// <summary>
		/// Type d'archive
		/// </summary>
		public string TypeArchive
		{
			get { return sTypeArchive; }
			set { sTypeArchive = value; }
		}

		/// <summary>
		/// Logiciel et version ayant produit l'archive
		/// </summary>
		public string ApplicationGeneratrice
		{
			get { return sApplicationGeneratrice; }
			set { sApplicationGeneratrice = value; }
		}

		/// <summary>
		/// Signature du logiciel
		/// </summary>
		public string SignatureApplicationGeneratrice
		{
			get { return sSignatureApplicationGeneratrice; }
			set { sSignatureApplicationGeneratrice = value; }
		}

		/// <summary>
		/// Identifiant de l'archive
		/// </summary>
		public string ArchiveID
		{
			get { return sArchiveID; }
			set { sArchiveID = value; }
		}

		/// <summary>
		/// Nombre de parties
		/// </summary>
		public string NbPartiesArchive
		{
			get { return sNbPartiesArchive; }
			set { sNbPartiesArchive = value; }
		}

		/// <summary>
		/// Numéro de la partie
		/// </summary>
		public string NumeroArchive
		{
			get { return sNumeroArchive; }
			set { sNumeroArchive = value; }
		}

		/// <summary>
		/// Nom de l'archive de données intérieure (data.zip par défaut)
		/// </summary>
		public string DatafileName
		{
			get { return sDatafileName; }
			set { sDatafileName = value; }
		}
		/// <summary>
		/// Ajoute un fichier à l'archive de données ; un fichier absent lève une exception.
		/// Un fichier de même nom déjà ajouté est remplacé.
		/// </summary>
		public void ajoutFichier(string sFichier)
		{
			string sChemin = CheminWindows.Local(sFichier);
			if (sChemin == null || sChemin == string.Empty || !File.Exists(sChemin))
				throw new FileNotFoundException("Fichier à archiver introuvable : " + sFichier, sFichier);
			sChemin = Path.GetFullPath(sChemin);

			for (int i = LstFichiers.Count - 1; i >= 0; i--)
			{
				if (string.Compare(Path.GetFileName((string)LstFichiers[i]), Path.GetFileName(sChemin), StringComparison.OrdinalIgnoreCase) == 0)
					LstFichiers.RemoveAt(i);
			}
			LstFichiers.Add(sChemin);
		}

		/// <summary>
		/// Ecrit l'archive ArchiveFilePath (remplacée si elle existe), puis vide la liste des fichiers ajoutés.
		/// </summary>
		public void construitArchive()
		{
			if (sArchiveFilePath == null || sArchiveFilePath == string.Empty)
				throw new ArgumentException("Chemin de l'archive (ArchiveFilePath) non renseigné.");
			string sArchive = Path.GetFullPath(CheminWindows.Local(sArchiveFilePath));
			string sNomDonnees = (sDatafileName == null || sDatafileName == string.Empty) ? NOM_DONNEES_DEFAUT : sDatafileName;
			string sTempDonnees = Path.GetTempFileName();
			try
			{
				// 1- archive de données
				ZipOutputStream zosDonnees = new ZipOutputStream(new FileStream(sTempDonnees, FileMode.Create, FileAccess.Write));
				try
				{
					zosDonnees.SetLevel(6);
					foreach (string sFichier in LstFichiers)
						AjouteEntree(zosDonnees, Path.GetFileName(sFichier), sFichier);
					zosDonnees.Finish();
				}
				finally
				{
					zosDonnees.Close();
				}

				// 2- archive e-POP : données puis descripteur
				byte[] bDescripteur = Descripteur(sNomDonnees);
				ZipOutputStream zosArchive = new ZipOutputStream(new FileStream(sArchive, FileMode.Create, FileAccess.Write));
				try
				{
					zosArchive.SetLevel(0);
					AjouteEntree(zosArchive, sNomDonnees, sTempDonnees);
					zosArchive.SetLevel(6);
					ZipEntry OEntree = new ZipEntry(NOM_DESCRIPTEUR);
					OEntree.DateTime = DateTime.Now;
					zosArchive.PutNextEntry(OEntree);
					zosArchive.Write(bDescripteur, 0, bDescripteur.Length);
					zosArchive.CloseEntry();
					zosArchive.Finish();
				}
				catch
				{
					zosArchive.Close();
					File.Delete(sArchive);
					throw;
				}
				zosArchive.Close();
				LstFichiers.Clear();
			}
			finally
			{
				File.Delete(sTempDonnees);
			}
		}

		// Descripteur XML (UTF-8 sans BOM)
		private byte[] Descripteur(string sNomDonnees)
		{
			MemoryStream msXml = new MemoryStream();
			XmlTextWriter xwDesc = new XmlTextWriter(msXml, new UTF8Encoding(false));
			xwDesc.Formatting = Formatting.Indented;
			xwDesc.Indentation = 1;
			xwDesc.IndentChar = '\t';
			xwDesc.WriteStartDocument();
			xwDesc.WriteStartElement("descripteur");
			xwDesc.WriteElementString("Annee", sAnnee);
			xwDesc.WriteElementString("Finess", sFiness);
			xwDesc.WriteElementString("Periode", sPeriode);
			xwDesc.WriteElementString("ApplicationCible", sApplicationCible);
			xwDesc.WriteElementString("ChampPMSI", sChampPMSI);
			xwDesc.WriteElementString("Statut", sStatut);
			xwDesc.WriteElementString("TypeArchive", sTypeArchive);
			xwDesc.WriteElementString("ApplicationGeneratrice", sApplicationGeneratrice);
			xwDesc.WriteElementString("SignatureApplicationGeneratrice", sSignatureApplicationGeneratrice);
			xwDesc.WriteElementString("ArchiveID", sArchiveID);
			xwDesc.WriteElementString("NbPartiesArchive", sNbPartiesArchive);
			xwDesc.WriteElementString("NumeroArchive", sNumeroArchive);
			xwDesc.WriteElementString("DateCreation", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
			xwDesc.WriteStartElement("FichierDonnees");
			xwDesc.WriteAttributeString("nom", sNomDonnees);
			foreach (string sFichier in LstFichiers)
			{
				xwDesc.WriteStartElement("Fichier");
				xwDesc.WriteAttributeString("nom", Path.GetFileName(sFichier));
				xwDesc.WriteAttributeString("taille", new FileInfo(sFichier).Length.ToString());
				xwDesc.WriteEndElement();
			}
			xwDesc.WriteEndElement();
			xwDesc.WriteEndElement();
			xwDesc.WriteEndDocument();
			xwDesc.Flush();
			return msXml.ToArray();
		}

		// Copie d'un fichier dans une entrée zip
		private static void AjouteEntree(ZipOutputStream zosSortie, string sNom, string sFichier)
		{
			ZipEntry OEntree = new ZipEntry(sNom);
			OEntree.DateTime = File.GetLastWriteTime(sFichier);
			zosSortie.PutNextEntry(OEntree);
			FileStream fsSource = new FileStream(sFichier, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			try
			{
				byte[] bTampon = new byte[65536];
				int iLu;
				while ((iLu = fsSource.Read(bTampon, 0, bTampon.Length)) > 0)
					zosSortie.Write(bTampon, 0, iLu);
			}
			finally
			{
				fsSource.Close();
			}
			zosSortie.CloseEntry();
		}
	}
}
