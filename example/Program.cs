// The host's part and no more: loads the add-in by its ProgId as the ERP does, hands it the system events and
// the invoice and credit-note windows' events, raises the system OnInitialize, then the system menu once for
// each tag on the command line.
namespace example
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using S50cBL22;
	using sage_etaxfree_50c;

	static class Program
	{
		static void Main(string[] tags)
		{
			var type = Assembly.Load("sage-etaxfree-50c").GetTypes().First(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == "sage-etaxfree-50c");
			var extender = (ISageExtender)Activator.CreateInstance(type);
			extender.Initialize(string.Empty);
			var system = new ExtenderSystemEvents();
			Console.WriteLine("System handler returned: " + extender.SetExtenderSystemEventHandler(system));
			extender.SetExtenderEventHandler(Constants.InvoiceEntity, new ExtenderEvents());
			extender.SetExtenderEventHandler(Constants.CreditEntity, new ExtenderEvents());
			system.OnInitialize?.Invoke(null, new ExtenderEventArgs());
			foreach (var tag in tags)
			{
				try
				{
					system.OnMenuItem?.Invoke(null, new ExtenderEventArgs { data = tag });
				}
				catch (Exception ex)
				{
					Console.WriteLine("The host shows the error: " + ex.Message);
				}
			}
		}
	}
}
