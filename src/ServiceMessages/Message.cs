using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// A message to or from the game server: its type and a list of values read back by position.
	/// </summary>
	public class Message
	{
		List<object> values = new List<object>();

		public string Type { get; private set; }

		public uint Count { get { return (uint)values.Count; } }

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
	}
}
