/*
 * Wraps four native routines, one per class, each behind a public method that passes its file and
 * folder strings as ANSI C strings. Steps 1 and 2 hand back the native integer code unchanged.
 * Steps 3 and 4 reduce it to a bool that is true only when the native routine returns 0.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

public class CEtape1 
{
	[DllImport("leclc.dll",CallingConvention=CallingConvention.Cdecl)]
	static extern int leclc([MarshalAs(UnmanagedType.LPStr)] string drep,
		[MarshalAs(UnmanagedType.LPStr)] string ficfacture,
		[MarshalAs(UnmanagedType.LPStr)] string ficfacttemp,
		[MarshalAs(UnmanagedType.LPStr)] string letter);

	public int lance_etape1 (string drep, string ficfacture,
		string ficfacttemp, string letter)
		{
		return leclc (drep, ficfacture, ficfacttemp, letter);
		}
}

public class CEtape2
	{
	/// <summary>
	/// This import is declared StdCall while the other three are Cdecl, and the declaration must
	/// match how merge.dll exports the function.
	/// </summary>
	[DllImport("merge.dll",CallingConvention=CallingConvention.StdCall)]
	static extern int merge ([MarshalAs(UnmanagedType.LPStr)] string drep,
		[MarshalAs(UnmanagedType.LPStr)] string ficrsaptemp, 
		[MarshalAs(UnmanagedType.LPStr)] string ficfacttemp, 
		[MarshalAs(UnmanagedType.LPStr)] string ficrsa,
		[MarshalAs(UnmanagedType.LPStr)] string ficfact);

	public int lance_etape2 (string drep, string ficrsaptemp, 
		string ficfacttemp, string ficrsa, string ficfact)
		{
		return merge (drep, ficrsaptemp, ficfacttemp, ficrsa, ficfact);
		}
	}

public class CEtape3
	{
	[DllImport("merge2.dll",CallingConvention=CallingConvention.Cdecl)]
	static extern int merge2 ([MarshalAs(UnmanagedType.LPStr)] string drep,
		[MarshalAs(UnmanagedType.LPStr)] string ficrsfatemp, 
		[MarshalAs(UnmanagedType.LPStr)] string ficrsfa);

	public bool lance_etape3 (string drep, string ficrsfatemp, string ficrsfa){
		// Any non-zero native code, negative or positive, becomes false, so the caller loses the
		// specific error value.
		return merge2 (drep, ficrsfatemp, ficrsfa) == 0;
		}
	}

public class CEtape4
	{
	[DllImport("merge2b.dll",CallingConvention=CallingConvention.Cdecl)]
	static extern int merge2b ([MarshalAs(UnmanagedType.LPStr)] string drep,
		[MarshalAs(UnmanagedType.LPStr)] string ficlsterrfact, 
		[MarshalAs(UnmanagedType.LPStr)] string ficlstfact);

	public bool lance_etape4 (string drep, string ficlsterrfact, string ficlstfact){
		return merge2b (drep, ficlsterrfact, ficlstfact) == 0;
		}
	}
