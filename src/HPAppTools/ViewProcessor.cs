using System;
using Com.HP.App.HPToolkit;

namespace Com.HP.App.HPAppTools
{
	/// <summary>
	/// Gives the views of a device their texts. The program puts one on each ClientDevice under
	/// "ViewProcessor".
	/// </summary>
	public class ViewProcessor
	{
		private StringFactory _stringFactory = new StringFactory();

		/// <summary>The program's string table.</summary>
		public StringFactory StringFactory
		{
			get { return _stringFactory; }
		}
	}
}
