using System;
using System.Collections.Generic;
using System.IO;

namespace ServiceMessages
{
	/// <summary>
	/// A message to or from the game server: its type and a list of values read back by position.
	/// </summary>
	public class Message
	{
		List<object> values = new List<object>();

		public string Type { get; private set; }

		public static Message Create(string type, params object[] args)
		{
			var message = new Message { Type = type };
			foreach (var arg in args)
			{
				message.Add(arg);
			}
			return message;
		}

		/// <summary>
		/// Values are kept as they are: strings, numbers, booleans and dates.
		/// </summary>
		public void Add(object value)
		{
			values.Add(value);
		}

		public object this[uint index] { get { return values[(int)index]; } }

		public string GetString(uint index) { return (string)values[(int)index]; }

		public int GetInt(uint index) { return (int)values[(int)index]; }

		public bool GetBoolean(uint index) { return (bool)values[(int)index]; }

		static readonly Type[] Kinds = { typeof(string), typeof(int), typeof(bool), typeof(float), typeof(double), typeof(long), typeof(DateTime) };

		/// <summary>
		/// The plain binary form sent between the client and the server: the type, the number of
		/// values, then each value as its kind (one byte, the index in Kinds) and the value.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(Type);
			writer.Write(values.Count);
			foreach (object value in values)
			{
				int kind = Array.IndexOf(Kinds, value.GetType());
				writer.Write((byte)kind);
				switch (kind)
				{
					case 0: writer.Write((string)value); break;
					case 1: writer.Write((int)value); break;
					case 2: writer.Write((bool)value); break;
					case 3: writer.Write((float)value); break;
					case 4: writer.Write((double)value); break;
					case 5: writer.Write((long)value); break;
					case 6: writer.Write(((DateTime)value).ToBinary()); break;
					default: throw new ArgumentException("A message cannot hold a " + value.GetType().Name);
				}
			}
		}

		public static Message Read(BinaryReader reader)
		{
			var message = new Message { Type = reader.ReadString() };
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				switch (reader.ReadByte())
				{
					case 0: message.Add(reader.ReadString()); break;
					case 1: message.Add(reader.ReadInt32()); break;
					case 2: message.Add(reader.ReadBoolean()); break;
					case 3: message.Add(reader.ReadSingle()); break;
					case 4: message.Add(reader.ReadDouble()); break;
					case 5: message.Add(reader.ReadInt64()); break;
					case 6: message.Add(DateTime.FromBinary(reader.ReadInt64())); break;
				}
			}
			return message;
		}
	}
}
