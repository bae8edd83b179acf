namespace sage_etaxfree.SQL
{
	using SmartFramework.Sage50c;

	/// <summary>One row per issued tax-free document: the sale's date, the tax-free number and the sale's document string.</summary>
	public class SQLTaxFreeLog : SQL
	{
		public SQLTaxFreeLog(SmartApp smartApp) : base(smartApp)
		{
		}

		internal void Create() => Execute("CREATE TABLE IF NOT EXISTS TaxFreeLog (ID INTEGER PRIMARY KEY AUTOINCREMENT, DocumentDate TEXT, TaxFreeNumber TEXT, DocumentString TEXT)");

		public void Insert(string documentDate, string documentNumber, string documentString) => Execute("INSERT INTO TaxFreeLog (DocumentDate, TaxFreeNumber, DocumentString) VALUES (@p0, @p1, @p2)", documentDate, documentNumber, documentString);

		/// <summary>The newest row; the values stay as they were when there is none.</summary>
		public void Get(ref string documentDate, ref string documentNumber, ref string documentString)
		{
			var row = Run(command =>
			{
				using (var reader = command.ExecuteReader())
				{
					return reader.Read() ? new[] { reader.GetString(0), reader.GetString(1), reader.GetString(2) } : null;
				}
			}, "SELECT DocumentDate, TaxFreeNumber, DocumentString FROM TaxFreeLog ORDER BY ID DESC LIMIT 1");
			if (row != null)
			{
				documentDate = row[0];
				documentNumber = row[1];
				documentString = row[2];
			}
		}
	}
}
