using System;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.HPXML.Mapper;

namespace Com.HP.HPXML
{
	/// <summary>
	/// Gives the mappers of a printer's settings pages. The program puts one on each ClientDevice
	/// under "XmlObjectManager".
	/// </summary>
	public class XmlObjectManager
	{
		private ClientDevice _device;

		/// <summary>
		/// Constructs the manager for a printer.
		/// </summary>
		/// <param name="device">The printer.</param>
		public XmlObjectManager(ClientDevice device)
		{
			_device = device;
		}

		/// <summary>
		/// Returns the mapper of the given name, read from the printer now; null for a name it
		/// does not know.
		/// </summary>
		/// <param name="name">"EmailAlertsPageMapper" for the e-mail alert settings.</param>
		public UiElementMapper GetUiElementMapper(string name)
		{
			if (name == "EmailAlertsPageMapper")
			{
				return new EMailAlertsPageElementMapper(_device);
			}
			return null;
		}
	}
}
