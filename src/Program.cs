using System;
using System.Windows.Forms;
using Com.HP.App.HPTools;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// The start of the program.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Watches one printer: Alerts.exe host:port "friendly name" "port name" [SMTP server].
		/// The device saved for the port is loaded, or a new one made, and saved.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("Usage: Alerts.exe <host:port> <friendly name> <port name> [<SMTP server>]");
				return;
			}
			StateManager stateManager = new StateManager();
			PLSXMLStateDevice device = (PLSXMLStateDevice)PersistenceManager.GetObject(args[2], "StateDevice");
			if (device == null)
			{
				device = new PLSXMLStateDevice(args[0], args[1], args[2], stateManager);
			}
			else
			{
				device.InitializeDevice(args[0], args[1], args[2], stateManager);
			}
			if (args.Length > 3)
			{
				device.EmailAlerts.SMTPServer = args[3];
			}
			PersistenceManager.SetObject(args[2], "StateDevice", device);

			device.BeginAlertsSequence(false, false, false, false);
			Application.Run();
		}
	}
}
