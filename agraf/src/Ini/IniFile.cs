using System.Runtime.InteropServices;
using System.Text;

namespace Ini
{
	/// <summary>
	/// Gère les fichiers .INI
	/// </summary>
	public class IniFile
	{
		/// <summary>
		/// Full path of the INI file. Every read and write goes to this file, and it is not checked
		/// for existence here.
		/// </summary>
		public string path;
		
		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath); 
		
		public IniFile(string INIPath)
		{
			path = INIPath;
		}
		
		/// <summary>
		/// Ecrit une valeur dans un fichier INI
		/// </summary>
		/// <param name="Section">Section de la clé</param>
		/// <param name="Key">Nom de la clé à écrire</param>
		/// <param name="Value">Valeur à écrire</param>
		public void IniWriteValue(string Section, string Key, string Value)
		{
			WritePrivateProfileString(Section, Key, Value, this.path);
		}
		
		/// <summary>
		/// Lit la valeur d'une clé sur un fichier INI
		/// </summary>
		/// <param name="Section">Section de la clé</param>
		/// <param name="Key">Clé à lire</param>
		/// <returns>Chaîne de caractère égale à la valeur de la clé</returns>
		public string IniReadValue(string Section, string Key)
		{
			// The buffer holds 255 characters, so longer values come back truncated. A missing key
			// or section returns the empty default passed below.
			StringBuilder temp = new StringBuilder(255);
			GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
			return temp.ToString();
		}
	}
}
