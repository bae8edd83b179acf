namespace sage_etaxfree
{
	using System.IO;
	using csharp_etaxfree;
	using csharp_etaxfree.Objects;
	using S50cBO22;
	using sage_etaxfree.SQL;
	using SmartFramework.Sage50c;

	/// <summary>Issues, prints and cancels tax-free documents at the tax-free service.</summary>
	public class Provider
	{
		readonly SmartApp smartApp;
		readonly TaxFreeClient client;

		public Provider(SmartApp smartApp)
		{
			this.smartApp = smartApp;
			client = new TaxFreeClient(Path.Combine(smartApp.EnginePath, "etaxfree"));
		}

		/// <summary>Issues the tax-free document of a sale, records it and prints it.</summary>
		public void New(ItemTransaction transaction, Buyer buyer)
		{
			var documentDate = transaction.CreateDate.ToString("yyyy-MM-dd");
			var documentString = transaction.TransDocument + " " + transaction.TransSerial + "/" + transaction.TransDocNumber;
			var number = client.Issue(buyer, documentString, transaction.TotalGrossAmount);
			new SQLTaxFree(smartApp).Insert(transaction.TransDocument, transaction.TransSerial, transaction.TransDocNumber.ToString(), number);
			new SQLTaxFreeLog(smartApp).Insert(documentDate, number, documentString);
			Print(documentDate, number, documentString);
		}

		public void Print(string documentDate, string documentNumber, string documentString)
		{
			smartApp.Logger.Info("Tax-free form printed to " + client.Print(documentNumber, documentDate, documentString));
		}

		/// <summary>Cancels a tax-free document at the service; type is 'D' for a voided sale, 'R' for a credited one.</summary>
		public void Void(string providerTFID, char type, string document, string serial, string number, double amount = 0)
		{
			client.Cancel(providerTFID, type, amount);
			smartApp.Logger.Info("Tax-free document " + providerTFID + " of " + document + " " + serial + "/" + number + " cancelled (" + type + ")");
		}
	}
}
