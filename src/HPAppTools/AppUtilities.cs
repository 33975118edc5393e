using System;
using System.Net;
using System.Xml.Serialization;
using Com.HP.App.HPToolkit.HPDevice;

namespace Com.HP.App.HPAppTools
{
	/// <summary>
	/// Tools the program uses to read a printer's dynamic data.
	/// </summary>
	public static class AppUtilities
	{
		/// <summary>
		/// Reads the printer's page name.xml into the Com.HP.HPXML.PLSXML class of that name.
		/// </summary>
		/// <param name="device">The printer.</param>
		/// <param name="name">The name of the page and of its class, such as AlertTree.</param>
		/// <param name="timeout">The timeout in milliseconds; -1 for the default.</param>
		/// <param name="error">Null, or the message of a failed fetch.</param>
		/// <returns>The object read, or null when the fetch failed.</returns>
		public static object GetDynamicObject(ClientDevice device, string name, int timeout, out string error)
		{
			error = null;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + device.Address + "/" + name + ".xml");
				if (timeout != -1)
				{
					request.Timeout = timeout;
				}
				using (WebResponse response = request.GetResponse())
				{
					XmlSerializer serializer = new XmlSerializer(Type.GetType("Com.HP.HPXML.PLSXML." + name));
					return serializer.Deserialize(response.GetResponseStream());
				}
			}
			catch (Exception e)
			{
				error = e.Message;
				return null;
			}
		}

		/// <summary>
		/// Frees what the program no longer uses, with a full garbage collection.
		/// </summary>
		public static void RefreshMemory()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}
}
