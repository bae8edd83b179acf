namespace sage_etaxfree_50c
{
	using System;
	using System.IO;

	public static class Constants
	{
		/// <summary>Entity id, in lower case, that the host passes for the invoice window.</summary>
		public const string InvoiceEntity = "invoice";

		/// <summary>Entity id, in lower case, that the host passes for the credit-note window.</summary>
		public const string CreditEntity = "creditnote";

		/// <summary>The framework's engine and portal folders, beside the add-in.</summary>
		public static readonly string PATH_ENGINE = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartFramework", "Engine");
		public static readonly string PATH_PORTAL = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartFramework", "Portal");
	}
}
