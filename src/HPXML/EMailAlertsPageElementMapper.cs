using System;
using System.Collections;
using System.Xml;
using Com.HP.App.HPToolkit.HPDevice;

namespace Com.HP.HPXML.Mapper
{
	/// <summary>
	/// The printer's e-mail alert settings, read from its EmailAlerts.xml page: an element
	/// Address1 and Address2 for each slot, holding the address, with the categories it is
	/// registered for, UiEmailAlertList names, in its Alerts attribute.
	/// </summary>
	public class EMailAlertsPageElementMapper : UiElementMapper
	{
		private XmlDocument _page = new XmlDocument();

		/// <summary>
		/// Reads the printer's EmailAlerts.xml page.
		/// </summary>
		/// <param name="device">The printer.</param>
		public EMailAlertsPageElementMapper(ClientDevice device)
		{
			_page.Load("http://" + device.Address + "/EmailAlerts.xml");
		}

		/// <summary>
		/// The two address slots, in the order of UiEmailAddressIds; null for an empty slot.
		/// </summary>
		public ArrayList EmailAddressList
		{
			get
			{
				ArrayList addresses = new ArrayList();
				for (int id = 0; id < 2; id++)
				{
					XmlElement slot = GetSlot((UiEmailAddressIds)id);
					addresses.Add(slot == null || slot.InnerText.Trim().Length == 0 ? null : slot.InnerText.Trim());
				}
				return addresses;
			}
		}

		/// <summary>
		/// The alert categories an address slot is registered for.
		/// </summary>
		/// <param name="id">The slot.</param>
		/// <returns>An ArrayList of UiEmailAlertList values.</returns>
		public ArrayList GetEnabledEmailAlertsList(UiEmailAddressIds id)
		{
			ArrayList enabled = new ArrayList();
			XmlElement slot = GetSlot(id);
			if (slot != null)
			{
				foreach (string name in slot.GetAttribute("Alerts").Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries))
				{
					enabled.Add(Enum.Parse(typeof(UiEmailAlertList), name));
				}
			}
			return enabled;
		}

		private XmlElement GetSlot(UiEmailAddressIds id)
		{
			return _page.DocumentElement["Address" + ((int)id + 1)];
		}
	}
}
