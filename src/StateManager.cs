using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// Keeps what the devices share: the snoozed alerts, and the systray icon with its balloons.
	/// </summary>
	public class StateManager
	{
		/// <summary>The systray icon; it is shown while an alert is shown.</summary>
		internal NotifyIcon _notifyIcon = new NotifyIcon();

		private Hashtable _snoozedAlerts = new Hashtable();
		private ArrayList _alertsShown = new ArrayList();

		/// <summary>
		/// Constructs the state manager.
		/// </summary>
		public StateManager()
		{
			_notifyIcon.Icon = SystemIcons.Warning;
		}

		/// <summary>
		/// Snoozes an alert of a device until the given time.
		/// </summary>
		/// <param name="port">The device's port.</param>
		/// <param name="showAt">When the alert may be shown again.</param>
		/// <param name="span">How long it is snoozed for.</param>
		/// <param name="codes">The alert's error codes.</param>
		public void AddSnoozedAlert(string port, DateTime showAt, TimeSpan span, string codes)
		{
			_snoozedAlerts[port + "/" + codes] = showAt;
		}

		/// <summary>
		/// Returns whether an alert of a device is snoozed now.
		/// </summary>
		/// <param name="port">The device's port.</param>
		/// <param name="codes">The alert's error codes.</param>
		public bool IsAlertSnoozed(string port, string codes)
		{
			object showAt = _snoozedAlerts[port + "/" + codes];
			return showAt != null && DateTime.Now < (DateTime)showAt;
		}

		/// <summary>
		/// Shows the systray icon with a balloon for an alert of a device.
		/// </summary>
		public void NotifyDeviceIsInError(StateDevice device, AlertToken token)
		{
			_alertsShown.Add(token);
			_notifyIcon.Text = device.ClientDevice.FriendlyName;
			_notifyIcon.Visible = true;
			_notifyIcon.ShowBalloonTip(10000, device.ClientDevice.FriendlyName, token.StatusMessages[0],
				token.Severity.EndsWith("Warning") ? ToolTipIcon.Warning : ToolTipIcon.Error);
		}

		/// <summary>
		/// Takes an alert's balloon back; the icon goes when no alert is left.
		/// </summary>
		public void NotifyDeviceIsOutOfError(StateDevice device, AlertToken token)
		{
			_alertsShown.Remove(token);
			if (_alertsShown.Count == 0)
			{
				_notifyIcon.Visible = false;
			}
		}
	}
}
