// Stand-in for SmartFramework, the maker's framework, which is not served: only the members the add-in
// calls, over the host's stand-in data, a settings file and a SQLite company database in the engine folder.
// The licence server is not rebuilt: IsValidLicense always refuses. The portal is another program: Show logs.
namespace SmartFramework.Sage50c
{
	using System;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using Mono.Data.Sqlite;
	using S50cDL22;
	using S50cSys22;
	using SmartFramework.Core;
	using SmartFramework.Sage50c.Controllers;
	using VBA;

	public class SmartApp
	{
		public List<string> DirectoriesAssemblyResolve = new List<string> { @"%PATH_ASSEMBLY_ROOT%SmartFramework" };
		public bool displayErrors = true;
		public string _appName = "SmartETaxFree";
		public bool IsInitialized;
		public string EnginePath, PortalPath;
		public SmartEngine Engine;
		public SmartSettings Settings;
		public Logger Logger = new Logger();
		public SageControllers SageControllers = new SageControllers();

		/// <summary>Loads an assembly the runtime can't find from the first probe folder that holds it.</summary>
		public Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			var file = new AssemblyName(args.Name).Name + ".dll";
			var path = DirectoriesAssemblyResolve.Select(folder => Path.Combine(folder, file)).FirstOrDefault(File.Exists);
			return path == null ? null : Assembly.LoadFrom(path);
		}

		public void Init(string enginePath, string portalPath, string version)
		{
			Directory.CreateDirectory(enginePath);
			EnginePath = enginePath;
			PortalPath = portalPath;
			Engine = new SmartEngine(this);
			Settings = new SmartSettings(enginePath);
			IsInitialized = true;
			Logger.Info("SmartFramework initialised for version " + version + ", engine in " + enginePath);
		}

		public bool IsValidLicense
		{
			get
			{
				Logger.Warn("Licence refused: the licence server's stand-in refuses every licence");
				return false;
			}
		}

		/// <summary>An open connection to the company database; the caller disposes it.</summary>
		public DbConnection OpenCompanyConnection()
		{
			var connection = new SqliteConnection("Data Source=" + Path.Combine(EnginePath, "company.db"));
			connection.Open();
			return connection;
		}
	}

	public class SmartEngine
	{
		readonly SmartApp smartApp;
		public CoreGlobalSettings CoreGlobalSettings = new CoreGlobalSettings();
		public DSOCache DSOCache = new DSOCache();
		public SystemSettings SystemSettings = new SystemSettings();

		public SmartEngine(SmartApp smartApp)
		{
			this.smartApp = smartApp;
		}

		public void Show() => smartApp.Logger.Info("Portal shown: " + smartApp.PortalPath + " (another program, not started here)");
	}

	public class CoreGlobalSettings
	{
		public VbMsgBoxResult MsgBoxFrontOffice(string text, VbMsgBoxStyle style, string caption) => (VbMsgBoxResult)MessageBox.Show(text, caption, (MessageBoxButtons)style);
	}

	/// <summary>Local settings: one XML file per settings type in the engine folder.</summary>
	public class SmartSettings
	{
		readonly string folder;

		public SmartSettings(string folder)
		{
			this.folder = folder;
		}

		string FileOf<T>() => Path.Combine(folder, typeof(T).FullName + ".xml");

		public void SetLocalSetttings<T>(T settings)
		{
			using (var stream = File.Create(FileOf<T>()))
			{
				new XmlSerializer(typeof(T)).Serialize(stream, settings);
			}
		}

		/// <summary>The saved settings, or null when none were saved.</summary>
		public T GetLocalSettings<T>() where T : class
		{
			if (!File.Exists(FileOf<T>()))
			{
				return null;
			}
			using (var stream = File.OpenRead(FileOf<T>()))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
			}
		}
	}

	public class SageControllers
	{
		public CustomerController Customer = new CustomerController();
	}
}

namespace SmartFramework.Sage50c.Controllers
{
	using System.Net;
	using S50cDL22;
	using SmartFramework.Core.Utilities;

	public class CustomerController
	{
		/// <summary>Writes the customer back to the company's data.</summary>
		public SmartResponse Patch(S50cBO22.Customer customer, bool validate, bool notify)
		{
			CompanyData.Customers[customer.CustomerID] = customer;
			return new SmartResponse { Status = HttpStatusCode.OK, Data = customer };
		}
	}

	/// <summary>The framework's own POS functions can't be had here: the function asked for is logged.</summary>
	public class FuncPOS
	{
		readonly SmartApp smartApp;

		public FuncPOS(SmartApp smartApp)
		{
			this.smartApp = smartApp;
		}

		public void OnFuncPOS(string function) => smartApp.Logger.Info("FuncPOS stand-in: POS function '" + function + "' is not available here");
	}
}

namespace SmartFramework.Sage50c.Helpers
{
	using System.Net;
	using S50cBO22;
	using S50cDL22;
	using SmartFramework.Core.Utilities;

	public class CustomerHelper
	{
		public CustomerHelper(SmartApp smartApp)
		{
		}

		/// <summary>The stored customer with the model's id, created from the model when there is none.</summary>
		public SmartResponse GetOrCreateCustomer(SmartFramework.Core.Models.Customer model, bool validate, bool notify, bool create)
		{
			if (!CompanyData.Customers.TryGetValue(model.CustomerID, out var customer))
			{
				CompanyData.Customers[model.CustomerID] = customer = new CustomerClass { CustomerID = model.CustomerID, TenderID = model.TenderID };
			}
			return new SmartResponse { Status = HttpStatusCode.OK, Data = customer };
		}
	}
}

namespace SmartFramework.Core
{
	using System;

	/// <summary>Log lines on the console.</summary>
	public class Logger
	{
		public void Info(string text) => Console.WriteLine("INFO  " + text);

		public void Warn(string text) => Console.WriteLine("WARN  " + text);

		public void Error(Exception ex, string text) => Console.WriteLine("ERROR " + text + Environment.NewLine + ex);
	}
}

namespace SmartFramework.Core.Localization
{
	public static class Global
	{
		public const string WarningSmartETaxFreeVersion21_4_17 = "Version 21.4.17 of the tax-free add-in is installed: please update it before issuing tax-free documents.";
	}
}

namespace SmartFramework.Core.Models
{
	public class Customer
	{
		public double CustomerID;
		public string OrganizationName, FederalTaxId, CountryID, CarrierID;
		public int EntityFiscalStatusID, SalesmanId, ZoneID, PaymentID, TenderID;
		public Enums.Enums.CustomerLimitType LimitType;
	}
}

namespace SmartFramework.Core.Enums
{
	public class Enums
	{
		public enum CustomerLimitType
		{
			NONE
		}
	}
}

namespace SmartFramework.Core.Utilities
{
	using System.Net;

	public class SmartResponse
	{
		public HttpStatusCode Status;
		public object Data;
	}
}
