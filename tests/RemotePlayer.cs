using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ServiceMessages;
using Xunit;

/// <summary>
/// Another player in a multi-player test (the engine runs one game client per process): a plain
/// TcpClient that speaks the game's protocol to the same server stand-in. It logs in with its device
/// id; every message the server sends it (answers and pushes) is kept until a test waits for it.
/// </summary>
sealed class RemotePlayer : IDisposable
{
	readonly TcpClient socket;
	readonly BinaryWriter writer;
	readonly List<Message> received = new List<Message>();

	/// <summary>
	/// Logs in to the server (as a new player the first time the device is seen).
	/// </summary>
	public RemotePlayer(GameServer.Server server, string device)
	{
		socket = new TcpClient("127.0.0.1", server.Port);
		writer = new BinaryWriter(socket.GetStream());
		var reader = new BinaryReader(socket.GetStream());
		new Thread(() => Receive(reader)) { IsBackground = true }.Start();
		Send("Login", device);
		Profile = WaitFor<PlayerProfileData>("ProfileLoaded");
	}

	/// <summary>
	/// The profile the server sent at login.
	/// </summary>
	public PlayerProfileData Profile { get; private set; }

	public string Id { get { return Profile.pub.id; } }

	public string UserCode { get { return Profile.pub.usercode; } }

	void Receive(BinaryReader reader)
	{
		try
		{
			while (true)
			{
				Message message = Message.Read(reader);
				lock (received)
				{
					received.Add(message);
					Monitor.PulseAll(received);
				}
			}
		}
		catch (Exception e) when (e is IOException || e is ObjectDisposedException)
		{
		}
	}

	public void Send(string type, params object[] args)
	{
		Send(Message.Create(type, args));
	}

	public void Send(Message message)
	{
		message.Write(writer);
		writer.Flush();
	}

	/// <summary>
	/// Takes the first message of that type that came, waiting for one; fails the test when none
	/// comes in time.
	/// </summary>
	public Message WaitFor(string type, float timeoutSeconds = 10f)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
		lock (received)
		{
			while (true)
			{
				Message message = received.Find(m => m.Type == type);
				if (message != null)
				{
					received.Remove(message);
					return message;
				}
				TimeSpan left = end - DateTime.UtcNow;
				Assert.True(left > TimeSpan.Zero, "No " + type + " came");
				Monitor.Wait(received, left);
			}
		}
	}

	/// <summary>
	/// The record that the first message of that type holds.
	/// </summary>
	public T WaitFor<T>(string type) where T : MessageData, new()
	{
		var record = new T();
		record.ParseFromMessage(WaitFor(type));
		return record;
	}

	/// <summary>
	/// Sends a request and waits for its answer.
	/// </summary>
	public Message Request(string answer, string type, params object[] args)
	{
		Send(type, args);
		return WaitFor(answer);
	}

	public void Dispose()
	{
		socket.Close();
	}
}
