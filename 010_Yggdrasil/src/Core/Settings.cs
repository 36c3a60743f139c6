/*
 * Stores named values in a collection that can be used as an instance or through static methods
 * acting on one shared instance. Reset creates that shared instance lazily and forwards its
 * ValueChanged event to the static SettingChanged event. Load replaces the shared instance with a
 * fresh one before reading, so handlers on the old instance's ValueChanged are lost while
 * SettingChanged subscribers stay. The binary form is the string "YSF", then a version string,
 * then the serialized collection.
 */
using System;
using System.IO;

using Yggdrasil.Utilities;

namespace Yggdrasil.Core
{
	public sealed class Settings
	{
		#region Fields
		private NamedObjectCollection values = new NamedObjectCollection();

		private static Settings singleton = null;
		#endregion And properties
		#region Events
		public event EventHandler<PropertyChangedEventArgs<string, object>> ValueChanged;
		public static event EventHandler<PropertyChangedEventArgs<string, object>> SettingChanged;
		#endregion
		#region Constructors
		public Settings()
		{
		}
		#endregion
		#region Private methods
		private static Settings Singleton
		{
			get
			{
				if (singleton == null)
					Reset();

				return singleton;
			}
		}
		#endregion
		#region Public methods
		public object GetRawValue(string key, object defaultValue = null)
		{
			NamedObject output = null;

			if (values.TryGetValue(key, out output))
				return output.Value;
			else
				return defaultValue;
		}

		public TValue GetValue<TValue>(string key, TValue defaultValue = default(TValue))
		{
			// GetRawValue is called without the default, so a missing key and a stored null both
			// give defaultValue. The cast is an unboxing cast, so a value stored as int and read
			// as float throws InvalidCastException.
			var output = GetRawValue(key);

			return output == null ? defaultValue : (TValue)output;
		}

		public void SetValue(string key, object newValue)
		{
			// Creates the entry if the key is new; the event fires on every call, even when the
			// value is unchanged.
			values.UpdateOrAddValue(key, newValue);

			if (ValueChanged != null)
				ValueChanged(this, new PropertyChangedEventArgs<string, object>(key, newValue));
		}

		public void Serialize(BinaryWriter writer)
		{
			writer.Write("YSF");

			writer.Write(new Version(1, 0).ToString());
			NamedObjectCollection.Serialize(writer, values);
		}

		public void Deserialize(BinaryReader reader)
		{
			var magic = reader.ReadString();

			if (magic != "YSF")
				throw new FormatException("The supplied binary stream does not contain a valid YSF data block.");

			var version = new Version(reader.ReadString());

			if (version.Major != 1 && version.Minor != 0)
				throw new FormatException("The supplied binary stream does not contain a valid YSF data block version (only version 1.0 is supported.)");

			// Replaces the whole collection instead of merging into it.
			values = NamedObjectCollection.Deserialize(reader);
		}

		public static void Reset()
		{
			singleton = new Settings();
			singleton.ValueChanged += (sender, args) =>
			{
				if (SettingChanged != null)
					SettingChanged(null, args);
			};
		}

		public static object GetRawSetting(string key, object defaultValue = null)
		{
			return Singleton.GetRawValue(key, defaultValue);
		}

		public static TValue GetSetting<TValue>(string key, TValue defaultValue = default(TValue))
		{
			return Singleton.GetValue<TValue>(key, defaultValue);
		}

		public static void SetSetting(string key, object value)
		{
			Singleton.SetValue(key, value);
		}

		public static void Load(string filePath)
		{
			using (var stream = new FileStream(filePath, FileMode.Open))
			{
				using (var reader = new BinaryReader(stream))
				{
					Load(reader);
				}
			}
		}

		public static void Load(BinaryReader reader)
		{
			Reset();
			Singleton.Deserialize(reader);
		}

		public static void Save(string filePath)
		{
			using (var stream = new FileStream(filePath, FileMode.Create))
			{
				using (var writer = new BinaryWriter(stream))
				{
					Save(writer);
				}
			}
		}

		public static void Save(BinaryWriter writer)
		{
			Singleton.Serialize(writer);
		}
		#endregion
	}
}
