// Stand-in for the game's server (a game's server is not rebuilt): one in-memory world that answers
// the client's messages over a loopback TCP socket, computing each reply from the requests it got
// and the shipped content, and that serves the content files (src/Content) over HTTP, with a plain
// stand-in of the outside geolocation service (Country).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Common;
using Lanes;
using ServiceMessages;

namespace GameServer
{
	public partial class Server : IDisposable
	{
		static readonly string ContentFolder = Path.Combine(AppContext.BaseDirectory, "Content");
		static readonly string[] ContentFiles = { Lanes.Globals.MetaContentFile, Lanes.Globals.ContentFile, Lanes.Globals.LocalizationFile };

		public readonly MetaContentParser Content = new MetaContentParser(File.ReadAllText(Path.Combine(ContentFolder, "metagamecontent.tsv")));
		public readonly Dictionary<string, PlayerProfileData> Players = new Dictionary<string, PlayerProfileData>();
		readonly Dictionary<string, string> devices = new Dictionary<string, string>();
		readonly Dictionary<string, Client> online = new Dictionary<string, Client>();
		readonly Dictionary<string, Action<Client, Message>> handlers = new Dictionary<string, Action<Client, Message>>();
		readonly Random random = new Random();
		TcpListener listener;
		HttpListener http;

		public int Port { get; private set; }

		/// <summary>
		/// The country that the HTTP path "geoip/" answers as {"country":{"code":...}}: a plain
		/// stand-in of the outside geolocation service that the shop offers' lookup asks. A test's
		/// own call may set it; its default is the country of a new player's flag ("us").
		/// </summary>
		public volatile string Country = "US";

		/// <summary>
		/// Where the content files are served, ending with "/".
		/// </summary>
		public string ContentURL { get; private set; }

		public Server()
		{
			handlers["Login"] = Login;
			handlers["ProfileRequest"] = (client, m) => SendProfile(client);
			handlers["MarkAsRead"] = (client, m) => client.Profile.last_feed = DateTime.Parse(m.GetString(0), CultureInfo.InvariantCulture);
			handlers["UpdateOffers"] = UpdateOffers;
			RegisterFriends();
			RegisterBattle();
			RegisterShop();
			RegisterClans();
			RegisterDebug();
		}

		/// <summary>
		/// Listens on 127.0.0.1: the game on port, the content on httpPort (0 takes a free port).
		/// </summary>
		public void Start(int port = 0, int httpPort = 0)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			if (httpPort == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				httpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			ContentURL = "http://127.0.0.1:" + httpPort + "/";
			http = new HttpListener();
			http.Prefixes.Add(ContentURL);
			http.Start();
			new Thread(Accept) { IsBackground = true }.Start();
			new Thread(ServeContent) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Stop();
			http.Close();
			lock (this)
			{
				foreach (Client client in online.Values)
				{
					client.Close();
				}
			}
		}

		void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient socket = listener.AcceptTcpClient();
					new Thread(() => Receive(socket)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException)
			{
			}
		}

		void Receive(TcpClient socket)
		{
			var client = new Client(socket);
			try
			{
				var reader = new BinaryReader(socket.GetStream());
				while (true)
				{
					Handle(client, Message.Read(reader));
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
			lock (this)
			{
				Client current;
				if (client.Profile != null && online.TryGetValue(client.Profile.pub.id, out current) && current == client)
				{
					online.Remove(client.Profile.pub.id);
					FriendOnline(client.Profile.pub.id, false);
					ClanMateOnline(client.Profile.pub.id, false);
				}
			}
		}

		void Handle(Client client, Message message)
		{
			lock (this)
			{
				Action<Client, Message> handler;
				if (!handlers.TryGetValue(message.Type, out handler))
				{
					Logger.LogError("Game server: no handler for " + message.Type);
				}
				else if (client.Profile == null && message.Type != "Login")
				{
					Logger.LogError("Game server: " + message.Type + " before Login");
				}
				else
				{
					handler(client, message);
				}
			}
		}

		/// <summary>
		/// Login(device id): finds the device's player, or creates one, then answers LoginResponse
		/// (player id, server time), ChecksumUpdated for each content file and ProfileLoaded.
		/// </summary>
		void Login(Client client, Message message)
		{
			string deviceId = message.GetString(0);
			string id;
			if (!devices.TryGetValue(deviceId, out id))
			{
				PlayerProfileData profile = NewProfile(deviceId);
				id = profile.pub.id;
				devices[deviceId] = id;
				Players[id] = profile;
			}
			client.Profile = Players[id];
			online[id] = client;
			FriendOnline(id, true);
			ClanMateOnline(id, true);
			client.Send(Model.Session.LOGIN_RESPONSE, id, DateTime.UtcNow);
			foreach (string file in ContentFiles)
			{
				client.Send(Model.Session.CHECKSUM_UPDATED, file, Checksum(file));
			}
			SendProfile(client);
		}

		PlayerProfileData NewProfile(string deviceId)
		{
			var profile = new PlayerProfileData { device_id = deviceId, gems = 500 };
			int number = Players.Count + 1;
			profile.pub.id = "p" + number;
			profile.pub.username = "Player" + number;
			profile.pub.usercode = NewUserCode();
			profile.pub.flag = "us";
			profile.pub.rank = Model.Rank.MAX_RANK;
			profile.pub.elo = Model.Rank.DEFAULT_ELO;
			profile.pub.season = Model.Season.Current(Content);
			foreach (UnitData unit in Content.unitsData.Values)
			{
				if (unit.category.IsArmyUnit() && unit.category != Category.Invoker)
				{
					profile.units.Add(new Unit { name = unit.id, level = unit.category.IsTitan() ? 0 : 1 });
				}
			}
			Model.Rank.FillFirstTime(profile, Content);
			foreach (UnitData unit in Content.unitsData.Values.Where(u => u.category.IsTotemUnit()))
			{
				profile.totem_units.Add(new Unit { name = unit.id });
			}
			profile.campaignBattles.AddRange(Content.campaign.Keys.Select((id, i) => new CampaignBattle { status = i == 0 ? Campaign.Status.Fight : Campaign.Status.Locked }));
			profile.achievements.AddRange(Content.achievements.Keys.Select(id => new Achievement { id = id }));
			return profile;
		}

		string NewUserCode()
		{
			const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			var code = new StringBuilder();
			for (int i = 0; i < 6; i++)
			{
				code.Append(letters[random.Next(letters.Length)]);
			}
			return code.ToString();
		}

		void SendProfile(Client client)
		{
			client.Send(ProfileMessage(client.Profile));
		}

		/// <summary>
		/// ProfileLoaded: the whole profile, with the player's army.
		/// </summary>
		Message ProfileMessage(PlayerProfileData profile)
		{
			profile.armies = new List<Army> { ArmyOf(profile) };
			return MessageOf("ProfileLoaded", profile);
		}

		void UpdateOffers(Client client, Message message)
		{
			var offers = new ShopOffersList();
			offers.ParseFromMessage(message);
			client.Profile.shopOffers = offers;
		}

		string Checksum(string file)
		{
			using (var md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(ServedFile(file, ContentURL))).Replace("-", "");
			}
		}

		void ServeContent()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = http.GetContext();
					string path = context.Request.Url.AbsolutePath.TrimStart('/');
					byte[] body = path == "geoip/" ? Encoding.UTF8.GetBytes("{\"country\":{\"code\":\"" + Country + "\"}}") : ServedFile(path, ContentURL);
					context.Response.StatusCode = body == null ? 404 : 200;
					if (body != null)
					{
						context.Response.OutputStream.Write(body, 0, body.Length);
					}
					context.Response.Close();
				}
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// A file of the content folder; "x.gz" is x gzipped. The metagame content names this server
		/// as the social-wall, shop-offers and country lookup address (SOCIAL_WALL_CONTENT,
		/// SHOP_OFFERS_CONTENT, GEOIP_CONTENT).
		/// </summary>
		static byte[] ServedFile(string path, string contentURL)
		{
			bool gzip = path.EndsWith(".gz") && !File.Exists(Path.Combine(ContentFolder, path));
			string file = Path.GetFullPath(Path.Combine(ContentFolder, gzip ? path.Substring(0, path.Length - 3) : path));
			if (!file.StartsWith(ContentFolder) || !File.Exists(file))
			{
				return null;
			}
			byte[] bytes = File.ReadAllBytes(file);
			if (Path.GetFileName(file) == "metagamecontent.tsv")
			{
				string text = Encoding.UTF8.GetString(bytes);
				int header = text.IndexOf('\n', text.IndexOf('\n', text.IndexOf("[globals]")) + 1);
				bytes = Encoding.UTF8.GetBytes(text.Insert(header + 1,
					"SOCIAL_WALL_CONTENT\t" + contentURL + "socialwall/\nSHOP_OFFERS_CONTENT\t" + contentURL + "shopoffers/\nGEOIP_CONTENT\t" + contentURL + "geoip/\n"));
			}
			if (!gzip)
			{
				return bytes;
			}
			var packed = new MemoryStream();
			using (var zip = new GZipStream(packed, CompressionLevel.Optimal))
			{
				zip.Write(bytes, 0, bytes.Length);
			}
			return packed.ToArray();
		}
	}
}
