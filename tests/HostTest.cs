[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Windows.Forms;
	using S50cBL22;
	using S50cBO22;
	using sage_etaxfree;
	using sage_etaxfree.Struct;
	using sage_etaxfree_50c;
	using sage_etaxfree_50c.Handlers;

	/// <summary>The host's part: a fresh engine folder, the add-in started and its provider registered.</summary>
	public abstract class HostTest
	{
		protected readonly Extender Extender = new Extender();
		protected readonly ExtenderSystemEvents System = new ExtenderSystemEvents();
		protected readonly StringWriter Log = new StringWriter();
		protected readonly object SystemHandler;

		protected HostTest()
		{
			if (Directory.Exists(Constants.PATH_ENGINE))
			{
				Directory.Delete(Constants.PATH_ENGINE, true);
			}
			App.Provider = null;
			Console.SetOut(Log);
			SystemHandler = Extender.SetExtenderSystemEventHandler(System);
			System.OnInitialize(null, new ExtenderEventArgs());
		}

		protected static void Menu(ExtenderSystemEvents events, string tag) => events.OnMenuItem(null, new ExtenderEventArgs { data = tag });

		/// <summary>Fills the next dialog of type T once it shows, then closes it with result.</summary>
		protected static void Answer<T>(DialogResult result, Action<T, PropertyGrid> fill) where T : Form
		{
			EventHandler idle = null;
			idle = (sender, e) =>
			{
				var form = Application.OpenForms.OfType<T>().FirstOrDefault();
				if (form != null)
				{
					Application.Idle -= idle;
					fill(form, form.Controls.OfType<PropertyGrid>().Single());
					form.DialogResult = result;
				}
			};
			Application.Idle += idle;
		}

		/// <summary>A document window's events with a handler attached as the Extender does, behind the licence check.</summary>
		protected static ExtenderEvents Document(BSOItemTransaction bso)
		{
			var events = new ExtenderEvents();
			new TransactionHandler().SetHeaderEventsHandler(events);
			events.OnInitialize(null, new ExtenderEventArgs { data = new ExtendedPropertyList { [Statics.STRING_ExtProps_refBSO] = bso } });
			events.OnNew(null, new ExtenderEventArgs());
			return events;
		}

		protected static void Validate(ExtenderEvents events, ItemTransaction transaction, bool voidDoc) =>
			events.OnValidating(null, new ExtenderEventArgs { data = new ExtendedPropertyList { ["Transaction"] = transaction, ["VoidDoc"] = voidDoc } });

		protected static ItemTransaction Sale(string document, double number) =>
			new ItemTransaction { TransDocument = document, TransSerial = "A", TransDocNumber = number, TotalGrossAmount = 100 };

		/// <summary>A file in the tax-free service stand-in's folder.</summary>
		protected static string ServiceFile(string name) => Path.Combine(Constants.PATH_ENGINE, "etaxfree", name);

		/// <summary>The tax-free service stand-in's record of a number.</summary>
		protected static string Record(string number) => File.ReadAllText(ServiceFile(number + ".tf"));
	}
}
