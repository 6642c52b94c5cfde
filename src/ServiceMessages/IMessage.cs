namespace ServiceMessages
{
	/// <summary>
	/// A record that writes itself into a message and reads itself back from one.
	/// </summary>
	public interface IMessage
	{
		void Serialize(Message message);
		void ParseFromMessage(Message message);
	}
}
