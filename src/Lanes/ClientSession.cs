using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ServiceMessages;
using UnityEngine;

namespace Lanes
{
	/// <summary>
	/// The client's connection to the game server, at the address its settings (the fields the
	/// scene sets) give. It logs in with the device's id and hands every message it receives to
	/// OnMessage in the frame loop. The content files that the server names in ChecksumUpdated
	/// are fetched from contentURL.
	/// </summary>
	public class ClientSession : MonoBehaviour
	{
		public string serverAddress = "127.0.0.1";
		public int serverPort;
		public string contentURL;

		public static ClientSession instance;

		public static bool IsConnected { get; private set; }

		public event Action<Message> OnMessage;

		/// <summary>
		/// Raised when the session has logged in again after RestartClient.
		/// </summary>
		public event Action OnSessionRestart;

		readonly ConcurrentQueue<Message> received = new ConcurrentQueue<Message>();
		TcpClient socket;
		BinaryWriter writer;
		bool restarting;

		void Awake()
		{
			// Keeps a single instance across scene loads; later copies destroy themselves.
			if (instance != null)
				Destroy(gameObject);
			else
			{
				instance = this;
				DontDestroyOnLoad(gameObject);
				Connect();
			}
		}

		void Connect()
		{
			socket = new TcpClient(serverAddress, serverPort);
			writer = new BinaryWriter(socket.GetStream());
			var reader = new BinaryReader(socket.GetStream());
			new Thread(() => Receive(reader)) { IsBackground = true }.Start();
			// The debug panel's DeviceUserId picks another account on the same device.
			int user = PlayerPrefs.GetInt("DeviceUserId");
			Send("Login", SystemInfo.deviceUniqueIdentifier + (user == 0 ? "" : "#" + user));
		}

		void Receive(BinaryReader reader)
		{
			try
			{
				while (true)
				{
					received.Enqueue(Message.Read(reader));
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
		}

		void Update()
		{
			Message message;
			while (received.TryDequeue(out message))
			{
				if (message.Type == Model.Session.LOGIN_RESPONSE)
				{
					IsConnected = true;
					CurrentServerTime.Instance.Synchronize((DateTime)message[1]);
					if (restarting)
					{
						restarting = false;
						if (OnSessionRestart != null) OnSessionRestart();
					}
				}
				else if (message.Type == Model.Session.CHECKSUM_UPDATED)
				{
					onChecksumUpdated(message.GetString(0), message.GetString(1));
				}
				if (OnMessage != null) OnMessage(message);
			}
		}

		public void Send(string type, params object[] args)
		{
			Send(Message.Create(type, args));
		}

		public void Send(Message message)
		{
			lock (writer)
			{
				message.Write(writer);
				writer.Flush();
			}
		}

		/// <summary>
		/// The server has a new version of the content file: it is downloaded again and loaded.
		/// </summary>
		public void onChecksumUpdated(string file, string checksum)
		{
			StartCoroutine(Downloader.Download(contentURL + file, file, checksum));
		}

		/// <summary>
		/// Drops the connection, connects and logs in again.
		/// </summary>
		public void RestartClient()
		{
			Disconnect();
			restarting = true;
			Connect();
		}

		void OnDestroy()
		{
			// A later copy never connected; the live session stays.
			if (instance == this)
			{
				Disconnect();
			}
		}

		void Disconnect()
		{
			IsConnected = false;
			socket.Close();
		}
	}
}
