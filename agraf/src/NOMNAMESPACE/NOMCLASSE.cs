/*
 * Declares a public class with only an empty parameterless constructor.
 */
namespace NOMNAMESPACE
{
	public class NOMCLASSE
	{
		public NOMCLASSE()
		{

		}
	}
}
