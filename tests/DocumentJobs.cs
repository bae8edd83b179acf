/*
 * Tests the add-in's document work through the host's window events: which entities receive
 * handlers, how voiding an invoice or validating a credit note cancels tax-free documents, and how
 * the etaxfree dialog issues, records and regroups a sale. Tests issue documents through
 * App.Provider and read results back from the TaxFree tables, the service's record files and
 * CompanyData. Launch sets the settings, fills a two-line sale and answers the dialog before
 * raising the menu tag and validating.
 */
namespace tests
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Windows.Forms;
	using csharp_etaxfree.Objects;
	using S50cBL22;
	using S50cBO22;
	using S50cDL22;
	using sage_etaxfree;
	using sage_etaxfree.Forms;
	using sage_etaxfree.SQL;
	using sage_etaxfree.Struct;
	using sage_etaxfree_50c;
	using Xunit;

	/// <summary>
	/// xUnit builds a new instance for each test, so the constructor resets CompanyData's static
	/// tables before every test.
	/// </summary>
	public class DocumentJobs : HostTest
	{
		public DocumentJobs()
		{
			// FT documents keep the default nature, IDNATTRNF, while NC documents get the credit
			// nature that the credit-note test saves under.
			CompanyData.Documents = new Dictionary<string, Document> { ["FT"] = new Document(), ["NC"] = new Document { Nature = { NatureID = TransactionNatureEnum.IDNATTRNC } } };
			// Group 2 is the group Launch gives eligible lines through TM05, and group 3 is the
			// service item's, so both start at a zero rate.
			CompanyData.TaxRates = new Dictionary<short, double> { [1] = 0.23, [2] = 0, [3] = 0 };
			CompanyData.Items = new Dictionary<string, Item> { ["SRV"] = new Item { ItemID = "SRV", Description = "Tax-free service", TaxableGroupID = 3 } };
			// Customer 7 starts with tender 1 so the issuing test can see it become the sale's
			// tender, 3.
			CompanyData.Customers = new Dictionary<double, Customer> { [7] = new CustomerClass { CustomerID = 7, TenderID = 1 } };
		}

		[Fact]
		public void EntitiesGetOneHandlerEachWhileTheConfigIsValid()
		{
			var extender = new Extender();
			var invoice = new ExtenderEvents();
			var invoiceAgain = new ExtenderEvents();
			var credit = new ExtenderEvents();
			var other = new ExtenderEvents();
			// "Invoice" differs from Constants.InvoiceEntity only in case, and the Same assertion
			// below shows both ids share one handler object.
			extender.SetExtenderEventHandler("Invoice", invoice);
			extender.SetExtenderEventHandler(Constants.InvoiceEntity, invoiceAgain);
			extender.SetExtenderEventHandler(Constants.CreditEntity, credit);
			// An entity other than the invoice or credit note gets no handlers.
			extender.SetExtenderEventHandler("customer", other);
			Assert.Same(invoice.OnSave.Target, invoiceAgain.OnValidating.Target);
			Assert.NotSame(invoice.OnSave.Target, credit.OnSave.Target);
			Assert.Null(other.OnSave);

			// With ValidConfig false, no handler is attached, even for an entity that got one
			// before.
			extender.ValidConfig = false;
			var refused = new ExtenderEvents();
			extender.SetExtenderEventHandler(Constants.CreditEntity, refused);
			Assert.Null(refused.OnSave);
		}

		[Fact]
		public void VoidingAnInvoiceCancelsItsTaxFreeDocument()
		{
			App.Provider.New(Sale("FT", 1), new Buyer());
			var events = Document(new BSOItemTransaction());
			var sale = Sale("FT", 1);
			sale.VoidMotive = "Wrong buyer";
			// The voided sale is validated twice, with false and then true, yet the record must
			// hold exactly one D cancellation of 100.00.
			Validate(events, sale, false);
			Validate(events, sale, true);
			Validate(events, Sale("FT", 2), true);

			Assert.Single(Record("TF000001").Split('\n'), line => line == "Cancelled: D 100.00");
			// Exist counts only rows with Voided = 0, so false means the row New inserted for FT
			// A/1 was flagged.
			Assert.False(new SQLTaxFree(Extender.SmartApp).Exist("FT", "A", "1"));
		}

		[Fact]
		public void CreditNotesCancelTheirOriginsTaxFreeDocuments()
		{
			App.Provider.New(Sale("FT", 1), new Buyer());
			App.Provider.New(Sale("FT", 2), new Buyer());
			App.Provider.New(Sale("FT", 3), new Buyer());
			var events = Document(new BSOItemTransaction());
			var fromLines = Sale("NC", 1);
			// The ids are separated by ';', each in the "DOCUMENT SERIAL/NUMBER" form that
			// TransactionID.FromString reads.
			fromLines.Details.OriginTransactionList = "FT A/1;FT A/3";
			Validate(events, fromLines, false);
			var fromHeader = Sale("NC", 2);
			// The origin can also come from the header: here FT A/2 comes through OriginatingON.
			fromHeader.OriginatingON = "FT A/2";
			Validate(events, fromHeader, false);

			// All three origins, from the lines and from the header, are cancelled as credited
			// ('R') with an amount of 0.00.
			Assert.All(new[] { "TF000001", "TF000002", "TF000003" }, number => Assert.Contains("Cancelled: R 0.00", Record(number)));
			Assert.False(new SQLTaxFree(Extender.SmartApp).Exist("FT", "A", "2"));
		}

		/// <summary>Opens a sale of two lines, ticks the first as eligible in the etaxfree dialog, and validates it.</summary>
		ItemTransaction Launch(ExtenderEvents events, DialogResult result, int choice, int type)
		{
			// TITM names the SRV item from the constructor, and TM05 "2" moves eligible lines into
			// the zero-rate group.
			App.Settings = new sage_etaxfree.Objects.Settings { TransactionChoice = choice, TransactionType = type, TITM = "SRV", TM05 = "2" };
			var sale = Sale("FT", 5);
			sale.PartyID = 7;
			sale.Tender.TenderID = 3;
			sale.Details.Add(new ItemTransactionDetail { LineItemID = 1, ItemID = "A", Quantity = 2, UnitPrice = 10, TaxableGroupID = 1 });
			sale.Details.Add(new ItemTransactionDetail { LineItemID = 2, ItemID = "B", Quantity = 1, UnitPrice = 5, TaxableGroupID = 1 });
			events.OnLoad(null, new ExtenderEventArgs { data = sale });
			App._transactionManager.Calculate(true, true);
			Answer<ETaxFree>(result, (form, grid) =>
			{
				var buyer = (FormValues)grid.SelectedObject;
				buyer.ResidenceCountryCode = "AO";
				buyer.Number = "P123";
				form.Controls.OfType<CheckedListBox>().Single().SetItemChecked(0, true);
			});
			Menu(events, "etaxfree");
			Validate(events, sale, false);
			return sale;
		}

		[Fact]
		public void IssuingRegistersPrintsAndPatchesTheCustomer()
		{
			var events = Document(new BSOItemTransaction());
			Launch(events, DialogResult.OK, 0, 0);
			// The tax-free row, log entry and printed form are checked only after OnSave.
			events.OnSave(null, new ExtenderEventArgs());

			Assert.True(new SQLTaxFree(Extender.SmartApp).Exist("FT", "A", "5"));
			string date = null, number = null, document = null;
			new SQLTaxFreeLog(Extender.SmartApp).Get(ref date, ref number, ref document);
			// Issue numbers from the count of .tf files in the folder plus one, so TF000001 marks
			// the first issued there.
			Assert.Equal("TF000001", number);
			// ToRecord writes "resident in " followed by the residence code and then ", born", so
			// this shows the dialog's AO reached the printed form.
			Assert.Contains("AO, born", File.ReadAllText(ServiceFile("TF000001.form.txt")));
			Assert.Equal(3, CompanyData.Customers[7].TenderID);
		}

		[Fact]
		public void RegroupingFollowsTheSettings()
		{
			var regrouped = Launch(Document(new BSOItemTransaction()), DialogResult.OK, 0, 0);
			// Choice 0 drops B, the unticked line, and type 0 adds one SRV line.
			Assert.Equal(new[] { "A", "SRV" }, regrouped.Details.Select(line => line.ItemID));
			Assert.Equal(2, regrouped.Details[0].TaxableGroupID);
			Assert.Equal(20, regrouped.TotalTransactionAmount);

			// The service line starts at the eligible gross, 20, and takes the gap: 25 before, 20 + 6.15 + 25 after.
			CompanyData.TaxRates[3] = 0.25;
			var eligibleOnly = Launch(Document(new BSOItemTransaction()), DialogResult.OK, 1, 0);
			Assert.Equal(new[] { "A", "B", "SRV" }, eligibleOnly.Details.Select(line => line.ItemID));
			// Under choice 1, the unticked B stays and keeps its own group 1.
			Assert.Equal(1, eligibleOnly.Details[1].TaxableGroupID);
			Assert.Equal(20 - 26.15, eligibleOnly.Details[2].UnitPrice, 2);

			// With type 1 no service line is added, and choice 1 removes nothing.
			Assert.Equal(2, Launch(Document(new BSOItemTransaction()), DialogResult.OK, 1, 1).Details.Count);
			// Cancelling the dialog leaves both lines, even with settings that would remove one.
			Assert.Equal(2, Launch(Document(new BSOItemTransaction()), DialogResult.Cancel, 0, 0).Details.Count);
		}
	}
}
