using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Com.HP.App.HPTools
{
	/// <summary>
	/// Keeps objects by owner and name in one file in the user's application-data folder. Each
	/// object is stored in its own BinaryFormatter form, so one that cannot be read back does not
	/// spoil the others.
	/// </summary>
	public static class PersistenceManager
	{
		private static string _fileName = Path.Combine(Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Alerts"), "Alerts.dat");

		/// <summary>
		/// Returns the object stored under the owner and name, or null when nothing is stored.
		/// </summary>
		/// <param name="owner">The owner of the object, such as a device's port name.</param>
		/// <param name="name">The name of the object.</param>
		public static object GetObject(string owner, string name)
		{
			byte[] data = (byte[])ReadStore()[owner + "/" + name];
			if (data == null)
			{
				return null;
			}
			return new BinaryFormatter().Deserialize(new MemoryStream(data));
		}

		/// <summary>
		/// Stores the object under the owner and name, and writes the file.
		/// </summary>
		/// <param name="owner">The owner of the object, such as a device's port name.</param>
		/// <param name="name">The name of the object.</param>
		/// <param name="value">The object to keep.</param>
		public static void SetObject(string owner, string name, object value)
		{
			Hashtable store = ReadStore();
			MemoryStream data = new MemoryStream();
			new BinaryFormatter().Serialize(data, value);
			store[owner + "/" + name] = data.ToArray();

			Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
			using (FileStream file = File.Create(_fileName))
			{
				new BinaryFormatter().Serialize(file, store);
			}
		}

		private static Hashtable ReadStore()
		{
			if (!File.Exists(_fileName))
			{
				return new Hashtable();
			}
			using (FileStream file = File.OpenRead(_fileName))
			{
				return (Hashtable)new BinaryFormatter().Deserialize(file);
			}
		}
	}
}
