/*
 * Runs CFichComp under csUnit against a Jet database and fixed files. Each test calls
 * Creer_RSS_Admin, then tt_MED or tt_DMI, with format files and a shared working directory.
 */
namespace QUATEVIA.API.PP.MCO.LIBTTFICPAT.Test 
{
	[csUnit.TestFixtureAttribute]
	public class Test
	{
		/// <summary>
		/// Replaced in SetUp before each test, so no instance carries over between tests.
		/// </summary>
		private QUATEVIA.API.PP.GENRSA.CFichComp _ToTest=null;
		
		public Test()
		{

		}
		[csUnit.SetUpAttribute]
		public void SetUp()
		{
			// Selects the Jet 4.0 OLE DB provider for an Access .mdb file.
			_ToTest = new QUATEVIA.API.PP.GENRSA.CFichComp("Provider = Microsoft.Jet.OLEDB.4.0;Data Source=F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\tests\\genrsa.mdb");
		}

		[csUnit.TearDownAttribute]
		public void TearDown()
		{
			_ToTest=null;
		}
		/// <summary>
		/// Skipped by the runner; differs from Test2_MED only in its tt_MED input file.
		/// </summary>
		[csUnit.Ignore("Ignoré au profit de Test2")]
		[csUnit.TestAttribute]
		public void Test1_MED() 
		{
			_ToTest.Creer_RSS_Admin("F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\tests\\tra_test1.txt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\fmt\\norss_noadm.fmt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\wks");
			_ToTest.tt_MED("000000001",
				"2007","12",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\tests\\med_test1.txt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\fmt\\med_pat.fmt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\wks");
		}
		/// <summary>
		/// Passes unless a call throws, since nothing is asserted.
		/// </summary>
		[csUnit.TestAttribute]
		public void Test2_MED() 
		{
			_ToTest.Creer_RSS_Admin("F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\tests\\tra_test1.txt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\fmt\\norss_noadm.fmt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\wks");
			_ToTest.tt_MED("000000001",
				"2007","12",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\tests\\med_test2.txt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\fmt\\med_pat.fmt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\wks");
		}

		/// <summary>
		/// Without TestAttribute, csUnit does not run this method.
		/// </summary>
		public void Test1_DMI() 
		{
			_ToTest.Creer_RSS_Admin("F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\tests\\tra_test1.txt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\fmt\\norss_noadm.fmt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\wks");
			_ToTest.tt_DMI("000000001",
				"2007","12",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\tests\\dmi_test1.txt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\fmt\\dmi_pat.fmt",
				"F:\\TRAVAIL\\MCO\\2007\\M9\\libttficpat\\wks");
		}

	}
}
