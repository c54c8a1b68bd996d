using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the serialization of settings (SolriNex.Serialization).
	/// </summary>
	public sealed class SerializationServices : Service
	{
		internal SerializationServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Serialization"; }
		}

		/// <summary>
		/// Writes the object (and all it holds) to the file, which it replaces.
		/// </summary>
		public void SmartSave(object value, string fileName)
		{
			using (FileStream stream = File.Create(fileName))
				new BinaryFormatter().Serialize(stream, value);
		}

		/// <summary>
		/// Reads back an object that SmartSave wrote to the file.
		/// </summary>
		public object SmartLoad(string fileName)
		{
			using (FileStream stream = File.OpenRead(fileName))
				return new BinaryFormatter().Deserialize(stream);
		}
	}
}
