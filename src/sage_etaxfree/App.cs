namespace sage_etaxfree
{
	using S50cBL22;
	using SmartFramework.Sage50c;

	/// <summary>The add-in's application: its settings, its tax-free provider and its tables.</summary>
	public class App
	{
		public static Objects.Settings Settings;
		public static Provider Provider;
		public static BSOItemTransaction _transactionManager;

		readonly SmartApp smartApp;

		public App(SmartApp smartApp)
		{
			this.smartApp = smartApp;
		}

		/// <summary>Loads the saved settings, or the defaults, and creates the add-in's tables where missing.</summary>
		public App Initialize()
		{
			Settings = smartApp.Settings.GetLocalSettings<Objects.Settings>() ?? new Objects.Settings();
			new SQL.SQLTaxFree(smartApp).Create();
			new SQL.SQLTaxFreeLog(smartApp).Create();
			return this;
		}

		public void ProviderRegister()
		{
			Provider = new Provider(smartApp);
		}
	}
}
