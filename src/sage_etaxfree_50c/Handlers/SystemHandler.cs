/*
 * Handles the host's system-level events. OnInitialize registers a provider through a new App
 * wrapped around the shared SmartApp. Menu-item events are passed to a new TransactionHandler.
 */
namespace sage_etaxfree_50c.Handlers
{
	using global::SmartFramework.Core;
	using global::SmartFramework.Sage50c;
	using S50cBL22;
	using VBA;

	public class SystemHandler
	{
		public void OnInitialize(object sender, object e)
		{
			new sage_etaxfree.App(Extender.SmartApp).ProviderRegister();
		}

		static IChildWindow generalChildWindow;
		public static IChildWindow GeneralChildWindow
		{
			get
			{
				return generalChildWindow;
			}
		}

		static IWorkspaceWindow generalWorkspaceWindow;
		public static IWorkspaceWindow GeneralWorkspaceWindow
		{
			get
			{
				return generalWorkspaceWindow;
			}
		}

		static IDialogWindow generalDialogWindow;
		public static IDialogWindow GeneralDialogWindow
		{
			get
			{
				return generalDialogWindow;
			}
		}

		private ExtenderSystemEvents eventHandler;

		private void OnMenuItem(object entityObject, ExtenderEventArgs e)
		{
			// A new handler is made for each click, so no state carries over from the invoice or
			// credit-note handlers.
			new TransactionHandler().OnMenuItem(entityObject, e);
		}

		/// <summary>
		/// Extender calls this once, after SmartApp has initialized; the source is kept in a field.
		/// </summary>
		internal void SetEventHandler(ExtenderSystemEvents eventHandler)
		{
			this.eventHandler = eventHandler;
			eventHandler.OnInitialize += OnInitialize;
			eventHandler.OnMenuItem += OnMenuItem;
		}
	}
}
