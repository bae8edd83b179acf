namespace sage_etaxfree.Forms
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using S50cBO22;
	using sage_etaxfree.Struct;

	/// <summary>The buyer of a tax-free sale and the document's lines to tick as eligible.</summary>
	public class ETaxFree : PropertyDialog
	{
		readonly CheckedListBox lines = new CheckedListBox { Dock = DockStyle.Right, Width = 240, CheckOnClick = true, DisplayMember = "Value" };

		public ETaxFree(ItemTransaction transaction) : base("Tax-free document", new FormValues())
		{
			foreach (ItemTransactionDetail line in transaction.Details)
			{
				lines.Items.Add(new KeyValuePair<int, string>(line.LineItemID, line.LineItemID + ": " + line.Description + " " + line.TotalGrossAmount.ToString("0.00")));
			}
			Controls.Add(lines);
		}

		public FormValues formValues => (FormValues)grid.SelectedObject;

		/// <summary>The ids of the lines ticked as eligible.</summary>
		public IEnumerable<object> EligibleLines => lines.CheckedItems.Cast<KeyValuePair<int, string>>().Select(line => (object)line.Key);
	}
}
