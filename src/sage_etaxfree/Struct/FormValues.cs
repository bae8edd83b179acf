namespace sage_etaxfree.Struct
{
	using System;

	/// <summary>What was typed for the buyer in the tax-free dialog.</summary>
	public class FormValues
	{
		public string Name { get; set; }
		public string VATNumber { get; set; }
		public string ResidenceCountryCode { get; set; }
		public DateTime BirthDate { get; set; }
		public string Type { get; set; }
		public string Number { get; set; }
		public string CountryCode { get; set; }
	}
}
