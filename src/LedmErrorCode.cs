using System;
using Com.HP.HPXML.Mapper;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// The e-mail alert that a status code raises.
	/// </summary>
	public class LedmErrorCode
	{
		/// <summary>The alert, as the printer's e-mail settings name it.</summary>
		public UiElementMapper.UiProductStatusAlertID productStatusAlertID;
	}
}
