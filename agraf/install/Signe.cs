// Outil de construction : écrit sys\agraf.sig, l'enregistrement d'intégrité de l'installation,
// avec la signature que le programme calcule lui-même (EtapTrait.CalcCtlVersion) au démarrage.
// Il tourne dans le dossier d'installation, avec la configuration d'agraf.exe.
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

public class Signe
{
	public static void Main()
	{
		configuration.OConfig OCnf = new configuration.OConfig(Application.ExecutablePath);
		ETAPESTT.EtapTrait OEtap = new ETAPESTT.EtapTrait();
		OEtap.OCnfCur = OCnf;
		string sNom = OCnf.RenvoiNomLogiciel().ToLower();
		StreamWriter swSig = new StreamWriter(OCnf.sDirSys + "\\" + sNom + ".sig", false, Encoding.Default);
		swSig.WriteLine("<" + sNom + " signature=\"" + OEtap.CalcCtlVersion() + "\"/>");
		swSig.Close();
	}
}
