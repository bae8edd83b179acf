namespace sage_etaxfree.Forms
{
	using System.Windows.Forms;

	/// <summary>A dialog that edits the properties of one object and closes with OK or Cancel.</summary>
	public class PropertyDialog : Form
	{
		protected readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };

		public PropertyDialog(string text, object values)
		{
			Text = text;
			grid.SelectedObject = values;
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			Controls.AddRange(new Control[] { grid, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
