using System;
using Com.HP.HPXML.Mapper;
using Com.HP.HPXML.PLSXML;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// One alert of the alert tree: a lead status code and the codes that follow it in its group,
	/// with what the program knows of it and how it is shown.
	/// </summary>
	public class AlertToken
	{
		private string _errorCodes;

		/// <summary>The lead code.</summary>
		public int LeadCode;

		/// <summary>The e-mail alert the lead code raises; null when it raises none.</summary>
		public LedmErrorCode LedmErrorCode;

		/// <summary>The message in two or three parts; [2] is null for a two-part message.</summary>
		public string[] StatusMessages = new string[3];

		/// <summary>Error, PrinterError, SupplyError, Warning, PrinterWarning, SupplyWarning or Normal.</summary>
		public string Severity;

		/// <summary>The help link of this alert.</summary>
		public string HelpLinkCode;

		/// <summary>The file name of this alert's picture; null for none.</summary>
		public string DynamicPicture;

		/// <summary>The links the popup shows.</summary>
		public bool FraudLinkPresent, SuppliesStatusLinkPresent, ReturnAndRecyclingLinkPresent, SuppliesOffersLinkPresent;

		/// <summary>IsShowing: the alert is on screen now; HaveShown: it was shown, or e-mailed.</summary>
		public bool IsShowing, HaveShown;

		/// <summary>What the popup of this alert shows.</summary>
		public AlertInfo AlertInfo;

		/// <summary>The popup of this alert.</summary>
		public NewPopupAlert PopupAlert;

		/// <summary>
		/// Constructs a token for a lead status code.
		/// </summary>
		/// <param name="code">The lead code.</param>
		/// <param name="emailAlerts">The tree's e-mail alerts, which say whether the code raises one.</param>
		public AlertToken(int code, AlertTreeEmailAlerts emailAlerts)
		{
			LeadCode = code;
			_errorCodes = code.ToString();
			if (emailAlerts != null && emailAlerts.Alerts != null)
			{
				foreach (AlertTreeEmailAlertsAlert alert in emailAlerts.Alerts)
				{
					if (alert.Code == code)
					{
						LedmErrorCode = new LedmErrorCode();
						LedmErrorCode.productStatusAlertID = (UiElementMapper.UiProductStatusAlertID)
							Enum.Parse(typeof(UiElementMapper.UiProductStatusAlertID), alert.AlertID);
					}
				}
			}
		}

		/// <summary>
		/// Appends a code that follows the lead code in its group.
		/// </summary>
		/// <param name="code">The code.</param>
		public void Add(int code)
		{
			_errorCodes += "," + code;
		}

		/// <summary>
		/// The codes in order, such as "10,11". Two tokens are one alert when these are equal.
		/// </summary>
		public string ErrorCodes
		{
			get { return _errorCodes; }
		}
	}
}
