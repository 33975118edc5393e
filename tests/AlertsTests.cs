/*
 * Drives the alert pipeline end to end against a local HTTP printer. Each test instance gets its
 * own printer on a free loopback port, a new StateManager and a PLSXMLStateDevice keyed by a fresh
 * GUID port, so tests don't share snoozes or stored settings. A test sets the printer's alert
 * tree, then calls BeginAlertsSequence and the timer-tick handlers directly instead of waiting for
 * timers. It then checks the device's displayed-alert list, the open NewPopupAlert forms, the
 * systray icon and the mails caught by MailServer. With parallel runs turned off,
 * Application.OpenForms only holds the running test's popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Com.HP.App.HPTools;
using Xunit;
using Alert = Com.HP.HPXML.Mapper.UiElementMapper.UiProductStatusAlertID;
using Category = Com.HP.HPXML.Mapper.UiElementMapper.UiEmailAlertList;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.HP.App.Alerts.Tests
{
	/// <summary>
	/// The jobs, through PLSXMLStateDevice as the program joins it, against the stand-in printer.
	/// </summary>
	public class AlertsTests : IDisposable
	{
		private Printer _printer = new Printer();
		private StateManager _manager = new StateManager();
		/// <summary>
		/// Keys both the StateManager snoozes and the PersistenceManager entries, so a stored
		/// device from one test is never read back by another.
		/// </summary>
		private string _port = Guid.NewGuid().ToString();
		private PLSXMLStateDevice _device;

		/// <summary>
		/// Runs once before the first instance is built, so the variable is set before any device
		/// reads or writes settings.
		/// </summary>
		static AlertsTests()
		{
			// The stored settings go to a folder of the test run's own.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "alerts-tests"));
		}

		public AlertsTests()
		{
			// This friendly name comes back in the mail subject that the mail test checks.
			_device = new PLSXMLStateDevice(_printer.Address, "Office printer", _port, _manager);
		}

		/// <summary>
		/// Popups are disposed from a copied list, because Application.OpenForms changes as forms
		/// go away.
		/// </summary>
		public void Dispose()
		{
			foreach (Form popup in Popups())
			{
				popup.Dispose();
			}
			_manager._notifyIcon.Dispose();
			_printer.Dispose();
		}

		/// <summary>
		/// Returns a snapshot of the open NewPopupAlert forms; callers may close or dispose them
		/// while looping.
		/// </summary>
		private static ArrayList Popups()
		{
			ArrayList popups = new ArrayList();
			foreach (Form form in Application.OpenForms)
			{
				if (form is NewPopupAlert) popups.Add(form);
			}
			return popups;
		}

		/// <summary>
		/// Lists each displayed token's ErrorCodes in list order, so a grouped alert appears as one
		/// string such as "10,11".
		/// </summary>
		private string[] Displayed()
		{
			ArrayList codes = new ArrayList();
			foreach (AlertToken token in _device._listOfDisplayedAlerts)
			{
				codes.Add(token.ErrorCodes);
			}
			return (string[])codes.ToArray(typeof(string));
		}

		/// <summary>
		/// Returns the first displayed token whose codes string matches exactly, or null when none
		/// does.
		/// </summary>
		private AlertToken Token(string codes)
		{
			foreach (AlertToken token in _device._listOfDisplayedAlerts)
			{
				if (token.ErrorCodes == codes) return token;
			}
			return null;
		}

		[Fact]
		public void ErrorShowsAPopupAndABalloonForEachAlert()
		{
			// DeviceReady 0 with codes 10, 11, 0, 20, 0: each zero ends a group, giving the two
			// alerts "10,11" and "20".
			_printer.SetTree(0, 10, 11, 0, 20, 0);
			_device.BeginAlertsSequence(false, false, false, false);

			Assert.Equal(new string[] {"10,11", "20"}, Displayed());
			Assert.Equal(2, Popups().Count);
			Assert.True(Token("20").PopupAlert.Visible);
			Assert.True(_manager._notifyIcon.Visible);
		}

		[Fact]
		public void PopupShowsTheMessageInTwoOrThreePartsAndTheLinks()
		{
			_printer.SetTree(0, 10, 0, 20);
			_device.BeginAlertsSequence(true, false, false, false);

			AlertInfo door = Token("10").AlertInfo, jam = Token("20").AlertInfo;
			Assert.Equal("Door open\r\nPrinting has stopped.", door.ShortDescription);
			Assert.Equal("Close the printer's door to go on printing.", door.LongDescription);
			Assert.Equal("Paper jam", jam.ShortDescription);
			Assert.StartsWith("Open the door", jam.LongDescription);
			Assert.Equal("Stand-in Printer 1000", jam.DevModel);

			List<object> texts = new List<object>(), targets = new List<object>();
			foreach (Control control in Token("20").PopupAlert.Controls)
			{
				texts.Add(control.Text);
				if (control is LinkLabel) targets.Add(((LinkLabel)control).Links[0].LinkData);
			}
			Assert.Contains("Paper jam", texts);
			Assert.Contains(jam.LongDescription, texts);
			Assert.Contains("Order supplies", texts);
			Assert.Contains("https://www.example.com/supplies/order", targets);
			Assert.Contains("https://www.example.com/help/paper-jam", targets);
		}

		[Fact]
		public void TreeSplitsIntoGroupsOnZeroAndSkipsColourCartridgeChanges()
		{
			// Trace: the group holding only -1995 yields no alert, the group 10, -1993 keeps just
			// "10", then "20,21" and "30" follow.
			_printer.SetTree(0, -1995, 0, 10, -1993, 0, 20, 21, 0, 30);
			_device.BeginAlertsSequence(true, false, false, false);

			Assert.Equal(new string[] {"10", "20,21", "30"}, Displayed());
		}

		[Theory]
		[InlineData("IsPrintingAlerts", "20")]
		[InlineData("IsSuppliesAlertsErrors", "50")]
		[InlineData("IsSuppliesAlertsWarnings", "40")]
		public void AlertsTheUserTurnedOffAreNotShown(string preference, string hidden)
		{
			// Turns one bool preference off by name through reflection. Of the four single-code
			// alerts 10, 20, 40 and 50, only the one it covers is dropped.
			typeof(StateDevice).GetProperty(preference).SetValue(_device, false, null);
			_printer.SetTree(0, 10, 0, 20, 0, 40, 0, 50, 0);
			_device.BeginAlertsSequence(true, false, false, false);

			Assert.Equal(3, Displayed().Length);
			Assert.DoesNotContain(hidden, Displayed());
		}

		[Fact]
		public void TwoReadyPollsCloseErrorPopupsAndKeepWarnings()
		{
			_printer.SetTree(0, 10, 0, 40, 0);
			_device.BeginAlertsSequence(true, false, false, false);
			NewPopupAlert error = Token("10").PopupAlert, warning = Token("40").PopupAlert;

			// The tree now reports ready with only warning 40 left; two polls run before the
			// checks.
			_printer.SetTree(1, 40, 0);
			_device.OnAlertTimerTick(null, null);
			_device.OnAlertTimerTick(null, null);

			Assert.True(error.IsDisposed);
			Assert.False(warning.IsDisposed);
			Assert.Equal(new string[] {"40"}, Displayed());
			Assert.Equal(1, Popups().Count);
		}

		[Fact]
		public void ReadyPrinterShowsItsWarningAndASnoozedOneComesBackOnlyAtItsTime()
		{
			_printer.SetTree(1, 40, 0);
			_device.BeginAlertsSequence(true, false, false, false);
			_device.OnAlertTimerTick(null, null);
			NewPopupAlert popup = Token("40").PopupAlert;
			foreach (Control control in popup.Controls)
			{
				// Index 1 of the popup's combo box is the choice that snoozes for about an hour,
				// which the closing of the popup records.
				if (control is ComboBox) ((ComboBox)control).SelectedIndex = 1;
			}
			popup.Close();

			// The snooze is keyed by port and codes, so it holds for this device's "40" alert
			// only.
			Assert.True(_manager.IsAlertSnoozed(_port, "40"));
			_device.OnAlertTimerTick(null, null);
			_device.OnSnoozeTimerTick(null, null);
			Assert.Equal(0, Popups().Count);

			// Allows a minute of drift between the snooze time set on close and now.
			Assert.Equal(DateTime.Now.AddHours(1), Token("40").AlertInfo.SpecificTimeToShow, TimeSpan.FromMinutes(1));
			// Moving the show time to now makes the next snooze tick bring the popup back.
			Token("40").AlertInfo.SpecificTimeToShow = DateTime.Now;
			_device.OnSnoozeTimerTick(null, null);
			Assert.Equal(1, Popups().Count);
		}

		[Fact]
		public void AlertIsMailedOncePerEpisodeToTheAddressRegisteredForIt()
		{
			using (MailServer server = new MailServer())
			{
				_device.EmailAlerts.SMTPServer = "127.0.0.2";
				_printer.SetTree(0, 10, 0);
				// Two ticks within one error episode still yield a single mail.
				_device.OnEmailAlertTimerTick(null, null);
				_device.OnEmailAlertTimerTick(null, null);
				// Each entry pairs the angle-bracketed recipient with the subject, which carries
				// the friendly name and the alert's short text.
				Assert.Equal(new object[] {"<first@example.com> Office printer: Door open"}, server.Mails.ToArray());

				// A ready tree with no codes, polled twice, ends the episode, so the error that
				// follows is mailed again.
				_printer.SetTree(1);
				_device.OnEmailAlertTimerTick(null, null);
				_device.OnEmailAlertTimerTick(null, null);
				_printer.SetTree(0, 10, 0);
				_device.OnEmailAlertTimerTick(null, null);
				Assert.Equal(2, server.Mails.Count);
			}
		}

		[Fact]
		public void SmtpServerIsKeptForTheDevicePort()
		{
			_device.EmailAlerts.SMTPServer = "127.0.0.2";

			// A second EmailAlertsLEDM on the same ClientDevice reads the server back after
			// InitializeEmailAlerts. A device on another port starts with none.
			EmailAlertsLEDM again = new EmailAlertsLEDM(_device.ClientDevice);
			again.InitializeEmailAlerts();
			Assert.Equal("127.0.0.2", again.SMTPServer);
			Assert.Null(new PLSXMLStateDevice(_printer.Address, "Other", Guid.NewGuid().ToString(), _manager).EmailAlerts.SMTPServer);
		}

		/// <summary>
		/// Exposes the inherited IsRegisteredForAlert to the tests. For wraps the categories in an
		/// ArrayList, but passes null through when the params array itself is null.
		/// </summary>
		private class Registration : EmailAlertsLEDM
		{
			public Registration(PLSXMLStateDevice device) : base(device.ClientDevice) {}

			public bool For(Alert alert, params Category[] categories)
			{
				return IsRegisteredForAlert(categories == null ? null : new ArrayList(categories), alert);
			}
		}

		[Fact]
		public void EachCategoryCoversTheAlertsWrittenForIt()
		{
			Registration registered = new Registration(_device);

			Assert.True(registered.For(Alert.RequestToLoadPaperType, Category.ALERT_ATTENTION_REQUIRED));
			Assert.True(registered.For(Alert.InstallSuppliesOrAccessories, Category.ALERT_CARTRIDGE_PROBLEM));
			Assert.True(registered.For(Alert.DeviceIsAsleep, Category.ALERT_INTERVENTION_REQUIRED));
			Assert.True(registered.For(Alert.ErrorPrintingReceivedJob, Category.ALERT_CANNOT_PRINT_JOB));
			Assert.True(registered.For(Alert.PaperJam, Category.ALERT_CLEAR_PAPER_PATH));
			Assert.True(registered.For(Alert.DoorOpen, Category.ALERT_DOOR_OPEN));
			Assert.True(registered.For(Alert.CartridgeLow, Category.ALERT_CARTRIDGE_LOW));
			foreach (Alert service in new Alert[] {Alert.ServiceRequestedPowerCycleThePrinter, Alert.ServicePowerCyclePrinter, Alert.ServiceDevice, Alert.NotSupportedProduct})
			{
				Assert.True(registered.For(service, Category.ALERT_GENERAL_SERVICE_REQUIRED));
			}
			Assert.True(registered.For(Alert.InvalidSuppliesError, Category.ALERT_TEST_EMAIL));
			// One matching category among several is enough; when none match, as at the next line,
			// the result is false.
			Assert.True(registered.For(Alert.PaperJam, Category.ALERT_DOOR_OPEN, Category.ALERT_CLEAR_PAPER_PATH));

			Assert.False(registered.For(Alert.PaperJam, Category.ALERT_DOOR_OPEN, Category.ALERT_GENERAL_SERVICE_REQUIRED));
			// With no categories the params array is empty; the next line passes a null array.
			Assert.False(registered.For(Alert.DoorOpen));
			Assert.False(registered.For(Alert.DoorOpen, null));
		}

		/// <summary>
		/// Names of bool properties on StateDevice, set and read through reflection.
		/// </summary>
		private static readonly string[] Preferences = {"IsPopup", "IsSystray", "IsEmail", "IsSuppliesAlertsWarnings",
			"IsSuppliesAlertsErrors", "IsPrintingAlerts", "IsAlertSystemOn"};

		[Fact]
		public void PreferencesSurviveASaveAndALoadAndTheLoadedDeviceRuns()
		{
			foreach (string preference in Preferences)
			{
				typeof(StateDevice).GetProperty(preference).SetValue(_device, false, null);
			}
			// Saved under the device's port and the key "StateDevice"; the loaded object needs
			// InitializeDevice before it can poll.
			PersistenceManager.SetObject(_port, "StateDevice", _device);

			PLSXMLStateDevice loaded = (PLSXMLStateDevice)PersistenceManager.GetObject(_port, "StateDevice");
			loaded.InitializeDevice(_printer.Address, "Office printer", _port, _manager);
			foreach (string preference in Preferences)
			{
				Assert.False((bool)typeof(StateDevice).GetProperty(preference).GetValue(loaded, null), preference);
			}
			// The alert system is turned back on so the sequence runs. IsPopup stays off, so the
			// alert is listed but no popup opens.
			loaded.IsAlertSystemOn = true;
			_printer.SetTree(0, 10, 0);
			loaded.BeginAlertsSequence(true, false, false, false);
			Assert.Equal(1, loaded._listOfDisplayedAlerts.Count);
			Assert.Equal(0, Popups().Count);
		}

		[Fact]
		public void StoredVersionOtherThanOnePointZeroIsRefused()
		{
			_device.Version = new Version(2, 0);
			PersistenceManager.SetObject(_port, "StateDevice", _device);

			// Mono's BinaryFormatter wraps what the serialization constructor throws.
			Exception thrown = Record.Exception(() => PersistenceManager.GetObject(_port, "StateDevice"));
			// Accepts the SerializationException either bare or as the inner exception.
			Assert.IsType<SerializationException>(thrown is TargetInvocationException ? thrown.InnerException : thrown);
		}
	}
}
