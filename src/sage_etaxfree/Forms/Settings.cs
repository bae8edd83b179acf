/*
 * Lets the user edit a copy of the add-in's settings, replacing and saving the live settings only
 * on OK.
 */
namespace sage_etaxfree.Forms
{
	using System.Windows.Forms;
	using SmartFramework.Sage50c;

	/// <summary>Edits the add-in's settings; OK saves them.</summary>
	public class Settings : PropertyDialog
	{
		readonly SmartApp smartApp;

		public Settings(SmartApp smartApp) : base("Tax-free settings", App.Settings.Clone())
		{
			this.smartApp = smartApp;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Cancel discards the clone, so App.Settings stays as it was.
			if (DialogResult == DialogResult.OK)
			{
				App.Settings = (Objects.Settings)grid.SelectedObject;
				smartApp.Settings.SetLocalSetttings(App.Settings);
			}
		}
	}
}
