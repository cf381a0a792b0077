using System;

namespace commun
{
	/// <summary>
	/// Exception personnelle.
	/// </summary>
	public class OException : Exception
	{
		/// <summary>
		/// Constructeur vide (héritage de l'exception).
		/// </summary>
		public OException()
		{}
		/// <summary>
		/// Constructeur héritage de l'exception avec le message passée en paramètre.
		/// </summary>
		/// <param name="message">Message de l'exception.</param>
		public OException(string message) : base(message) 
		{}
		/// <summary>
		/// Construteur en cascade à l'exception héritée.
		/// </summary>
		/// <param name="message">Message de l'exception.</param>
		/// <param name="inner">Exception en cours.</param>
		public OException(string message, Exception inner) : base(message, inner)
		{}
	}
}
