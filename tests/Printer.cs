using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

namespace Com.HP.App.Alerts.Tests
{
	/// <summary>
	/// The stand-in printer's pages (stubs/printer), served over HTTP on 127.0.0.1, with an alert
	/// tree the test sets.
	/// </summary>
	internal class Printer : IDisposable
	{
		public string Address;
		private HttpListener _listener = new HttpListener();
		private string _alertTree;

		public Printer()
		{
			// Port 0 lets the system pick a free port, which is released for HttpListener to take.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			Address = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			_listener.Prefixes.Add("http://" + Address + "/");
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>Sets the tree: DeviceReady and the status codes, with the stub's other parts.</summary>
		public void SetTree(int deviceReady, params int[] codes)
		{
			XmlDocument tree = new XmlDocument();
			tree.Load("printer/AlertTree.xml");
			tree.DocumentElement["DeviceReady"].InnerText = deviceReady.ToString();
			XmlElement status = tree.DocumentElement["DeviceStatus"];
			// RemoveAll drops DeviceStatus's children and attributes before the codes are added in
			// order.
			status.RemoveAll();
			foreach (int code in codes)
			{
				XmlElement element = tree.CreateElement("AlertTreeStatus");
				element.SetAttribute("Code", code.ToString());
				status.AppendChild(element);
			}
			// The serving thread reads this string on each AlertTree.xml request.
			_alertTree = tree.OuterXml;
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				string page = context.Request.Url.AbsolutePath.TrimStart('/');
				// Any other page is read from the printer folder on every request.
				byte[] body = System.Text.Encoding.UTF8.GetBytes(page == "AlertTree.xml" ? _alertTree : File.ReadAllText("printer/" + page));
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}

	/// <summary>
	/// An SMTP server on 127.0.0.2:25 that keeps "recipient subject" of each message it receives.
	/// </summary>
	internal class MailServer : IDisposable
	{
		public ArrayList Mails = ArrayList.Synchronized(new ArrayList());
		private TcpListener _listener = new TcpListener(IPAddress.Parse("127.0.0.2"), 25);

		public MailServer()
		{
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			TcpClient client;
			while (Accept(out client))
			{
				using (client)
				{
					StreamReader reader = new StreamReader(client.GetStream());
					StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
					writer.WriteLine("220 test");
					string line, to = null;
					while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
					{
						if (line.StartsWith("RCPT"))
						{
							// Keeps the text from '<' to the end of the line; a later RCPT
							// replaces it.
							to = line.Substring(line.IndexOf('<'));
						}
						else if (line == "DATA")
						{
							writer.WriteLine("354 go on");
							string subject = null;
							// Reads the message until the lone "." line. "Subject: Office printer:
							// Door open" leaves "Office printer: Door open".
							while ((line = reader.ReadLine()) != ".")
							{
								if (line.StartsWith("Subject: ")) subject = line.Substring(9);
							}
							Mails.Add(to + " " + subject);
						}
						// Every command that isn't QUIT is answered 250, including the end of a
						// message.
						writer.WriteLine("250 ok");
					}
					writer.WriteLine("221 bye");
				}
			}
		}

		private bool Accept(out TcpClient client)
		{
			// After Stop the accept throws, and the serving loop ends.
			try { client = _listener.AcceptTcpClient(); return true; }
			catch (SocketException) { client = null; return false; }
		}

		public void Dispose()
		{
			_listener.Stop();
		}
	}
}
