/*
 * Tests the add-in's system events through HostTest, which clears the engine folder and provider
 * and captures console output in Log before each test. Each test sends menu tags, then checks the
 * log, the settings reloaded by a new App, or files in the service folder.
 */
namespace tests
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using csharp_etaxfree.Objects;
	using S50cBL22;
	using sage_etaxfree;
	using sage_etaxfree_50c;
	using Xunit;

	public class SystemJobs : HostTest
	{
		[Fact]
		public void StartRefusesTheLicenceAndKeepsOneSystemHandler()
		{
			Assert.Contains("SmartFramework initialised", Log.ToString());
			Assert.Contains("Licence refused", Log.ToString());
			Assert.Contains("Portal shown", Log.ToString());
			// Registering again returns the first handler, so only one system handler exists.
			Assert.Same(SystemHandler, Extender.SetExtenderSystemEventHandler(System));
			var events = new ExtenderEvents();
			Extender.SetExtenderEventHandler(Constants.InvoiceEntity, events);
			// Because the licence was refused, document events get no load handler.
			Assert.Null(events.OnLoad);
		}

		[Fact]
		public void SettingsOkSavesAndCancelKeeps()
		{
			// Answer must be queued before Menu, since the dialog is modal and only idle
			// processing reaches it.
			Answer<sage_etaxfree.Forms.Settings>(DialogResult.OK, (form, grid) =>
			{
				var settings = (sage_etaxfree.Objects.Settings)grid.SelectedObject;
				settings.TransactionChoice = 1;
				settings.TITM = "SRV";
				settings.TM05 = "4";
			});
			Menu(System, "settings");
			Answer<sage_etaxfree.Forms.Settings>(DialogResult.Cancel, (form, grid) => ((sage_etaxfree.Objects.Settings)grid.SelectedObject).TITM = "OTHER");
			Menu(System, "settings");

			// A new App reloads the saved settings, so these checks show that OK saved and Cancel
			// changed nothing.
			new App(Extender.SmartApp).Initialize();
			Assert.Equal(1, App.Settings.TransactionChoice);
			Assert.Equal("SRV", App.Settings.TITM);
			Assert.Equal("4", App.Settings.TM05);
		}

		[Fact]
		public void ReprintPrintsTheNewestAndRefusesWhenNoneWasIssued()
		{
			Assert.Throws<InvalidOperationException>(() => Menu(System, "reprint"));

			App.Provider.New(Sale("FT", 1), new Buyer());
			App.Provider.New(Sale("FT", 2), new Buyer());
			var form = ServiceFile("TF000002.form.txt");
			// The reprint must rewrite this file, which shows it chose number 2, the newest.
			File.Delete(form);
			Menu(System, "reprint");
			Assert.Contains("Sale: FT A/2", File.ReadAllText(form));
		}

		[Fact]
		public void OtherTagsGoLowerCasedToThePosFunctions()
		{
			Menu(System, "Open_Drawer");
			// A blank tag produces the "No Tag" message instead of a POS call.
			Menu(System, " ");
			Assert.Contains("POS function 'open_drawer'", Log.ToString());
			Assert.Contains("No Tag, exiting", Log.ToString());
		}
	}
}
