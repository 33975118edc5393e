using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Com.HP.App.HPAppTools;
using Com.HP.App.HPTools.HPDebug;
using HPDebug = Com.HP.App.HPTools.HPDebug;
using Com.HP.HPXML.PLSXML;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// A class to process PLSXML responses.
	/// </summary>
	[Serializable()]
	internal class PLSXMLStateDevice : StateDevice, Com.HP.App.HPTools.IObjectPersistence, ISerializable
	{
		#region Fields
		
		/// <summary>
		/// Tracks the version of the app
		/// </summary>
		protected Version _version = new Version("1.0.0.0");
		
		#endregion

		/// <summary>
		/// Constructs a new PLSXML state device with the provided parameters.
		/// </summary>
		/// <param name="Address">The IP address of the device.</param>
		/// <param name="Name">The Friendly Name of the device.</param>
		/// <param name="Port">The port the device is using.</param>
		/// <param name="Parent">The parent of this State Device</param>
		public PLSXMLStateDevice(string Address, string Name, string Port, StateManager Parent) : base(Address, Name, Port, Parent)
		{
		}

		/// <summary>
		/// Serialization constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected PLSXMLStateDevice(SerializationInfo info, StreamingContext context)
		:base(info, context)
		{
			// Entries are read back by the same keys GetObjectData writes. Only the major.minor
			// part of the stored version is compared, so any 1.0.x.x data loads here and any other
			// version throws rather than loading fields whose layout may differ.
			Version v = (Version) info.GetValue("Version", Version.GetType());

			switch (v.ToString(2))
			{
				case "1.0":
					_isPopup = (bool) info.GetValue("IsPopup", _isPopup.GetType());
					_isSystray = (bool) info.GetValue("IsSystray", _isSystray.GetType());
					_isEmail = (bool) info.GetValue("IsEmail", _isEmail.GetType());
					_isSuppliesAlertsWarnings = (bool) info.GetValue("IsSuppliesAlertsWarnings", _isSuppliesAlertsWarnings.GetType());
					_isSuppliesAlertsErrors = (bool) info.GetValue("IsSuppliesAlertsErrors", _isSuppliesAlertsErrors.GetType());
					_isPrintingAlerts = (bool) info.GetValue("IsPrintingAlerts", _isPrintingAlerts.GetType());
					_isAlertSystemOn = (bool) info.GetValue("IsAlertSystemOn", _isAlertSystemOn.GetType());
					// Snooze state is never written by GetObjectData, so every load starts with a
					// 60000 ms (one minute) snooze interval and no snoozed alerts.
					_snoozeTimerInterval = 60000;
					_numberOfSnoozedAlerts = 0;
					break;
				default:
					string s = string.Format("StateDevice: Version {0} is not supported.", v.ToString(2));
					throw (new SerializationException(s));
			}
		}

		#region Public Properties

		/// <summary>
		/// Returns the version information of this app
		/// </summary>
		public override Version Version
		{
			get {return _version;}
			set { _version = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Serialization method
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The version must stay under the "Version" key because the serialization constructor
			// reads it first to decide how to read the rest. Renaming any key here breaks loading
			// of settings saved earlier.
			info.AddValue("Version", Version);
			info.AddValue("IsPopup", _isPopup);
			info.AddValue("IsSystray", _isSystray);
			info.AddValue("IsEmail", _isEmail);
			info.AddValue("IsSuppliesAlertsWarnings", _isSuppliesAlertsWarnings);
			info.AddValue("IsSuppliesAlertsErrors", _isSuppliesAlertsErrors);
			info.AddValue("IsPrintingAlerts", _isPrintingAlerts);
			info.AddValue("IsAlertSystemOn", _isAlertSystemOn);
		}
		
		/// <summary>
		/// This method is responsible for the processing of the alerts tree for this device.
		/// </summary>
		/// <param name="TestHarnessInitiated">Signifies if this request is from an internal test program (used for testing).</param>
		/// <param name="EventInitiated">Signifies if this request is from a WinSocket event.</param>
		/// <param name="PrintJobInitiated">Signifies if this request is from a snmp print job service.</param>
		/// <param name="ProcessAlertsNow">Signifies if this request is from a user request (Detect Alerts).</param>
		public override void BeginAlertsSequence(bool TestHarnessInitiated, bool EventInitiated, bool PrintJobInitiated, bool ProcessAlertsNow)
		{
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) BeginAlertsSequence >>", DebugLevel.Alerts, DevPort);

			// When the alert system is off, no tree is fetched and no alert timer is started, so
			// this device stays silent until the sequence is begun again.
			if (this.IsAlertSystemOn)
			{
				// Get the most recent alert tree.
				AlertTree alertingPrinterTree = this.CheckPrinterAlertState();

				// If alerting printer is found then
				if (alertingPrinterTree != null)
				{
					// The filters below must run before ProcessCurrentAlertsTreeInfo, because
					// whatever is still in the handler at that point gets shown.
					HPDebug.DebugOutput.WriteLine("StateDevice({0}) BeginAlertsSequence :: Device is in an alert state. Process further.", DebugLevel.Alerts, DevPort);

					// This will get the important data for us to process.
					AlertTreeSupplyStatus	supplyStatus = alertingPrinterTree.SupplyStatus;
					AlertTreeEmailAlerts	emailAlerts = alertingPrinterTree.EmailAlerts;
					AlertTreeStatus[]		deviceStatus = alertingPrinterTree.DeviceStatus;
										
					// This does the work of turning the device status into a ArrayList of AlertToken objects.
					ArrayList tokenizedAlertTreeStatus = this.TokenizeAlertTreeStatus(deviceStatus, emailAlerts);

					// This returns an object that has some important alert processing tools.
					AlertProcessingTools alertHandler = new AlertProcessingTools(tokenizedAlertTreeStatus, supplyStatus, ClientDevice);

					// See if the user wants to see the printing alerts.
					if (IsPrintingAlerts == false)
					{
						this.ModifyAlertTokenList(alertHandler, "PrinterError");
					}

					// See if the user wants to see the supplies error alerts.
					if (IsSuppliesAlertsErrors == false)
					{
						this.ModifyAlertTokenList(alertHandler, "SupplyError");
					}

					// See if the user wants to see the supplies warning alerts.
					if (IsSuppliesAlertsWarnings == false)
					{
						this.ModifyAlertTokenList(alertHandler, "SupplyWarning");
					}

					// Now process the alerts that we have left over from the above processing and the base class.
					this.ProcessCurrentAlertsTreeInfo(alertHandler);
														
					// Some good old garbage collection.
					alertHandler = null;
					
					// Create timer, but only if this is not test mode.
					if (TestHarnessInitiated == false)
					{
						// The timer keeps polling so the alert can be retracted once the device
						// clears. The test harness skips it so a test run leaves no timer behind.
						this.CreateAlertTimer();
					}
				}
				else
				{
					//
					// This state means that the device stat indicates we are not in an error.
					//
					HPDebug.DebugOutput.WriteLine("StateDevice({0}) BeginAlertsSequence :: Device was not in alert state." , DebugLevel.Alerts, DevPort);

					// Since this device might go into that state late, we want to protect it's app from missing it.
					// Thus we create a device to keep checking for a period of time.
					HPDebug.DebugOutput.WriteLine("StateDevice({0}) BeginAlertsSequence :: Create Alert Timer to catch any alerts that might exists at a later time." ,DebugLevel.Alerts,DevPort);

					// For now we just want to tyr creating the alert timer just to see if we catch it's called error state while
					// the app is still running (resume idle button push or app going back to printer control from csp).
					if (TestHarnessInitiated == false)
					{
						// The timer is started even when the device is not alerting, so an error
						// that appears shortly afterwards is still caught by the tick.
						this.CreateAlertTimer();
					}
				}
			}
			else
			{
				HPDebug.DebugOutput.WriteLine("PLSXMLStateDevice({0}) BeginAlertsSequence :: No processing done...", DebugLevel.Alerts, DevPort);
				HPDebug.DebugOutput.WriteLine("                                               IsAlertSystemOn = " + IsAlertSystemOn, DebugLevel.Alerts);
			}
	
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) BeginAlertsSequence <<", DebugLevel.Alerts, DevPort);
		}
		
		/// <summary>
		/// This static method is called to create the popup alert.  In addition it will execute the alert if the user has passed the
		/// correct params in.
		/// </summary>
		/// <param name="token">The AlertToken that holds all of the important information about this alert.</param>
		public override System.Windows.Forms.Form CreateAlertInfoAndExecute(AlertToken token)
		{
			HPDebug.DebugOutput.WriteLine("StateDevice() CreateAlertInfoAndExecute >>", DebugLevel.Alerts);

			ViewProcessor viewProcessor = (ViewProcessor)ClientDevice["ViewProcessor"];
			Com.HP.App.HPToolkit.StringFactory stringFactory = viewProcessor.StringFactory;

			// First build the AlertInfo that gets all of the information in the correct spots for the alert views to pick up.
			AlertInfo alertInfo = new AlertInfo();
			alertInfo.FriendlyName = ClientDevice.FriendlyName;
			alertInfo.Id = 1;

			// If the message has a third part (sometimes it does) then make the short description the first 2 and the 3rd the long.
			if (token.StatusMessages[2] == null)
			{
				alertInfo.ShortDescription = token.StatusMessages[0];
				alertInfo.LongDescription = token.StatusMessages[1];
			}
			else
			{
				alertInfo.ShortDescription = token.StatusMessages[0] + "\r\n" + token.StatusMessages[1];
				alertInfo.LongDescription = token.StatusMessages[2];
			}
			alertInfo.Severity = token.Severity;
			alertInfo.DevAddress = DevPort;
			alertInfo.DevModel = ClientDevice.ModelName;
			alertInfo.AlertURLText = stringFactory.GetString("res_Alert_Settings");
			alertInfo.AlertURL = stringFactory.GetString("res_Alert_Settings");
			alertInfo.HelpURL = token.HelpLinkCode;
			alertInfo.HelpURLText = token.HelpLinkCode;




			// Now we will collect all of the links and set them up for the alert view to process.
			// First we get a image for the alert view for this alert.
			Image warning_bmp = null;
			
			// Severities with no case here, including "Normal", leave the icon null, and the popup
			// is built without one.
			if (alertInfo.Severity == "Error")
			{
				warning_bmp = this.GetBMP(@"Alerts.resources.images.msgerr.bmp");
			}
			else if (alertInfo.Severity == "Warning")
			{
				warning_bmp = this.GetBMP(@"Alerts.resources.images.msgwarn.bmp");
			}
			else if (alertInfo.Severity == "Normal")
			{
				// Someday we could have an image for this alert
			}
			else if(alertInfo.Severity == "PrinterWarning")
			{
				warning_bmp = this.GetBMP(@"Alerts.resources.images.msgwarn.bmp");
			}
			else if(alertInfo.Severity == "SupplyWarning")
			{
				warning_bmp = this.GetBMP(@"Alerts.resources.images.msgwarn.bmp");
			}
			else if(alertInfo.Severity == "PrinterError")
			{
				warning_bmp = this.GetBMP(@"Alerts.resources.images.msgerr.bmp");
			}
			else if(alertInfo.Severity == "SupplyError")
			{
				warning_bmp = this.GetBMP(@"Alerts.resources.images.msgerr.bmp");
			}

			// see if it has a fraud link.
			if (token.FraudLinkPresent == true)
			{
				// This link is meant to deal with counterfit hp consumables.
				alertInfo.FraudInfoURLText = stringFactory.GetString("res_Fraud_Information");
			    // The URL comes from the device's dynamic data and may be null if the device does
			    // not supply it.
			    alertInfo.FraudInfoURL = (string)ClientDevice["suppliesFraudInfoURL"];

			}

			// Now add the supplies ordering link.
			string supOrdering = stringFactory.GetString("res_508_supplies_ordering");
			alertInfo.OrderSuppliesURL = (string)ClientDevice["directIESOLink"];
			alertInfo.OrderSuppliesURLText = supOrdering;
						
			// See if the supplies status link has been turned on for this device.
			if (token.SuppliesStatusLinkPresent == true)
			{
				string suppliesStatus = stringFactory.GetString("res_Supplies_Status");
				alertInfo.SuppliesStatusURL = "SuppliesStatus";
				alertInfo.SuppliesStatusURLText = suppliesStatus;
			}

			// See if the return and recycling link has been turned on for this device.
			if (token.ReturnAndRecyclingLinkPresent == true)
			{
				alertInfo.ReturnAndRecyclingURLText = stringFactory.GetString("res_Recycle_Alert_Link_Text");
				alertInfo.ReturnAndRecyclingURL = (string)ClientDevice["suppliesReturnAndRecyclingURL"];
			}
			
			// See if the supplies offers link has been turned on for this device.
			if (token.SuppliesOffersLinkPresent == true)
			{
				alertInfo.ShowSuppliesOffersLink = true;
			}

			Image deviceImage = null;
			NewPopupAlert popupAlert = null;

			// Now lets take care of the device picture for this alert.
			bool useModelPicture = false;
			// A token-specific picture wins over the device's default alert picture, which in turn
			// wins over the icon file. Only the token picture sets useModelPicture.
			if (token.DynamicPicture == null)
			{
				string	defaultAlertPicture = (string)ClientDevice["DefaultAlertPicture"];
				if (defaultAlertPicture != null)
				{
					deviceImage = this.GetDeviceImage(defaultAlertPicture);
				}
				else
				{
					// Get the normal thumbnail for the device.
					string devicePictureURL = (string)ClientDevice["iconURL"];
						
					// Get the last index of '/' to strip off the path info, we just want the file name and extension.
					int lastIndex = devicePictureURL.LastIndexOf(@"/");
					// LastIndexOf returns -1 when there is no '/', so the increment makes the
					// start 0 and the whole string is used. For example, "img/dev/x.gif" gives
					// "x.gif", and "x.gif" stays "x.gif".
					lastIndex++;
					string devicePicture = devicePictureURL.Substring(lastIndex);

					deviceImage = this.GetDeviceImage(devicePicture);
				}
			}
			else
			{
				useModelPicture = true;
				deviceImage = GetDeviceImage(token.DynamicPicture);
			}
			//New Popup alert
			popupAlert = new NewPopupAlert(alertInfo, deviceImage, useModelPicture, warning_bmp, this._carePack,ClientDevice);
			// Only supply warnings keep the default button layout; every other severity moves the
			// buttons.
			if (alertInfo.Severity != "SupplyWarning")
				popupAlert.ChangeButtonPosition();
			popupAlert.PopupCallBackEvent += new NewPopupAlert.PopupCallBackHandler(this.PopupCallBackEvent);
			
			bool isPopup = false;
			bool isSystray = false;
	
			// Should we pop this up?
			if (IsPopup == true && _reinitalizeSnoozedAlertsState == false)
			{
				isPopup = true;
				// TopMost is set just long enough for Show to bring the popup above other windows,
				// then cleared so it does not stay pinned over the user's work. Activate then
				// gives it focus.
				popupAlert.TopMost = true;
				popupAlert.Show();
				popupAlert.TopMost = false;
				popupAlert.Activate();
			}


			// See if we should place this on the systray
			if (IsSystray == true && _reinitalizeSnoozedAlertsState == false)
			{
				isSystray = true;
				FireNotifyDeviceIsInErrorEvent(token);
			}

			// Now see if we showed either the systray message or a popup.
			if ( (isSystray == true) || (isPopup == true))
			{
				// IsShowing and HaveShown are set together from whether anything was actually
				// displayed. RetractAlert only closes a popup whose token has IsShowing true.
				token.IsShowing = true;
				token.HaveShown = true;
			}
			else
			{
				token.IsShowing = false;
				token.HaveShown = false;				
			}

			// Remember to hold onto the AlertInfo object for later on.
			token.AlertInfo = alertInfo;

			HPDebug.DebugOutput.WriteLine("StateDevice() CreateAlertInfoAndExecute <<", DebugLevel.Alerts);			
			// The popup is returned even when it was never shown, so the caller owns it in either
			// case.
			return (popupAlert);
		}

		private void PopupCallBackEvent(NewPopupAlert callbackPopup) 
		{
			HPDebug.DebugOutput.WriteLine("StateDevice() PopupCallBackEvent >>", DebugLevel.Alerts);

			// The popup is matched back to its token by reference, so the token must already hold
			// this popup in PopupAlert. Errors fall through the switch untouched, because only
			// warnings can be snoozed.
			foreach (AlertToken tok in _listOfDisplayedAlerts)
			{
				if (tok.PopupAlert == callbackPopup)
				{
					int result ;
															
					
					// Get the severity for this error.
					string severity = tok.Severity;

					switch (severity)
					{
						case "Warning":
						case "PrinterWarning":
						case "SupplyWarning":
							// The result is a count of hours; -1 means the user declined or the
							// dialog failed.
							result = callbackPopup.SnoozeDelayTime();
							if (result != -1)
							{
								// The TimeSpan arguments are days, hours, minutes, seconds,
								// milliseconds, so the result lands in hours. For example, 4 at
								// 10:00 gives a show time of 14:00.
								tok.AlertInfo.TimeSpanTillShow = new TimeSpan(0, result, 0, 0, 0);
								tok.AlertInfo.SpecificTimeToShow = DateTime.Now;
								tok.AlertInfo.SpecificTimeToShow = tok.AlertInfo.SpecificTimeToShow.Add (tok.AlertInfo.TimeSpanTillShow);
								tok.AlertInfo.Repopup = true;
								_numberOfSnoozedAlerts++;
								// The parent records the snooze by device port and error codes,
								// which keeps it alongside the local count and timer.
								_parent.AddSnoozedAlert(DevPort, tok.AlertInfo.SpecificTimeToShow, tok.AlertInfo.TimeSpanTillShow, tok.ErrorCodes);
   
								CreateSnoozeTimer();
								HPDebug.DebugOutput.WriteLine("StateDevice() PopupCallBackEvent :: User opted in with the snooze function for {0} hours.", DebugLevel.Alerts, result);
							}
							else
							{
								HPDebug.DebugOutput.WriteLine("StateDevice() PopupCallBackEvent :: User declined snooze function, or something failed.", DebugLevel.Alerts);
							}
							break;
					}
				}
			}
			HPDebug.DebugOutput.WriteLine("StateDevice() PopupCallBackEvent <<", DebugLevel.Alerts);
		}

		/// <summary>
		/// This will take the alertID and retract the alert by hiding it from the user.
		/// </summary>
		/// <param name="AlertID">The ID of the alert we want to remove.</param>
        protected override void RetractAlert(int AlertID)
        {
            HPDebug.DebugOutput.WriteLine("StateDevice() RetractAlert >>", DebugLevel.Alerts);

            // AlertID is an index into _listOfDisplayedAlerts, not the AlertInfo.Id, so it must be
            // in range for the current list.
            AlertToken tok = (AlertToken)_listOfDisplayedAlerts[AlertID];

            // Retract the popup.
            if (tok.PopupAlert != null)
            {
                if (tok.IsShowing == true)
                {
                	// The callback is unhooked before Close so a closing popup cannot start a
                	// snooze for an alert being withdrawn.
                	tok.PopupAlert.PopupCallBackEvent -= new NewPopupAlert.PopupCallBackHandler(this.PopupCallBackEvent);
                    tok.PopupAlert.Close();
                    tok.IsShowing = false;
                }
            }

            // Retract the systray.
            FireNotifyDeviceIsOutOfErrorEvent(tok);

            HPDebug.DebugOutput.WriteLine("StateDevice() RetractAlert <<", DebugLevel.Alerts);
        }


       /// <summary>
		/// The parent class handles the bulk of the alert timer tick, except for the checking of the device.  This is due to the fact that the 
		/// device check is set by the class type.
		/// </summary>
		/// <param name="sender">N/A</param>
		/// <param name="e">N/A</param>
		public override void OnAlertTimerTick(Object sender, EventArgs e)
		{
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick >>", DebugLevel.Timers, DevPort);

			// Start off by grabbing the device state.
			AlertTree alertingPrinterTree = this.CheckPrinterAlertState();
			
			// If the device is not in a alert state or the error goes away then...
			if (alertingPrinterTree == null)
			{
				// An exception while fetching the tree also yields null here, so failed reads
				// count toward the ready streak the same as a ready device.
				_readySeen++;
				
				HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick :: No Error state seen in Alert Tree" , DebugLevel.Timers, DevPort);

				// We wait for 2 consecutive 'not in a error' before destroying the alert timer instance.
				if (2 == _readySeen)
				{
					HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick :: Second time around seeing no error in the Alert Tree." , DebugLevel.Timers,DevPort);
					_readySeen = 0;
					this.DestroyAlertTimer();
				}

				// Check to see if there is a alert that is showing but if it is showing, is it a warning.
				bool isWarningshowing = false;
				if (_listOfDisplayedAlerts != null)
				{
					foreach (AlertToken tok in _listOfDisplayedAlerts)
					{
						if (tok.IsShowing == true)
						{
							// Get the severity for this error.
							string severity = tok.Severity;

							switch (severity)
							{
								// It is a warning, so we don't retract it.
								case "Warning":
								case "PrinterWarning":
								case "SupplyWarning":
									isWarningshowing = true;
									break;
								default:
									// It is not a warning so we need to retract it.
									this.RetractAlert(_listOfDisplayedAlerts.IndexOf(tok));
									break;
							}
						}
					}

					this.RemovePrinterErrorsFromList();
				}

				// Also in the warning state, we need the The whole Alert tree is brought down so we can process the warnings to the same
				// level as the errors.  ** I Know this is redundant code.  This is on purpose to provide a very high level of 'odd' device
				// procesing that might happen.  This code should be fail safe code.
				if (isWarningshowing == true || (isWarningshowing == false && (_listOfDisplayedAlerts == null || _listOfDisplayedAlerts.Count == 0)))
				{
					// This returns a tree only when DeviceReady is 1, which is the opposite of
					// CheckPrinterAlertState.
					alertingPrinterTree = this.CheckPrinterWarningState();

					// If the tree is not null then process the alerts else we should just delete all of the 'snoozed' alerts that are 'live' for this dev address.
					if (alertingPrinterTree != null)
					{
						AlertTreeSupplyStatus	supplyStatus = alertingPrinterTree.SupplyStatus;
						AlertTreeStatus[]		deviceStatus = alertingPrinterTree.DeviceStatus;
						AlertTreeEmailAlerts	emailAlerts = alertingPrinterTree.EmailAlerts;

						ArrayList tokenizedAlertTreeStatus = this.TokenizeAlertTreeStatus(deviceStatus, emailAlerts);
						AlertProcessingTools alertHandler = new AlertProcessingTools(tokenizedAlertTreeStatus, supplyStatus, ClientDevice);

						// See if the user wants to see the printing alerts.
						if (IsPrintingAlerts == false)
						{
							this.ModifyAlertTokenList(alertHandler, "PrinterError");
						}

						// See if the user wants to see the supplies error alerts.
						if (IsSuppliesAlertsErrors == false)
						{
							this.ModifyAlertTokenList(alertHandler, "SupplyError");
						}

						// See if the user wants to see the supplies warning alerts.
						if (IsSuppliesAlertsWarnings == false)
						{
							this.ModifyAlertTokenList(alertHandler, "SupplyWarning");
						}

						this.ProcessCurrentAlertsTreeInfo(alertHandler);
					}
					else
					{
						HPDebug.DebugOutput.WriteLine("StateDevice:: OnAlertTimerTick:: Can't get tree means no warnings peel off the snoozed for this device?", DebugLevel.Timers);
					}
				}
				else
				{
					HPDebug.DebugOutput.WriteLine("StateDevice:: OnAlertTimerTick:: No alerts are present at all. No errors no warnings", DebugLevel.Timers);
				}			
			}
			else
			{
				HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick :: Nope still in error state." , DebugLevel.Timers, DevPort);
				// Any error reading restarts the two-tick ready count from zero.
				_readySeen = 0;

				HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick :: Device is in an alert state. Process further." , DebugLevel.Timers,DevPort);

				// This will get the important data for us to process.
				AlertTreeSupplyStatus	supplyStatus = alertingPrinterTree.SupplyStatus;
				AlertTreeEmailAlerts	emailAlerts = alertingPrinterTree.EmailAlerts;
				AlertTreeStatus[]		deviceStatus = alertingPrinterTree.DeviceStatus;
										
				// This does the work of turning the device status into a ArrayList of AlertToken objects.
				ArrayList tokenizedAlertTreeStatus = this.TokenizeAlertTreeStatus(deviceStatus, emailAlerts);

				// This returns an object that has some important alert processing tools.
				AlertProcessingTools alertHandler = new AlertProcessingTools(tokenizedAlertTreeStatus, supplyStatus, ClientDevice);

				// See if the user wants to see the printing alerts.
				if (IsPrintingAlerts == false)
				{
					ModifyAlertTokenList(alertHandler, "PrinterError");
				}

				// See if the user wants to see the supplies error alerts.
				if (IsSuppliesAlertsErrors == false)
				{
					this.ModifyAlertTokenList(alertHandler, "SupplyError");
				}

				// See if the user wants to see the supplies warning alerts.
				if (IsSuppliesAlertsWarnings == false)
				{
					this.ModifyAlertTokenList(alertHandler, "SupplyWarning");
				}


				// Now process the alerts that we have left over from the above processing and the base class.
				this.ProcessCurrentAlertsTreeInfo(alertHandler);

				// Some good old garbage collection.
				alertHandler = null;
			}

            // This runs on every tick, whichever branch was taken.
            AppUtilities.RefreshMemory();

			HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick <<", DebugLevel.Timers, DevPort);
		}


		/// <summary>
		/// The parent class handles the bulk of the email alert timer tick, except for the checking of the device.  This is due to the fact that the 
		/// device check is set by the class type.
		/// </summary>
		/// <param name="sender">N/A</param>
		/// <param name="e">N/A</param>
		public override void OnEmailAlertTimerTick(Object sender, EventArgs e)
		{
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnEmailAlertTimerTick >>", DebugLevel.Timers, DevPort);

			// Start off by grabbing the device state.
			AlertTree alertingPrinterTree = this.CheckPrinterAlertState();
			
			// If the device is not in a alert state or the error goes away then...
			if (alertingPrinterTree == null)
			{
				_readySeen++;
				
				HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnEmailAlertTimerTick :: No Error state seen in Alert Tree" , DebugLevel.Timers, DevPort);

				// We wait for 2 consecutive 'not in a error' before clearing the list of sent email alerts.
				if (2 == _readySeen)
				{
					HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnEmailAlertTimerTick :: Second time around seeing no error in the Alert Tree." , DebugLevel.Timers,DevPort);
					_readySeen = 0;
					// Clearing the list lets the same alerts be e-mailed again if the device fails
					// later, but only after two consecutive ready ticks.
					if(this._listOfSentEmailAlerts != null)
						_listOfSentEmailAlerts.Clear();
				}
			}
			else
			{
				HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick :: Nope still in error state." , DebugLevel.Timers, DevPort);
				_readySeen = 0;

				HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick :: Device is in an alert state. Process further." , DebugLevel.Timers,DevPort);

				// This will get the important data for us to process.
				AlertTreeStatus[]		deviceStatus = alertingPrinterTree.DeviceStatus;
				AlertTreeEmailAlerts	emailAlerts = alertingPrinterTree.EmailAlerts;
				ArrayList tokenizedAlertTreeStatus = this.TokenizeAlertTreeStatus(deviceStatus, emailAlerts);
				AlertTreeSupplyStatus	supplyStatus = alertingPrinterTree.SupplyStatus;
				
				AlertProcessingTools alertHandler = new AlertProcessingTools(tokenizedAlertTreeStatus, supplyStatus, ClientDevice);
				// AddEmailAlerts may add new tokens to _listOfSentEmailAlerts, and only tokens
				// with HaveShown false get an e-mail below. This keeps each alert to one message
				// per error episode.
				this.AddEmailAlerts(alertHandler);
				// The loop reads both lists by the same index i, so the copy must be taken after
				// AddEmailAlerts and nothing may change the list during the loop.
				ArrayList tempSent =(ArrayList) this._listOfSentEmailAlerts.Clone();

				for(int i = 0; i < this._listOfSentEmailAlerts.Count; i++)
				{
					AlertToken originalToken = (AlertToken) this._listOfSentEmailAlerts[i];
					AlertToken tempToken = (AlertToken)tempSent[i];
					
					if (originalToken.HaveShown == false)
					{
						this.SendEmail(originalToken);
						tempToken.HaveShown = true;
					}

				}
				this._listOfSentEmailAlerts = tempSent;
			}
			AppUtilities.RefreshMemory();
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) OnAlertTimerTick <<", DebugLevel.Timers, DevPort);
		}

		/// <summary>
		/// Returns the tree only when the device reports DeviceReady other than 1. A ready device,
		/// a fetch error text, a null tree or an exception all give null, so callers cannot
		/// tell a failure from a ready device.
		/// </summary>
		protected AlertTree CheckPrinterAlertState()
		{
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) CheckPrinterAlertState >>", DebugLevel.Alerts, DevPort);
			AlertTree alertingPrinterTree = null;

			string error;
            
			// Get the most recent alert tree.
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) CheckPrinterAlertState :: Getting alerts tree for processing from the device." , DebugLevel.Alerts,DevPort);
            
			AlertTree alertTree = null;
            
			try
			{                
				// The out string carries an error text from the fetch. A non-null value means the
				// tree is discarded even if one came back.
				alertTree = (AlertTree)AppUtilities.GetDynamicObject(_clientDevice,"AlertTree", -1, out error);
				if (error == null && alertTree != null)
				{
					if (alertTree.DeviceReady != 1)
					{
						alertingPrinterTree = alertTree;
					}
				}				
			}
			catch (Exception e)
			{
				HPDebug.DebugOutput.WriteLine("StateDevice({0}) CheckPrinterAlertState exception: {1}", DebugLevel.Alerts, DevPort, e.Message);
			}

			HPDebug.DebugOutput.WriteLine("StateDevice({0}) CheckPrinterAlertState <<", DebugLevel.Alerts, DevPort);
			return (alertingPrinterTree);
		}

		/// <summary>
		/// This is the inverse of CheckPrinterAlertState. It returns a tree only when DeviceReady
		/// is 1, so warnings can be read from a device that is otherwise ready. Failures also give
		/// null.
		/// </summary>
		protected AlertTree CheckPrinterWarningState()
		{
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) CheckPrinterWarningState >>", DebugLevel.Alerts, DevPort);

			AlertTree alertingPrinterTree = null;

			// Get the most recent alert tree.
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) CheckPrinterWarningState :: Getting alerts tree for processing from the device." , DebugLevel.Alerts,DevPort);

            try
			{
			    string error;
			    AlertTree alertTree = (AlertTree)AppUtilities.GetDynamicObject(ClientDevice, "AlertTree", -1, out error);													 
				if (error == null && alertTree != null)
				{
					if (alertTree.DeviceReady == 1)
					{
						alertingPrinterTree = alertTree;
					}
				}				
			}
			catch (Exception e)
			{
				HPDebug.DebugOutput.WriteLine("StateDevice({0}) CheckPrinterWarningState exception: {1}", DebugLevel.Alerts, DevPort, e.Message);
			}

			HPDebug.DebugOutput.WriteLine("StateDevice({0}) CheckPrinterWarningState <<", DebugLevel.Alerts, DevPort);
			return (alertingPrinterTree);
		}

		/// <summary>
		/// This method is used to convert a AlertTreeStatus structure into a collection so firther processing can be done.
		/// </summary>
		/// <param name="ATS">The AlertTreeStatus structure we want tokenized.</param>
		/// <returns>A ArrayList object cotaining the tokenized collection (AlertTokens).</returns>
		protected ArrayList TokenizeAlertTreeStatus(AlertTreeStatus[] ATS, AlertTreeEmailAlerts ATEA)
		{
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) TokenizeAlertTreeStatus >>",DebugLevel.Alerts, DevPort);

			ArrayList tokenizedAlertTreeStatus = new ArrayList();
			
			// Some times we will get a bogus entry at the top or bottom of the alert tree.  We need to 'clean' it out before processing or it will
			// cause the app to fail.  Only 1 has been seen so this code is very crude.

			for (int i=0; i < ATS.Length; i++)
			{
				// Code 0 separates groups. A non-zero code starts a token, and the non-zero codes
				// that follow it are added to that token until a 0 or the end of the array. For
				// example, [5, 7, 0, 9] gives one token (5, 7) and another (9).
				if (0 != ATS[i].Code)
				{
					// The status codes located between -1993 and -2000 are ccc or color cartrige change codes.
					// These are ignored for now, so don't build a token for those.
					if ( (!(-2000 <= ATS[i].Code && ATS[i].Code <= -1993)) )
					{
						AlertToken atok = new AlertToken(ATS[i].Code, ATEA);
	
						// The index moves past the lead before the inner loop. On exit it sits on
						// the terminating 0, and the outer loop's own increment then steps over
						// it.
						i++;
						// We have to go to the next one into a temp value so we do not cause a overrun of the array limit.
						bool isthereNoise = (i < ATS.Length && ( -2000 <= ATS[i].Code && ATS[i].Code <= -1993));
                        while (i < ATS.Length && ATS[i].Code != 0 && !isthereNoise)
                        {
                            atok.Add(ATS[i].Code);
							i++;
							
							// This stop keeps i from reading past the array. The while condition
							// checks the same bound again.
							if (i >= ATS.Length)
							{
								break;
							}
                        }
						tokenizedAlertTreeStatus.Add(atok);
					}
				}
			}
			HPDebug.DebugOutput.WriteLine("StateDevice({0}) TokenizeAlertTreeStatus <<",DebugLevel.Alerts, DevPort);
            return tokenizedAlertTreeStatus;
		}

		#endregion
	}
}
