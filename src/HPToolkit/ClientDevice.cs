using System;
using System.Collections;
using System.Xml;
using Com.HP.App.HPTools.HPDebug;

namespace Com.HP.App.HPToolkit.HPDevice
{
	/// <summary>
	/// A printer the program talks to over HTTP, with a table of named values. The program sets
	/// some of the values itself; any other name is read from the printer's DeviceInfo.xml page.
	/// </summary>
	public class ClientDevice
	{
		private string _address;
		private string _friendlyName;
		private string _portName;
		private Hashtable _values = new Hashtable();
		private bool _deviceInfoLoaded = false;

		/// <summary>
		/// Constructs a client device.
		/// </summary>
		/// <param name="address">The printer's address, host:port.</param>
		/// <param name="friendlyName">The name the user knows the printer by.</param>
		/// <param name="portName">The port the printer is using.</param>
		public ClientDevice(string address, string friendlyName, string portName)
		{
			_address = address;
			_friendlyName = friendlyName;
			_portName = portName;
		}

		/// <summary>The printer's address, host:port.</summary>
		public string Address
		{
			get { return _address; }
		}

		/// <summary>The name the user knows the printer by.</summary>
		public string FriendlyName
		{
			get { return _friendlyName; }
		}

		/// <summary>The port the printer is using.</summary>
		public string PortName
		{
			get { return _portName; }
		}

		/// <summary>The printer's model, from its DeviceInfo.xml page.</summary>
		public string ModelName
		{
			get { return (string)this["ModelName"]; }
		}

		/// <summary>
		/// A named value. A name the program has not set is read from the printer's DeviceInfo.xml
		/// page, which is loaded once, at the first such read; null when the page lacks it.
		/// </summary>
		public object this[string name]
		{
			get
			{
				if (!_values.ContainsKey(name) && !_deviceInfoLoaded)
				{
					_deviceInfoLoaded = true;
					try
					{
						XmlDocument deviceInfo = new XmlDocument();
						deviceInfo.Load("http://" + _address + "/DeviceInfo.xml");
						foreach (XmlNode element in deviceInfo.DocumentElement.SelectNodes("*"))
						{
							_values[element.Name] = element.InnerText;
						}
					}
					catch (Exception e)
					{
						DebugOutput.WriteLine("ClientDevice({0}) DeviceInfo exception: {1}", DebugLevel.Alerts, _portName, e.Message);
					}
				}
				return _values[name];
			}
			set { _values[name] = value; }
		}
	}
}
