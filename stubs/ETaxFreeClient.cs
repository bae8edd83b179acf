// Stand-in for csharp_etaxfree, the tax-free service's client library, with the service behind it: it issues,
// cancels and prints tax-free documents in a folder of its own, one record file per tax-free number.
// Printing writes the form to a file beside the record: the printer's stand-in.
namespace csharp_etaxfree.Objects
{
	using System;

	public class IdentityDoc
	{
		public string Type, Number, CountryCode;
	}

	public class Buyer
	{
		public string TaxRegistrationNumber, ResidenceCountryCode;
		public DateTime BirthDate;
		public IdentityDoc IdentityDoc;
	}
}

namespace csharp_etaxfree.Objects.BuyerExtensions
{
	public static class BuyerExtensions
	{
		/// <summary>The buyer as the tax-free record holds it.</summary>
		public static string ToRecord(this Buyer buyer) => "Buyer: " + buyer.TaxRegistrationNumber + ", resident in " + buyer.ResidenceCountryCode + ", born " + buyer.BirthDate.ToString("yyyy-MM-dd")
			+ ", " + buyer.IdentityDoc?.Type + " " + buyer.IdentityDoc?.Number + " (" + buyer.IdentityDoc?.CountryCode + ")";
	}
}

namespace csharp_etaxfree
{
	using System;
	using System.Globalization;
	using System.IO;
	using csharp_etaxfree.Objects;
	using csharp_etaxfree.Objects.BuyerExtensions;

	public class TaxFreeClient
	{
		readonly string folder;

		public TaxFreeClient(string folder)
		{
			Directory.CreateDirectory(this.folder = folder);
		}

		/// <summary>Issues a tax-free document and returns its new number.</summary>
		public string Issue(Buyer buyer, string document, double amount)
		{
			var number = "TF" + (Directory.GetFiles(folder, "*.tf").Length + 1).ToString("D6");
			File.WriteAllText(Path.Combine(folder, number + ".tf"), "Document: " + document + "\nAmount: " + Amount(amount) + "\n" + buyer.ToRecord() + "\n");
			return number;
		}

		/// <summary>Cancels an issued document; type tells why (the caller's code).</summary>
		public void Cancel(string number, char type, double amount) => File.AppendAllText(Record(number), "Cancelled: " + type + " " + Amount(amount) + "\n");

		/// <summary>Prints the form of an issued document and returns the printed file.</summary>
		public string Print(string number, string documentDate, string documentString)
		{
			var form = Path.Combine(folder, number + ".form.txt");
			File.WriteAllText(form, "TAX-FREE FORM " + number + "\nDate: " + documentDate + "\nSale: " + documentString + "\n" + File.ReadAllText(Record(number)));
			return form;
		}

		string Record(string number)
		{
			var record = Path.Combine(folder, number + ".tf");
			if (!File.Exists(record))
			{
				throw new InvalidOperationException("The tax-free service refused: " + number + " was never issued");
			}
			return record;
		}

		static string Amount(double amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);
	}
}
