namespace sage_etaxfree.SQL
{
	using System;
	using System.Data.Common;
	using SmartFramework.Sage50c;

	/// <summary>Base of the add-in's SQL classes: parameterised SQL on the company database.</summary>
	public class SQL
	{
		protected readonly SmartApp smartApp;

		public SQL(SmartApp smartApp)
		{
			this.smartApp = smartApp;
		}

		/// <summary>Runs sql with values bound to @p0, @p1... in order.</summary>
		protected T Run<T>(Func<DbCommand, T> run, string sql, params object[] values)
		{
			using (var connection = smartApp.OpenCompanyConnection())
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				for (int i = 0; i < values.Length; i++)
				{
					var parameter = command.CreateParameter();
					parameter.ParameterName = "@p" + i;
					parameter.Value = values[i];
					command.Parameters.Add(parameter);
				}
				return run(command);
			}
		}

		protected object Scalar(string sql, params object[] values) => Run(command => command.ExecuteScalar(), sql, values);

		protected int Execute(string sql, params object[] values) => Run(command => command.ExecuteNonQuery(), sql, values);

		/// <summary>The host's country id for a country code.</summary>
		public string GetCountrieISOByCode(string code) => Convert.ToString(Scalar("SELECT CountryID FROM Country WHERE CountryCode = @p0", code));
	}
}
