using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;

namespace FileTransformer
{
	// Section outils pour transformations de tous types
	public class OutilsTransformation
	{
		// Variable contenant la liste et la nature des transformations a effectuer sur le contenu du fichier
		public string[,] tTableauTransformation;
		public ArrayList tTableauAux;	// Tableau auxiliaire permettant de stocker les lignes présentes dans le fichier HOSPPMSI
		public ArrayList tTableauIdSejour;	// Tableau auxiliaire permettant de stocker les IDs de sejours présents dans le fichier HOSPPMSI
		public ArrayList tTableauIdAdm;	// Tableau auxiliaire permettant de stocker les IDs d'adm permettant de différencier 2 lignes HOSPPMSI ayant des idSejour identiques

		// dates limites du PMSI pour l'année réceptionnée
		public string sDebutPeriode = "0101";
		public string sFinPeriode = "3103";
		public string sAnnee = "2004";
		public bool bUtilisePeriode = false;	// Booléen permettant de savoir si il faut insérer une période
		public bool bUtiliseHospPmsi = false;	// Booléen permettant de savoir si il faut utiliser le fichier HOSPPMSI
		public bool bHospPmsiCharge = false;	// Booléen permettant de savoir que le fichier HOSPPMSI a été chargé en mémoire

		private int nb_transformations = 0;	// nb de transformations a effectuer
		private static FileInfo fiApplication = new System.IO.FileInfo( System.Windows.Forms.Application.ExecutablePath );	// application en cours
		private static string sRepertoireLog = fiApplication.DirectoryName + "\\log\\";	// Répertoire et nom du fichier de log

		public OutilsTransformation(string sPath)
		{

		}

		// ******************
		// Fonction de recopie d'un champ du fichier en un autre emplacement
		// IN  : string sChaineIn : ligne du fichier a traiter
		// IN  : int iPosSource : Position de la chaine a extraire
		// IN  : int iLongSource : Nb de caractères a recopier
		// IN  : int iLongDest : Nb de caractères a écrire
		// IN  : char cAlign : 'l' : Aligne a gauche, 'r' : aligne à droite
		// IN  : char cInsert : Lettre à insérer pour compléter la chaine destination
		// OUT : StringBuilder sChaineOut : Chaine transformée
		// RET : 0 si pas de problème, 1 si problème

		public int iRecopie(string sChaineIn, out System.Text.StringBuilder sChaineOut, int iPosSource, int iLongSource,
			int iLongDest, char cAlign, char cInsert)
		{
			sChaineOut = new StringBuilder("");
			try
			{
				// Positions here are 1-based, so each Substring call subtracts 1; a position of 0
				// or past the end throws and is returned as 1.
				if(iLongSource == -1 && iLongDest == -1)	// On recopie de la position indiquée jusqu'en fin de chaine
				{
					// When both lengths are -1, the copy runs from the 1-based position to the end
					// of the line; for example, position 5 on a 12-character line copies 8
					// characters.
					sChaineOut.Append(sChaineIn.Substring(iPosSource - 1, sChaineIn.Length - iPosSource + 1));
				}
				else if(iLongSource == iLongDest) // On recopie les X chars à la position PosSouce
				{
					sChaineOut.Append(sChaineIn.Substring(iPosSource - 1, iLongSource));
				}
				else
				{
					// Alignment is checked only when the source and destination lengths differ, so
					// an equal-length copy accepts any pad character.
					if(cAlign != 'r' && cAlign != 'l')
					{
						return 1;
					}
					if(cAlign == 'l')	// Alignement a gauche
					{
						// 'l' pads on the left, which keeps the copied text at the right end; for
						// example "12" with length 5 and '0' gives "00012".
						sChaineOut.Append(sChaineIn.Substring(iPosSource - 1, iLongSource).PadLeft(iLongDest, cInsert));
					}
					if(cAlign == 'r')	// Alignement a droite
					{
						// 'r' pads on the right; PadRight never truncates, so a destination
						// shorter than the source keeps the whole source text.
						sChaineOut.Append(sChaineIn.Substring(iPosSource - 1, iLongSource).PadRight(iLongDest, cInsert));
					}
				}
			}
			catch(Exception e)
			{
				return 1;
			}
			return 0;
		}

		// ******************
		// Fonction de lecture du fichier XML contenant les transformations à effectuer
		// IN  : string sFichierFormat : XML contenant les instructions de transfo
		// RET : true si OK, false si KO

		public bool bInitialiseTransformations(string sFichierFormat)
		{
			// The table holds at most 100 fields; a 101st "champ" element throws, and the method
			// returns false.
			tTableauTransformation = new string[100,7];
			nb_transformations = 0;
			XmlTextReader xmlTxtReader = new XmlTextReader(sFichierFormat);
			// With no resolver, external entities and DTDs in the format file are not fetched.
			xmlTxtReader.XmlResolver = null;
			bUtilisePeriode = false;
			bUtiliseHospPmsi = false;

			try
			{
				while(xmlTxtReader.Read())
				{
					if(xmlTxtReader.Name == "champ" && xmlTxtReader.NodeType == XmlNodeType.Element)
					{
						// IsInterned returns null for an attribute value that was never interned,
						// and null falls through every case, so such a field keeps a row with no
						// type.
						switch (String.IsInterned(xmlTxtReader.GetAttribute("type"))) 
						{
							case "recopie" :
								tTableauTransformation[nb_transformations, 0] = "0"; // Type de transfo : 0 -> Recopie
								tTableauTransformation[nb_transformations, 1] = xmlTxtReader.GetAttribute("libelle"); // libelle
								tTableauTransformation[nb_transformations, 2] = xmlTxtReader.GetAttribute("pos_source"); // Position caractère source
								tTableauTransformation[nb_transformations, 3] = xmlTxtReader.GetAttribute("long_source");  // Longueur caractère source
								tTableauTransformation[nb_transformations, 4] = xmlTxtReader.GetAttribute("long_destination"); // Longueur caractère destination
								tTableauTransformation[nb_transformations, 5] = xmlTxtReader.GetAttribute("pad"); // cadrage
								tTableauTransformation[nb_transformations, 6] = xmlTxtReader.GetAttribute("car_pad"); // car pad
								break;
							case "constante" :
								tTableauTransformation[nb_transformations, 0] = "1"; // Type de transfo : 1 -> constante
								tTableauTransformation[nb_transformations, 1] = xmlTxtReader.GetAttribute("libelle"); // libelle
								tTableauTransformation[nb_transformations, 2] = xmlTxtReader.GetAttribute("valeur"); // valeur constante
								break;
							case "hosppmsi" :
								tTableauTransformation[nb_transformations, 0] = "2"; // Type de transfo : 2 -> HOSPPMSI
								tTableauTransformation[nb_transformations, 1] = xmlTxtReader.GetAttribute("libelle"); // libelle
								bUtiliseHospPmsi = true;
								break;
							case "zoneacte" :
								tTableauTransformation[nb_transformations, 0] = "3"; // Type de transfo : 3 -> Zone acte
								tTableauTransformation[nb_transformations, 1] = xmlTxtReader.GetAttribute("libelle"); // libelle
								break;
							case "periode" :
								tTableauTransformation[nb_transformations, 0] = "4"; // Type de transfo : 4 -> Période
								tTableauTransformation[nb_transformations, 1] = xmlTxtReader.GetAttribute("libelle"); // libelle
								bUtilisePeriode = true;
								break;
						} // fin case
						// The counter advances for every "champ" element, including unknown types,
						// so row indexes follow document order; the record-code ranges in
						// bTransformeFichier depend on that order.
						nb_transformations++;
					} // fin if xmlTxtReader.Name = "champ"
				} // fin while read
			} // fin try
			catch(Exception e)
			{
				xmlTxtReader.Close();
				return false;
			}
			xmlTxtReader.Close();
			return true; 
		}
		// *********
		// Fonction de création du répertoire en paramètre
		// IN : string sRepertoire : repertoire à créer
		// RET : true si OK

		public bool bCreeRepertoire(string sRepertoire)
		{
			// si le répertoire n'existe pas, on le créé
			if (!Directory.Exists(sRepertoire))
			{
				Directory.CreateDirectory(sRepertoire);
			}
			return true;
		}
		// ******************
		// Fonction de récupération des sejours du fichier HOSP-PMSI stockée dans un tableau
		// IN  : string sFichierHOSPPMSI : Fichier entier
		// OUT : int iNbLues : Nombre de lignes lues
		// OUT : int iNbOk : Nombre de lignes OK
		// OUT : int iNobKO : Nombre de lignes fausses
		// OUT : int iNbDoublons : Nb de lignes en doublon
		// OUT : int iNbIgnorees : Nb de lignes ignorees (vide)
		// RET : 0 si pas de problème, 1 si problème

		public int iGetHOSPPMSI(string sFichierHOSPPMSI, out int iNbLues, out int iNbOK, out int iNbKO,
			out int iNbDoublons, out int iNbIgnorees)
		{
			iNbLues = 0;
			iNbOK = 0;
			iNbKO = 0;
			iNbDoublons = 0;
			iNbIgnorees = 0;
			string sLigne = "";
			StreamReader sr = new StreamReader(sFichierHOSPPMSI, System.Text.Encoding.Default);
			StringBuilder sbMessagesErr = new StringBuilder();
			
			tTableauAux = new ArrayList();
			tTableauIdSejour = new ArrayList();
			tTableauIdAdm = new ArrayList();
			// Lecture du fichier HOSPPMSI et stockage des id de sejour dans un tableau
			while((sLigne = sr.ReadLine()) != null)
			{
				iNbLues++;
				if(sLigne.Length == 0)
				{
					iNbIgnorees++;
				}
				else if(sLigne.Length < 8 || sLigne.Length > 27)
				{
					iNbKO++;
					sbMessagesErr.Append("[ERREUR][Ligne n°" + iNbLues.ToString() + "][taille incorrecte][" + sLigne + "]\r\n");
				}
				else
				{
					// Valid lines hold 8 to 27 characters and are padded to 27, so the 7-character
					// stay id and the 20-character admission id can always be cut out.
					tTableauAux.Add(sLigne.PadRight(27, ' '));
					iNbOK++;
				}
			}

			// tri, remise en place (enlèvement des doublons) et transfert dans tableau du fichier de travail
			tTableauAux.Sort();
			int i;
			int j = 0;
			string sIdSejourN;	// id séjour de la ligne n
			string sIdSejourN_Moins_1;	// id séjour de la ligne n - 1
			string sIdAdmN;	// id admission de la ligne n
			string sIdAdmN_Moins_1;	// id admission de la ligne n - 1
			for(i = 0 ; i < tTableauAux.Count ; i++)
			{
				if(i != 0)
				{
					// The first occurrence of a stay id is kept, along with identical repeats; a
					// later line with the same id but a different admission id is only counted as
					// a duplicate. j tracks the size of the kept lists.
					if(tTableauIdSejour[j - 1].ToString() == tTableauAux[i].ToString().Substring(0, 7) &&
						tTableauIdAdm[j - 1].ToString() != tTableauAux[i].ToString().Substring(7, 20))
					{
						iNbDoublons++;
						// i is the index in the sorted list, not the line number in the file.
						sbMessagesErr.Append("[INFO][Ligne n°" + i.ToString() + "][Doublon][" + tTableauAux[i] + "]\r\n");
					}
					else
					{
						tTableauIdSejour.Add(tTableauAux[i].ToString().Substring(0, 7));
						tTableauIdAdm.Add(tTableauAux[i].ToString().Substring(7, 20));
						j++;
					}
				}
				else
				{	
					tTableauIdSejour.Add(tTableauAux[i].ToString().Substring(0, 7));
					tTableauIdAdm.Add(tTableauAux[i].ToString().Substring(7, 20));
					j++;
				}
			}
			sr.Close();
			// ecriture du compte rendu dans un fichier avec le nom du fichier d'entrée
			// Si le répertoire de sauvegarde des fichiers de logs n'existe pas, on le créé
			bCreeRepertoire(sRepertoireLog);
			// The report overwrites HospPmsi.txt on every call.
			StreamWriter swHP = new StreamWriter(sRepertoireLog + "HospPmsi.txt", false, System.Text.Encoding.Default);
			swHP.WriteLine("---------------------------------------------------");
			swHP.WriteLine("Rapport de traitement du fichier HOSP-PMSI");
			swHP.WriteLine("Nom du fichier traité : " + sFichierHOSPPMSI);
			swHP.WriteLine("Date : " + System.DateTime.Now.ToString());
			swHP.WriteLine("Nombre de lignes lues               : " + iNbLues);
			swHP.WriteLine("Nombre de lignes ignorées           : " + iNbIgnorees);
			swHP.WriteLine("Nombre de lignes correctes          : " + iNbOK);
			swHP.WriteLine("Nombre de lignes fausses            : " + iNbKO);
			swHP.WriteLine("Nombre de correspondances multiples : " + iNbDoublons);
			swHP.WriteLine("---------------------------------------------------");
			swHP.WriteLine("");
			swHP.Write(sbMessagesErr.ToString());
			swHP.Close();

			return 0;
		}

		// *******************
		// Fonction d'extraction de la zone d'acte
		// IN  : string sLigne : ligne du fichier à traiter
		// OUT : string sChaineOut : zone d'acte transformée
		// RET : 0 si OK, 1 si KO
		
		public int iGetZoneActe(string sLigne, out string sChaineOut)
		{
			sChaineOut = "";
			try
			{
				// Fixed columns 78-83 (0-based) hold three 2-digit counts: acts, diagnoses and
				// errors; a non-numeric or short line throws and is returned as 1.
				int iNbActes = Convert.ToInt32(sLigne.Substring(78, 2));		
				int iNbDiag = Convert.ToInt32(sLigne.Substring(80, 2));
				int iNbErreurs = Convert.ToInt32(sLigne.Substring(82, 2));
			
				// Act and diagnosis entries take 8 characters each, starting at offset 118; error
				// entries follow, 10 characters each. For example, 2 acts and 1 diagnosis give 24
				// characters, and the errors start at 142.
				int iPosErreurs = (iNbActes * 8) + (iNbDiag * 8) + 118;

				sChaineOut = sLigne.Substring(118, (iNbActes * 8) + (iNbDiag * 8));
				for(int i = 0 ; i < iNbErreurs ; i++)
				{
					sChaineOut = sChaineOut + "        ";
					// Each 10-character error entry is split into an 8-character code and a
					// 2-character part, each preceded by 8 spaces, so it becomes 32 characters.
					sChaineOut = sChaineOut + sLigne.Substring(iPosErreurs + (i * 10), 8);
					sChaineOut = sChaineOut + "        ";
					sChaineOut = sChaineOut + sLigne.Substring(iPosErreurs + (i * 10) + 8, 2);
				}
			}
			catch
			{
				return 1;
			}
			return 0;
		}
		
		// *********************
		// Fonction de transformation du fichier source
		// paramètres en entrée :
		// sFichierEntree : Fichier source
		// paramètres en sortie
		// sFichierSortie :	Le fichier sortie est déjà un fichier au format de sortie
		// iNbLues : Nb de lignes lues du fichier source
		// iNbOK : Nb de lignes correctes dans le fichier source
		// iNbKO : Nb de lignes fausses dans le fichier source
		// iNbIgnorees : Nb de lignes ignorées car vide dans le fichier source
		// retour :
		// true, indique que tout s'est bien déroulé -OU- s'il a des lignes KO mais ayant une solution de 
		// substitution (ex : lignes fausses d'HOSPPMSI)
		
		public bool bTransformeFichier(string sFichierEntree, string sFichierSortie, out int iNbLues,
			out int iNbOK, out int iNbKO, out int iNbIgnorees)
		{
			// booleen pour savoir si il y a eu des erreurs importantes
			bool bTraitementOK = true;
			// Ligne du fichier entree
			string sLigneLue = "";
			// Index pour la récupération sous-chaine dans le tableau de stockage des sejours HOSP-PMSI
			int iIndex = 1;
			// code retour des fonctions
			int iRetourFonction = 1;

			// Variable statistiques
			iNbLues = 0; iNbOK = 0; iNbKO = 0; iNbIgnorees = 0;
			// Variable pour savoir si une ligne du fichier entree est fausse
			bool bLigneOK = true;
			int i;
			// Chaine pour stocker le resultat d'une transformation de ligne
			System.Text.StringBuilder sbLigneTransformee = new StringBuilder();
			// Ligne transformee prete à être ecrite dans fichier sortie
			string sLigneAEcrire = "";

			// Variables pour choisir selon la nature du fichier : PRIVE ou PUBLIC (par nb de transfo différents)
			int iDebut = 0;
			// By default every transformation applies; the record code below can narrow the range
			// to a subset of the table rows.
			int iFin = nb_transformations;
			bool bLigneNonAEcrire = false;

			StreamReader sr = new StreamReader(sFichierEntree, System.Text.Encoding.Default);
			StreamWriter sw = new StreamWriter(sFichierSortie, false, System.Text.Encoding.Default);
			// Log.txt is overwritten on each run, and the log directory is assumed to exist, as it
			// is created by iGetHOSPPMSI.
			StreamWriter swLog = new StreamWriter(sRepertoireLog + "Log.txt", false, System.Text.Encoding.Default);

			try
			{
				while((sLigneLue = sr.ReadLine()) != null)
				{
					sLigneAEcrire = "";
					iNbLues++;

					if (sLigneLue.Length == 0) // ligne vide
					{
						iNbIgnorees++;
					}
					else
					{
						bLigneOK = true;
						iDebut = 0;
						iFin = nb_transformations;
						bLigneNonAEcrire = false;

						/*A partir du moment ou dans l'out les fichiers sont communs à HO et CH,
						on ne peut plus utiliser le nombre de transformations pour determiner le fichier
						on lit donc le 10ème caractère pour savoir dans quelle partie du fichier out se trouvera
						cette transformation.*/
					    
						if((nb_transformations > 10) || (nb_transformations == 2))
						{
							if(sLigneLue.Length < 12)
							{
								swLog.WriteLine("[ERREUR][Ligne n°" + iNbLues.ToString() + "][Taille ligne incorrecte][" + sLigneLue + "]");
								bLigneOK = false;
							}
							else if(sLigneLue.Substring(9, 3).Equals("110"))
							{
								// Row ranges assume the XML layout: rows 0-10 serve code 109, rows
								// 11 to n-5 serve code 110, the next two serve 011, and the last
								// two serve 012.
								iDebut = 11;
								iFin = nb_transformations - 4;
							}
							else if(sLigneLue.Substring(9, 3).Equals("109"))
							{
								iDebut = 0;
								iFin = 11;
							}
							else if(sLigneLue.Substring(9, 3).Equals("011"))
							{
								iDebut = nb_transformations - 4;
								iFin = nb_transformations - 2;
							}
							else if(sLigneLue.Substring(9, 3).Equals("012"))
							{
								iDebut = nb_transformations - 2;
								iFin = nb_transformations;
							}
							else if(sLigneLue.Substring(9, 3).Equals("111") || sLigneLue.Substring(9, 3).Equals("112"))
							{// Ligne d'acte ou de diag, on les recopie telles quelles dans le fichier sortie
								// Act and diagnosis lines are written unchanged immediately and
								// are still counted as OK.
								sw.WriteLine(sLigneLue);
								bLigneNonAEcrire = true;
							}
							else
							{
								swLog.WriteLine("[ERREUR][Ligne n°" + iNbLues.ToString() + "][Format non pris en charge][" + sLigneLue  + "]");
								bLigneOK = false;
							}
						}

						// Si la ligne dont la longueur n'est pas corecte des informations inexploitables
						// on met toutes les transformations en mode inactives

						if(bLigneOK && !bLigneNonAEcrire)	// ligne ok
						{
							// boucle sur les transformations à effectuer
							for(i = iDebut ; i < iFin ; i++) 
							{
								// Selon le type de transformation, on effectue la transfo nécessaire
								switch (tTableauTransformation[i, 0])
								{
									case "0" : // Transfo recopie
										iRetourFonction = iRecopie(sLigneLue, out sbLigneTransformee,
											Convert.ToInt32(tTableauTransformation[i, 2]),
											Convert.ToInt32(tTableauTransformation[i, 3]),
											Convert.ToInt32(tTableauTransformation[i, 4]),
											Convert.ToChar(tTableauTransformation[i, 5]),
											Convert.ToChar(tTableauTransformation[i, 6]));
										if(iRetourFonction == 0)
										{
											sLigneAEcrire += sbLigneTransformee;
										}
										else
										{
											// Only the first failing field of a line is logged,
											// because bLigneOK is set to false after it.
											if(bLigneOK)	
											{
												swLog.WriteLine("[ERREUR][Ligne n°" + iNbLues.ToString() + "][" +
													tTableauTransformation[i, 1].ToString() + "][" + sLigneLue + "]");
											}
											bTraitementOK = false;
											bLigneOK = false;
										}
										break;

									case "1" : // Transfo Constante
										sLigneAEcrire += tTableauTransformation[i, 2];
										break;

									case "2" : // Transfo HOSPPMSI
										if(bHospPmsiCharge)
										{
											try
											{
												// The 7-character RSS number at 0-based offset 27 is
												// searched for in the sorted stay list; a line
												// shorter than 34 characters throws here.
												iIndex = tTableauIdSejour.BinarySearch(sLigneLue.Substring(27, 7));
											}
											catch
											{
												// message d'erreur 
												bTraitementOK = false;
												bLigneOK = false;
												swLog.WriteLine("[ERREUR][Ligne n°" + iNbLues.ToString() + "][n° RSS non récupérable][" + sLigneLue  + "]");
												// This break leaves only the catch; the code then
												// reaches the iIndex test with the previous value of
												// iIndex.
												break;
											}

											// Si on a trouvé le n° séjour dans HOSP-PMSI
											if(iIndex >= 0)
											{
												sLigneAEcrire += tTableauIdAdm[iIndex];
											}
											else
											{
												swLog.WriteLine("[INFO][Ligne n°" + iNbLues.ToString() + "][n° RSS " +
													sLigneLue.Substring(27, 7) + " non déclaré dans HOSP-PMSI]");
												// A stay that is not found produces 20 spaces, the
												// width of an admission id, so the layout stays
												// aligned, and the line is still counted as OK.
												sLigneAEcrire += "                    ";
											}
										}
										else
										{
											// Si on a pas le fichier HOSPMSPMSI, on envoie des espaces pour les 20 caractères
											sLigneAEcrire += "                    ";
										}
										break;

									case "3" : // Transfo ZoneActe
										string sLigneGetZoneActe = "";
										iRetourFonction = iGetZoneActe(sLigneLue, out sLigneGetZoneActe);
										if(iRetourFonction == 0)
										{
											sLigneAEcrire += sLigneGetZoneActe;
										}
										else
										{
											swLog.WriteLine("[ERREUR][Ligne n°" + iNbLues.ToString() + "][Zone d'acte][" + sLigneLue  + "]");
											bLigneOK = false;
											bTraitementOK = false;
										}
										break;

									case "4" : // Transfo PERIODE PERIODE PERIODE
										// Writes start day/month, year, end day/month and year,
										// giving 16 characters with the defaults.
										sLigneAEcrire = sLigneAEcrire + sDebutPeriode + sAnnee + sFinPeriode + sAnnee; 										
										break;
								}
							}
						}
						if(bLigneOK)
						{
							iNbOK++;
							if(!bLigneNonAEcrire)	// On met la ligne dans fichier sortie si ce n'est pas des lignes d'acte
							{
								sw.WriteLine(sLigneAEcrire);
							}
						}
						else
						{
							iNbKO++;
						}
					}
				}
			}
			catch
			{
				// Any unexpected exception ends the whole run with false, and everything written
				// before it stays in the output file.
				sr.Close();
				sw.Close();
				swLog.Close();
				return false;
			}
			sr.Close();
			sw.Close();
			swLog.Close();
			if(bTraitementOK)
			{
				return true;
			}
			return false;
		}

		// *************************
		// Fonction de récupération du nom du format en lecture du fichier XML
		// IN : string sFichierFormat : fichier XML à lire
		// RET : Le nom du format, "Fichier corrompu" s'il y a une exception
		
		public string sGetLibelleTransformation(string sFichierFormat)
		{
			// Only the first "format" element is read; if there is none, the same text as for an
			// XML error is returned.
			XmlTextReader xmlTxtReader = new XmlTextReader(sFichierFormat);
			xmlTxtReader.XmlResolver = null;
			string sTypeTransfo = "";
			// On cherche le premier noeud "format" et on récupère son attribut libelle
			// car il est unique
			try
			{
				while(xmlTxtReader.Read())
				{
					if(xmlTxtReader.Name == "format" && xmlTxtReader.NodeType == XmlNodeType.Element)
					{
						sTypeTransfo = xmlTxtReader.GetAttribute("libelle");
						xmlTxtReader.Close();
						return sTypeTransfo;
					}
				}
			}
			catch(Exception e)
			{
				xmlTxtReader.Close();
				return "Fichier corrompu";
			}
			xmlTxtReader.Close();
			return "Fichier corrompu";
		}
	}
}
