using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Com.HP.App.HPAppTools;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.HPXML;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// A printer the program watches: the user's preferences for it, the alerts it shows and
	/// mails, and the timers that poll it. The subclass reads the printer's alert tree.
	/// </summary>
	public abstract class StateDevice
	{
		#region Fields

		/// <summary>The milliseconds between polls of the alert timer and of the e-mail timer.</summary>
		protected const int AlertTimerInterval = 5000, EmailAlertTimerInterval = 12000;

		/// <summary>The user's preferences; each is on until the user turns it off.</summary>
		protected bool _isPopup = true, _isSystray = true, _isEmail = true, _isSuppliesAlertsWarnings = true,
			_isSuppliesAlertsErrors = true, _isPrintingAlerts = true, _isAlertSystemOn = true;

		/// <summary>The alerts shown, and the alerts mailed in this error episode.</summary>
		protected internal ArrayList _listOfDisplayedAlerts = new ArrayList(), _listOfSentEmailAlerts = new ArrayList();

		/// <summary>How many polls in a row found the printer ready.</summary>
		protected int _readySeen = 0;

		/// <summary>The milliseconds between checks of the snoozed alerts.</summary>
		protected int _snoozeTimerInterval = 60000;

		/// <summary>How many alerts are snoozed.</summary>
		protected int _numberOfSnoozedAlerts = 0;

		/// <summary>When set, alerts are neither popped up nor put on the systray.</summary>
		protected bool _reinitalizeSnoozedAlertsState = false;

		/// <summary>Whether the printer has a care pack.</summary>
		protected bool _carePack = false;

		/// <summary>The state manager this device reports to.</summary>
		protected StateManager _parent;

		/// <summary>The printer.</summary>
		protected ClientDevice _clientDevice;

		private EmailAlerts _emailAlerts;
		private System.Windows.Forms.Timer _alertTimer, _emailAlertTimer, _snoozeTimer;

		#endregion

		/// <summary>
		/// Constructs a state device with the preferences on.
		/// </summary>
		/// <param name="Address">The address of the device, host:port.</param>
		/// <param name="Name">The Friendly Name of the device.</param>
		/// <param name="Port">The port the device is using.</param>
		/// <param name="Parent">The parent of this State Device</param>
		public StateDevice(string Address, string Name, string Port, StateManager Parent)
		{
			InitializeDevice(Address, Name, Port, Parent);
		}

		/// <summary>
		/// Serialization constructor: sets up the runtime state; the subclass reads the preferences.
		/// InitializeDevice then gives the device its printer and parent.
		/// </summary>
		protected StateDevice(SerializationInfo info, StreamingContext context)
		{
		}

		/// <summary>
		/// Gives the device its printer and parent: the ClientDevice with its ViewProcessor and
		/// XmlObjectManager, and the e-mail alerts with their stored settings.
		/// </summary>
		/// <param name="Address">The address of the device, host:port.</param>
		/// <param name="Name">The Friendly Name of the device.</param>
		/// <param name="Port">The port the device is using.</param>
		/// <param name="Parent">The parent of this State Device</param>
		public void InitializeDevice(string Address, string Name, string Port, StateManager Parent)
		{
			_parent = Parent;
			_clientDevice = new ClientDevice(Address, Name, Port);
			_clientDevice["ViewProcessor"] = new ViewProcessor();
			_clientDevice["XmlObjectManager"] = new XmlObjectManager(_clientDevice);
			_emailAlerts = new EmailAlertsLEDM(_clientDevice);
			_emailAlerts.InitializeEmailAlerts();
		}

		#region Public Properties

		/// <summary>The version of the stored form.</summary>
		public abstract Version Version { get; set; }

		/// <summary>The printer.</summary>
		public ClientDevice ClientDevice
		{
			get { return _clientDevice; }
		}

		/// <summary>The port the printer is using.</summary>
		public string DevPort
		{
			get { return _clientDevice.PortName; }
		}

		/// <summary>The e-mail alerts of the printer.</summary>
		public EmailAlerts EmailAlerts
		{
			get { return _emailAlerts; }
		}

		/// <summary>Whether alerts pop up.</summary>
		public bool IsPopup
		{
			get { return _isPopup; }
			set { _isPopup = value; }
		}

		/// <summary>Whether alerts go on the systray.</summary>
		public bool IsSystray
		{
			get { return _isSystray; }
			set { _isSystray = value; }
		}

		/// <summary>Whether alerts are mailed.</summary>
		public bool IsEmail
		{
			get { return _isEmail; }
			set { _isEmail = value; }
		}

		/// <summary>Whether supplies warnings are shown.</summary>
		public bool IsSuppliesAlertsWarnings
		{
			get { return _isSuppliesAlertsWarnings; }
			set { _isSuppliesAlertsWarnings = value; }
		}

		/// <summary>Whether supplies errors are shown.</summary>
		public bool IsSuppliesAlertsErrors
		{
			get { return _isSuppliesAlertsErrors; }
			set { _isSuppliesAlertsErrors = value; }
		}

		/// <summary>Whether printing errors are shown.</summary>
		public bool IsPrintingAlerts
		{
			get { return _isPrintingAlerts; }
			set { _isPrintingAlerts = value; }
		}

		/// <summary>Whether the printer is watched at all.</summary>
		public bool IsAlertSystemOn
		{
			get { return _isAlertSystemOn; }
			set { _isAlertSystemOn = value; }
		}

		#endregion

		#region Abstract Methods

		/// <summary>Writes the preferences.</summary>
		public abstract void GetObjectData(SerializationInfo info, StreamingContext context);

		/// <summary>Reads the printer's alerts, shows them, and starts polling.</summary>
		public abstract void BeginAlertsSequence(bool TestHarnessInitiated, bool EventInitiated, bool PrintJobInitiated, bool ProcessAlertsNow);

		/// <summary>Builds, and shows as the preferences say, the popup of an alert.</summary>
		public abstract Form CreateAlertInfoAndExecute(AlertToken token);

		/// <summary>Takes back the alert at that index of the displayed alerts.</summary>
		protected abstract void RetractAlert(int AlertID);

		/// <summary>Polls the printer for the alert timer.</summary>
		public abstract void OnAlertTimerTick(Object sender, EventArgs e);

		/// <summary>Polls the printer for the e-mail timer.</summary>
		public abstract void OnEmailAlertTimerTick(Object sender, EventArgs e);

		#endregion

		#region Protected Methods

		/// <summary>
		/// Drops the tokens of a severity from the handler.
		/// </summary>
		/// <param name="handler">The handler of the tree's tokens.</param>
		/// <param name="severity">The severity, such as "PrinterError".</param>
		protected void ModifyAlertTokenList(AlertProcessingTools handler, string severity)
		{
			for (int i = handler.AlertTokens.Count - 1; i >= 0; i--)
			{
				if (((AlertToken)handler.AlertTokens[i]).Severity == severity)
				{
					handler.AlertTokens.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Shows each token of the handler that is neither shown already nor snoozed.
		/// </summary>
		/// <param name="handler">The handler of the tree's tokens.</param>
		protected void ProcessCurrentAlertsTreeInfo(AlertProcessingTools handler)
		{
			DebugOutput.WriteLine("StateDevice({0}) ProcessCurrentAlertsTreeInfo >>", DebugLevel.Alerts, DevPort);
			foreach (AlertToken token in handler.AlertTokens)
			{
				if (!HoldsAlert(_listOfDisplayedAlerts, token) && !_parent.IsAlertSnoozed(DevPort, token.ErrorCodes))
				{
					token.PopupAlert = (NewPopupAlert)CreateAlertInfoAndExecute(token);
					_listOfDisplayedAlerts.Add(token);
				}
			}
		}

		/// <summary>
		/// Drops every token that is not a warning from the displayed alerts.
		/// </summary>
		protected void RemovePrinterErrorsFromList()
		{
			for (int i = _listOfDisplayedAlerts.Count - 1; i >= 0; i--)
			{
				switch (((AlertToken)_listOfDisplayedAlerts[i]).Severity)
				{
					case "Warning":
					case "PrinterWarning":
					case "SupplyWarning":
						break;
					default:
						_listOfDisplayedAlerts.RemoveAt(i);
						break;
				}
			}
		}

		/// <summary>
		/// Starts the alert timer unless it runs, and, once, the e-mail timer when alerts are mailed.
		/// </summary>
		protected void CreateAlertTimer()
		{
			if (_alertTimer == null)
			{
				_alertTimer = new System.Windows.Forms.Timer();
				_alertTimer.Interval = AlertTimerInterval;
				_alertTimer.Tick += new EventHandler(OnAlertTimerTick);
				_alertTimer.Start();
			}
			if (IsEmail && _emailAlertTimer == null)
			{
				_emailAlertTimer = new System.Windows.Forms.Timer();
				_emailAlertTimer.Interval = EmailAlertTimerInterval;
				_emailAlertTimer.Tick += new EventHandler(OnEmailAlertTimerTick);
				_emailAlertTimer.Start();
			}
		}

		/// <summary>
		/// Stops the alert timer; the e-mail timer goes on.
		/// </summary>
		protected void DestroyAlertTimer()
		{
			if (_alertTimer != null)
			{
				_alertTimer.Dispose();
				_alertTimer = null;
			}
		}

		/// <summary>
		/// Starts the snooze timer unless it runs.
		/// </summary>
		protected void CreateSnoozeTimer()
		{
			if (_snoozeTimer == null)
			{
				_snoozeTimer = new System.Windows.Forms.Timer();
				_snoozeTimer.Interval = _snoozeTimerInterval;
				_snoozeTimer.Tick += new EventHandler(OnSnoozeTimerTick);
				_snoozeTimer.Start();
			}
		}

		/// <summary>
		/// Shows again each snoozed alert whose time has come; the timer stops when none is left.
		/// </summary>
		public void OnSnoozeTimerTick(Object sender, EventArgs e)
		{
			DebugOutput.WriteLine("StateDevice({0}) OnSnoozeTimerTick >>", DebugLevel.Timers, DevPort);
			foreach (AlertToken token in _listOfDisplayedAlerts)
			{
				if (token.AlertInfo != null && token.AlertInfo.Repopup && token.AlertInfo.SpecificTimeToShow <= DateTime.Now)
				{
					token.AlertInfo.Repopup = false;
					_numberOfSnoozedAlerts--;
					token.PopupAlert = (NewPopupAlert)CreateAlertInfoAndExecute(token);
				}
			}
			if (_numberOfSnoozedAlerts <= 0 && _snoozeTimer != null)
			{
				_snoozeTimer.Dispose();
				_snoozeTimer = null;
			}
		}

		/// <summary>
		/// Returns the bitmap of an embedded resource.
		/// </summary>
		/// <param name="name">The resource's name, such as Alerts.resources.images.msgerr.bmp.</param>
		protected Bitmap GetBMP(string name)
		{
			return new Bitmap(typeof(StateDevice).Assembly.GetManifestResourceStream(name));
		}

		/// <summary>
		/// Returns the picture of a file name from the program's images, or null when it has none.
		/// </summary>
		/// <param name="fileName">The file name, such as printer.bmp.</param>
		protected Image GetDeviceImage(string fileName)
		{
			Stream picture = typeof(StateDevice).Assembly.GetManifestResourceStream("Alerts.resources.images." + fileName);
			return picture == null ? null : Image.FromStream(picture);
		}

		/// <summary>Tells the parent the device shows this alert.</summary>
		protected void FireNotifyDeviceIsInErrorEvent(AlertToken token)
		{
			_parent.NotifyDeviceIsInError(this, token);
		}

		/// <summary>Tells the parent the device took this alert back.</summary>
		protected void FireNotifyDeviceIsOutOfErrorEvent(AlertToken token)
		{
			_parent.NotifyDeviceIsOutOfError(this, token);
		}

		/// <summary>
		/// Adds each token of the handler that raises an e-mail alert and is not mailed yet in this
		/// episode to the mailed alerts, not yet sent.
		/// </summary>
		/// <param name="handler">The handler of the tree's tokens.</param>
		protected void AddEmailAlerts(AlertProcessingTools handler)
		{
			foreach (AlertToken token in handler.AlertTokens)
			{
				if (token.LedmErrorCode != null && !HoldsAlert(_listOfSentEmailAlerts, token))
				{
					token.HaveShown = false;
					_listOfSentEmailAlerts.Add(token);
				}
			}
		}

		/// <summary>
		/// Mails an alert through the device's e-mail alerts; a failure is traced.
		/// </summary>
		protected void SendEmail(AlertToken token)
		{
			try
			{
				_emailAlerts.SendEmail(token);
			}
			catch (Exception e)
			{
				DebugOutput.WriteLine("StateDevice({0}) SendEmail exception: {1}", DebugLevel.Alerts, DevPort, e.Message);
			}
		}

		#endregion

		private static bool HoldsAlert(ArrayList tokens, AlertToken token)
		{
			foreach (AlertToken held in tokens)
			{
				if (held.ErrorCodes == token.ErrorCodes)
				{
					return true;
				}
			}
			return false;
		}
	}
}
