using System;

namespace Com.HP.HPXML.Mapper
{
	/// <summary>
	/// The base of the mappers between a printer's settings pages and the program.
	/// </summary>
	public class UiElementMapper
	{
		/// <summary>The e-mail address slots of the printer; they index EmailAddressList.</summary>
		public enum UiEmailAddressIds
		{
			ADDRESS1 = 0,
			ADDRESS2 = 1
		}

		/// <summary>The alerts a printer can e-mail.</summary>
		public enum UiProductStatusAlertID
		{
			RequestToLoadPaperType,
			InstallSuppliesOrAccessories,
			DeviceIsAsleep,
			ErrorPrintingReceivedJob,
			PaperJam,
			DoorOpen,
			CartridgeLow,
			ServiceRequestedPowerCycleThePrinter,
			ServicePowerCyclePrinter,
			ServiceDevice,
			NotSupportedProduct,
			InvalidSuppliesError
		}

		/// <summary>The alert categories an e-mail address can be registered for.</summary>
		public enum UiEmailAlertList
		{
			ALERT_ATTENTION_REQUIRED,
			ALERT_CARTRIDGE_PROBLEM,
			ALERT_INTERVENTION_REQUIRED,
			ALERT_CANNOT_PRINT_JOB,
			ALERT_CLEAR_PAPER_PATH,
			ALERT_DOOR_OPEN,
			ALERT_CARTRIDGE_LOW,
			ALERT_GENERAL_SERVICE_REQUIRED,
			ALERT_TEST_EMAIL
		}
	}
}
