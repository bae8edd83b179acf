/*
 * Connects the add-in to the host through a COM-visible extender. The constructor points assembly
 * resolution at the current drive's root. SetExtenderSystemEventHandler sets up the shared
 * SmartApp once, runs the app's initialization and sets ValidConfig from the license.
 * SetExtenderEventHandler keeps one TransactionHandler for invoices and one for credit notes, and
 * attaches the header events to it. ValidConfig starts true, so entity handlers registered before
 * the system call are attached whatever the license state.
 */
namespace sage_etaxfree_50c
{
	using System;
	using System.Linq;
	using System.Runtime.InteropServices;
	using global::SmartFramework.Core;
	using global::SmartFramework.Sage50c;
	using S50cBL22;

	[ProgId("sage-etaxfree-50c")]
	public class Extender : ISageExtender, _ISageExtender
	{
		public Extender()
		{
			ValidConfig = true;
			// Replaces the placeholder with the root of the base directory, so with base "C:\App\"
			// the entry "%PATH_ASSEMBLY_ROOT%Libs" becomes "C:\Libs".
			SmartApp.DirectoriesAssemblyResolve = SmartApp.DirectoriesAssemblyResolve.Select(x => x.Replace(@"%PATH_ASSEMBLY_ROOT%", System.IO.Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory))).ToList();
			AppDomain.CurrentDomain.AssemblyResolve += SmartApp.CurrentDomain_AssemblyResolve;
		}

		/// <summary>
		/// Static, so every Extender instance shares it, and SystemHandler reaches it through
		/// Extender.SmartApp.
		/// </summary>
		public static SmartApp SmartApp = new SmartApp();

		public string Initialize(string applicationKey)
		{
			return string.Empty;
		}

		internal Handlers.TransactionHandler invoiceHandler;
		internal Handlers.TransactionHandler creditNoteHandler;

		public void SetExtenderEventHandler(string entityId, ExtenderEvents eventHandler)
		{
			if (!ValidConfig)
			{
				return;
			}

			// The id is lowercased before it is matched; any other entity is ignored.
			switch (entityId.ToLower())
			{
				case (Constants.InvoiceEntity):
					// Created lazily and reused, so a repeated call attaches the new event source
					// to the same handler.
					if (invoiceHandler == null)
					{
						invoiceHandler = new Handlers.TransactionHandler();
					}
					invoiceHandler.SetHeaderEventsHandler(eventHandler);
					break;
				case (Constants.CreditEntity):
					if (creditNoteHandler == null)
					{
						creditNoteHandler = new Handlers.TransactionHandler();
					}
					creditNoteHandler.SetHeaderEventsHandler(eventHandler);
					break;
				default:
					break;
			}
		}

		internal Handlers.SystemHandler systemHandler;

		private void ShowVersionWarning()
		{
			System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
			// Only file version 21.4.17 shows this warning; clearing the flag and saving the
			// settings makes it appear once.
			if (fvi.FileMajorPart == 21 && fvi.FileMinorPart == 4 && fvi.FileBuildPart == 17)
			{
				if (sage_etaxfree.App.Settings.ShowWarningSmartETaxFreeVersion21_4_17)
				{
					SmartApp.Engine.CoreGlobalSettings.MsgBoxFrontOffice(SmartFramework.Core.Localization.Global.WarningSmartETaxFreeVersion21_4_17, VBA.VbMsgBoxStyle.vbOKOnly, SmartApp._appName);
					sage_etaxfree.App.Settings.ShowWarningSmartETaxFreeVersion21_4_17 = false;
					SmartApp.Settings.SetLocalSetttings<sage_etaxfree.Objects.Settings>(sage_etaxfree.App.Settings);
				}
			}
		}

		public bool ValidConfig;

		public object SetExtenderSystemEventHandler(ExtenderSystemEvents eventHandler)
		{
			try
			{
				// A repeated call returns the existing handler without initializing again and
				// without attaching the new event source.
				if (systemHandler != null)
				{
					return systemHandler;
				}

				SmartApp.displayErrors = false;

				SmartApp.Init(Constants.PATH_ENGINE, Constants.PATH_PORTAL, System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion); // Instance a new app framework.

				if (SmartApp.IsInitialized)
				{
					new sage_etaxfree.App(SmartApp).Initialize(); // Give control over the application to our custom class.

					ShowVersionWarning();

					ValidConfig = SmartApp.IsValidLicense;
					SmartApp.Engine.Show(); // Show the client Portal (Optional)

					systemHandler = new Handlers.SystemHandler();
					systemHandler.SetEventHandler(eventHandler);
				}
				else
				{
					// If Init fails, systemHandler stays null, so a later call tries
					// initialization again.
					return null;
				}

				return systemHandler;
			}
			catch (Exception ex)
			{
				// Shows the message, source and stack trace, then rethrows the same exception to
				// the host.
				System.Windows.Forms.MessageBox.Show(ex.Message + "\r" + ex.Source + "\r" + ex.StackTrace);
				throw;
			}
		}
	}
}
