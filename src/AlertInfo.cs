using System;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// What a popup alert shows, and when a snoozed alert is shown again.
	/// </summary>
	public class AlertInfo
	{
		/// <summary>The printer: its name, port and model.</summary>
		public string FriendlyName, DevAddress, DevModel;

		/// <summary>The number of the alert.</summary>
		public int Id;

		/// <summary>The alert's description and severity.</summary>
		public string ShortDescription, LongDescription, Severity;

		/// <summary>The links: each text with its target. A link is shown when its text is set.</summary>
		public string AlertURL, AlertURLText, HelpURL, HelpURLText, FraudInfoURL, FraudInfoURLText,
			OrderSuppliesURL, OrderSuppliesURLText, SuppliesStatusURL, SuppliesStatusURLText,
			ReturnAndRecyclingURL, ReturnAndRecyclingURLText;

		/// <summary>Whether the supplies offers link is shown.</summary>
		public bool ShowSuppliesOffersLink;

		/// <summary>Set while the alert is snoozed, to be shown again at SpecificTimeToShow.</summary>
		public bool Repopup;

		/// <summary>How long the alert is snoozed for.</summary>
		public TimeSpan TimeSpanTillShow;

		/// <summary>When a snoozed alert is shown again.</summary>
		public DateTime SpecificTimeToShow;
	}
}
