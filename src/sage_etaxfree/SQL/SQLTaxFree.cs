/*
 * Records each issued tax-free document against the sale's document, serial and number. Void only
 * flags rows, and lookups skip flagged ones.
 */
namespace sage_etaxfree.SQL
{
	using System;
	using SmartFramework.Sage50c;

	/// <summary>One row per issued tax-free document: the sale, the provider's tax-free id, and whether it was voided.</summary>
	public class SQLTaxFree : SQL
	{
		/// <summary>
		/// Matches only active rows, so once Void has run, Exist gives false and GetProviderTFID
		/// gives null.
		/// </summary>
		const string ActiveRow = " WHERE TransDocument = @p0 AND TransSerial = @p1 AND TransDocNumber = @p2 AND Voided = 0";

		public SQLTaxFree(SmartApp smartApp) : base(smartApp)
		{
		}

		/// <summary>
		/// IF NOT EXISTS lets Initialize run on every start, and Voided defaulting to 0 makes
		/// inserted rows active.
		/// </summary>
		internal void Create() => Execute("CREATE TABLE IF NOT EXISTS TaxFree (TransDocument TEXT, TransSerial TEXT, TransDocNumber TEXT, ProviderTFID TEXT, Voided INTEGER NOT NULL DEFAULT 0)");

		public void Insert(string document, string serial, string number, string providerTFID) => Execute("INSERT INTO TaxFree (TransDocument, TransSerial, TransDocNumber, ProviderTFID) VALUES (@p0, @p1, @p2, @p3)", document, serial, number, providerTFID);

		public bool Exist(string document, string serial, string number) => Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TaxFree" + ActiveRow, document, serial, number)) > 0;

		public string GetProviderTFID(string document, string serial, string number) => (string)Scalar("SELECT ProviderTFID FROM TaxFree" + ActiveRow, document, serial, number);

		public void Void(string document, string serial, string number) => Execute("UPDATE TaxFree SET Voided = 1" + ActiveRow, document, serial, number);
	}
}
