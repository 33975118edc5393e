using System;

namespace Com.HP.App.HPTools
{
	/// <summary>
	/// A string kept by the PersistenceManager.
	/// </summary>
	[Serializable()]
	public class PersistedString
	{
		private string _stringValue;

		/// <summary>
		/// Constructs a persisted string holding the given value.
		/// </summary>
		/// <param name="value">The value to keep.</param>
		public PersistedString(string value)
		{
			_stringValue = value;
		}

		/// <summary>
		/// The value kept.
		/// </summary>
		public string StringValue
		{
			get { return _stringValue; }
		}
	}
}
