namespace sage_etaxfree.Struct
{
	public static class Statics
	{
		/// <summary>The key under which the host's property list holds the BSO.</summary>
		public const string STRING_ExtProps_refBSO = "refBSO";
	}
}
