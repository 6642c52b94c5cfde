using System;
using System.Collections;
using System.Reflection;

namespace ServiceMessages
{
	/// <summary>
	/// Base of the data records sent in messages. The public fields are written in their declared
	/// order and read back in that same order: a list is preceded by its count, a nested record by
	/// whether it is present, an enum is written as its number and a null string as "".
	/// </summary>
	public abstract class MessageData : IMessage
	{
		public void Serialize(Message message)
		{
			WriteFields(this, message);
		}

		public void ParseFromMessage(Message message)
		{
			uint offset = 0;
			ParseFromMessage(message, ref offset);
		}

		/// <summary>
		/// Reads from the given offset and leaves it one past the last value read.
		/// </summary>
		public void ParseFromMessage(Message message, ref uint offset)
		{
			ReadFields(this, message, ref offset);
		}

		/// <summary>
		/// The copy is made by a round trip through a message, so it shares nothing with this one.
		/// </summary>
		protected T CopyAs<T>() where T : MessageData, new()
		{
			Message message = Message.Create(GetType().Name);
			Serialize(message);
			var copy = new T();
			copy.ParseFromMessage(message);
			return copy;
		}

		static void WriteFields(object record, Message message)
		{
			foreach (FieldInfo field in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Write(field.FieldType, field.GetValue(record), message);
			}
		}

		static void Write(Type type, object value, Message message)
		{
			if (type == typeof(string))
			{
				message.Add(value ?? string.Empty);
			}
			else if (type.IsEnum)
			{
				message.Add(Convert.ToInt32(value));
			}
			else if (typeof(IList).IsAssignableFrom(type))
			{
				var list = (IList)value;
				message.Add(list == null ? 0 : list.Count);
				if (list != null)
				{
					foreach (object item in list)
					{
						Write(type.GetGenericArguments()[0], item, message);
					}
				}
			}
			else if (type.IsClass)
			{
				message.Add(value != null);
				if (value != null)
				{
					WriteFields(value, message);
				}
			}
			else
			{
				message.Add(value);
			}
		}

		static void ReadFields(object record, Message message, ref uint offset)
		{
			foreach (FieldInfo field in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				field.SetValue(record, Read(field.FieldType, message, ref offset));
			}
		}

		static object Read(Type type, Message message, ref uint offset)
		{
			if (type.IsEnum)
			{
				return Enum.ToObject(type, message.GetInt(offset++));
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				int count = message.GetInt(offset++);
				var list = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
				{
					list.Add(Read(type.GetGenericArguments()[0], message, ref offset));
				}
				return list;
			}
			if (type.IsClass && type != typeof(string))
			{
				if (!message.GetBoolean(offset++))
				{
					return null;
				}
				object record = Activator.CreateInstance(type);
				ReadFields(record, message, ref offset);
				return record;
			}
			return message[offset++];
		}
	}
}
