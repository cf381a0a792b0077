// Stand-in (remplaçant) du lanceur de csUnit : ce n'est pas le produit csUnit.
// Trie types et méthodes par jeton de métadonnées, c'est-à-dire dans l'ordre de déclaration.

using System;
using System.Collections;
using System.Reflection;

namespace csUnitRunner
{
	public class ComparateurJeton : IComparer
	{
		public int Compare(object x, object y)
		{
			return ((MemberInfo)x).MetadataToken.CompareTo(((MemberInfo)y).MetadataToken);
		}
	}
}
