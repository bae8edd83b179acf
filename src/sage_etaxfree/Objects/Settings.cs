/*
 * Holds the add-in's settings, which the property grid edits and the framework serializes to XML.
 */
namespace sage_etaxfree.Objects
{
	using System.ComponentModel;

	/// <summary>The add-in's settings, saved in the framework's local settings.</summary>
	public class Settings
	{
		/// <summary>
		/// Hidden from the property grid but still saved.
		/// </summary>
		[Browsable(false)]
		public bool ShowWarningSmartETaxFreeVersion21_4_17 { get; set; } = true;

		[Description("0: the lines not ticked as eligible are removed from the document")]
		public int TransactionChoice { get; set; }

		[Description("0: the eligible lines are regrouped under one line of the service item")]
		public int TransactionType { get; set; }

		[Description("The service item's id")]
		public string TITM { get; set; } = "";

		[Description("The tax group given to the eligible lines")]
		public string TM05 { get; set; } = "";

		/// <summary>
		/// A shallow copy in which every property is a value or a string, so edits to the copy
		/// never reach the original.
		/// </summary>
		public Settings Clone() => (Settings)MemberwiseClone();
	}
}
