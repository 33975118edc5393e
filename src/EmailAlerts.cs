using System;
using System.Net.Mail;
using Com.HP.App.HPAppTools;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// Sends a printer's alerts by e-mail.
	/// </summary>
	public abstract class EmailAlerts
	{
		/// <summary>The printer.</summary>
		protected ClientDevice _theDevice;

		/// <summary>The program's string table.</summary>
		protected StringFactory _sf;

		/// <summary>The SMTP server; null until set.</summary>
		protected string _smtpServer;

		/// <summary>The sender's name.</summary>
		protected string _fromAddress;

		/// <summary>
		/// Constructs the e-mail alerts of a printer.
		/// </summary>
		/// <param name="device">The printer, which holds a ViewProcessor.</param>
		public EmailAlerts(ClientDevice device)
		{
			_theDevice = device;
			_sf = ((ViewProcessor)device["ViewProcessor"]).StringFactory;
		}

		/// <summary>Reads the stored settings back.</summary>
		public abstract void InitializeEmailAlerts();

		/// <summary>The SMTP server the alerts go through.</summary>
		public abstract string SMTPServer { get; set; }

		/// <summary>Mails an alert to the addresses registered for it.</summary>
		public abstract void SendEmail(AlertToken token);

		/// <summary>
		/// Builds the message of an alert: from the sender at the SMTP server, the subject the
		/// printer's name and the first part of the message, the body the whole message.
		/// </summary>
		/// <param name="to">The address.</param>
		/// <param name="token">The alert.</param>
		protected MailMessage ConstructMessage(string to, AlertToken token)
		{
			MailMessage message = new MailMessage(new MailAddress(_fromAddress + "@" + _smtpServer, _fromAddress), new MailAddress(to));
			message.Subject = _theDevice.FriendlyName + ": " + token.StatusMessages[0];
			message.Body = string.Join("\r\n", token.StatusMessages);
			return message;
		}
	}
}
