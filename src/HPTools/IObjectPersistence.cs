using System;

namespace Com.HP.App.HPTools
{
	/// <summary>
	/// An object that is kept by the PersistenceManager and knows the version of its stored form.
	/// </summary>
	public interface IObjectPersistence
	{
		/// <summary>
		/// The version of the stored form.
		/// </summary>
		Version Version { get; set; }
	}
}
