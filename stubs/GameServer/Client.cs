// Stand-in for the game's server: one connected player.
using System.IO;
using System.Net.Sockets;
using ServiceMessages;

namespace GameServer
{
	public class Client
	{
		readonly TcpClient socket;
		readonly BinaryWriter writer;

		public PlayerProfileData Profile;

		public Client(TcpClient socket)
		{
			this.socket = socket;
			writer = new BinaryWriter(socket.GetStream());
		}

		public void Send(Message message)
		{
			lock (writer)
			{
				message.Write(writer);
				writer.Flush();
			}
		}

		public void Send(string type, params object[] args)
		{
			Send(Message.Create(type, args));
		}

		public void Close()
		{
			socket.Close();
		}
	}
}
