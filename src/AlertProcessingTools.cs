using System;
using System.Collections;
using System.Xml;
using Com.HP.App.HPAppTools;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.HPXML.PLSXML;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// Fills the tokens of an alert tree from the program's alert table (resources/AlertTable.xml)
	/// and string table, and holds those the table knows.
	/// </summary>
	public class AlertProcessingTools
	{
		private static XmlDocument _alertTable;

		/// <summary>The tokens the table knows, in the order of the tree.</summary>
		public ArrayList AlertTokens = new ArrayList();

		/// <summary>
		/// Fills each token from the alert table, under its lead code, and its status messages from
		/// the string table, under res_Alert_(lead code)_1 to _3. A token whose lead code the table
		/// lacks is left out.
		/// </summary>
		/// <param name="tokens">The tokens of the tree.</param>
		/// <param name="supplyStatus">The state of the supplies; not genuine supplies give supply alerts the fraud link.</param>
		/// <param name="device">The printer.</param>
		public AlertProcessingTools(ArrayList tokens, AlertTreeSupplyStatus supplyStatus, ClientDevice device)
		{
			if (_alertTable == null)
			{
				_alertTable = new XmlDocument();
				_alertTable.Load(typeof(AlertProcessingTools).Assembly.GetManifestResourceStream("Alerts.resources.AlertTable.xml"));
			}
			StringFactory stringFactory = ((ViewProcessor)device["ViewProcessor"]).StringFactory;

			foreach (AlertToken token in tokens)
			{
				XmlElement alert = (XmlElement)_alertTable.DocumentElement.SelectSingleNode("Alert[@Code='" + token.LeadCode + "']");
				if (alert == null)
				{
					continue;
				}
				token.Severity = alert.GetAttribute("Severity");
				token.HelpLinkCode = alert.GetAttribute("HelpLinkCode");
				if (alert.HasAttribute("Picture"))
				{
					token.DynamicPicture = alert.GetAttribute("Picture");
				}
				token.SuppliesStatusLinkPresent = alert.GetAttribute("SuppliesStatusLink") == "true";
				token.ReturnAndRecyclingLinkPresent = alert.GetAttribute("ReturnAndRecyclingLink") == "true";
				token.SuppliesOffersLinkPresent = alert.GetAttribute("SuppliesOffersLink") == "true";
				token.FraudLinkPresent = token.Severity.StartsWith("Supply") && supplyStatus != null && !supplyStatus.Genuine;
				for (int part = 0; part < 3; part++)
				{
					token.StatusMessages[part] = stringFactory.GetString("res_Alert_" + token.LeadCode + "_" + (part + 1));
				}
				AlertTokens.Add(token);
			}
		}
	}
}
