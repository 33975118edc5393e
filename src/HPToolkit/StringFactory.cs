using System;
using System.Resources;

namespace Com.HP.App.HPToolkit
{
	/// <summary>
	/// Gives the program's texts from its string table (Strings.resx).
	/// </summary>
	public class StringFactory
	{
		private static ResourceManager _resources = new ResourceManager("Alerts.Strings", typeof(StringFactory).Assembly);

		/// <summary>
		/// Returns the text of the given name, or null when the table has no such name.
		/// </summary>
		/// <param name="name">The name of the text, such as res_Alert_Settings.</param>
		public string GetString(string name)
		{
			return _resources.GetString(name);
		}
	}
}
