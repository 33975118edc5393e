using System;
using System.Xml.Serialization;

namespace Com.HP.HPXML.PLSXML
{
	/// <summary>
	/// The printer's alert tree, its AlertTree.xml page.
	/// </summary>
	public class AlertTree
	{
		/// <summary>1 when the printer is ready; anything else means it is in an error.</summary>
		public int DeviceReady;

		/// <summary>The status codes, in groups that a 0 separates.</summary>
		public AlertTreeStatus[] DeviceStatus;

		/// <summary>The state of the installed supplies.</summary>
		public AlertTreeSupplyStatus SupplyStatus;

		/// <summary>The e-mail alerts the status codes raise.</summary>
		public AlertTreeEmailAlerts EmailAlerts;
	}

	/// <summary>
	/// One status code of the alert tree.
	/// </summary>
	public class AlertTreeStatus
	{
		/// <summary>The code: 0 separates groups; -2000 to -1993 are colour-cartridge changes.</summary>
		[XmlAttribute]
		public int Code;
	}

	/// <summary>
	/// The state of the installed supplies.
	/// </summary>
	public class AlertTreeSupplyStatus
	{
		/// <summary>False when the installed supplies are not genuine.</summary>
		[XmlAttribute]
		public bool Genuine = true;
	}

	/// <summary>
	/// Which e-mail alert each status code raises.
	/// </summary>
	public class AlertTreeEmailAlerts
	{
		/// <summary>The status codes that raise an e-mail alert.</summary>
		[XmlElement("Alert")]
		public AlertTreeEmailAlertsAlert[] Alerts;
	}

	/// <summary>
	/// A status code and the e-mail alert it raises.
	/// </summary>
	public class AlertTreeEmailAlertsAlert
	{
		/// <summary>The status code.</summary>
		[XmlAttribute]
		public int Code;

		/// <summary>The e-mail alert, a UiElementMapper.UiProductStatusAlertID name.</summary>
		[XmlAttribute]
		public string AlertID;
	}
}
