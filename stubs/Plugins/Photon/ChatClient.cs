// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): an in-process loopback chat server; callbacks reach the listener in Service(). Host-side, not Photon's API: ChatClient.Deliver, DeliverPrivate, Reset (also done when the engine resets).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol { Udp }
}

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState { Uninitialized, ConnectingToNameServer, ConnectedToFrontEnd, Disconnecting, Disconnected }

	public static class ChatUserStatus
	{
		public const int Online = 2;
	}

	public class AuthenticationValues
	{
	}

	public interface IChatClientListener
	{
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
	}

	public class ChatClient
	{
		// The loopback server: connected clients and each public channel's history.
		static readonly List<ChatClient> online = new List<ChatClient>();
		static readonly Dictionary<string, List<KeyValuePair<string, object>>> history = new Dictionary<string, List<KeyValuePair<string, object>>>();

		readonly IChatClientListener listener;
		readonly HashSet<string> channels = new HashSet<string>();
		List<Action> incoming = new List<Action>();
		int status;

		public string UserId { get; private set; }
		public ChatState State { get; private set; }
		public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

		public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
		{
			this.listener = listener;
		}

		public bool Connect(string appId, string appVersion, string userId, AuthenticationValues authValues)
		{
			if (State != ChatState.Uninitialized && State != ChatState.Disconnected) return false;
			UserId = userId;
			if (string.IsNullOrEmpty(UserId)) UserId = Guid.NewGuid().ToString();
			State = ChatState.ConnectingToNameServer;
			PhotonHandler.Ensure();
			incoming.Add(() => {
				if (State != ChatState.ConnectingToNameServer) return;
				State = ChatState.ConnectedToFrontEnd;
				online.Add(this);
				listener.OnChatStateChange(State);
				listener.OnConnected();
			});
			return true;
		}

		public void Service()
		{
			List<Action> now = incoming;
			incoming = new List<Action>();
			foreach (Action a in now) a();
		}

		public void Disconnect()
		{
			if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting) return;
			State = ChatState.Disconnecting;
			online.Remove(this);
			channels.Clear();
			incoming.Add(() => {
				State = ChatState.Disconnected;
				listener.OnChatStateChange(State);
				listener.OnDisconnected();
			});
		}

		// The server takes each operation in order when it is called; the answers reach the listener in Service().
		public bool Subscribe(string[] channels, int messagesFromHistory)
		{
			if (!CanChat || channels == null || channels.Length == 0) return false;
			var replies = new List<KeyValuePair<string, List<KeyValuePair<string, object>>>>();
			foreach (string c in channels) {
				this.channels.Add(c);
				List<KeyValuePair<string, object>> h;
				if (messagesFromHistory == 0 || !history.TryGetValue(c, out h) || h.Count == 0) continue;
				replies.Add(new KeyValuePair<string, List<KeyValuePair<string, object>>>(c, h.Skip(messagesFromHistory < 0 ? 0 : Math.Max(0, h.Count - messagesFromHistory)).ToList()));
			}
			incoming.Add(() => {
				listener.OnSubscribed(channels, channels.Select(c => true).ToArray());
				foreach (var r in replies) listener.OnGetMessages(r.Key, r.Value.Select(m => m.Key).ToArray(), r.Value.Select(m => m.Value).ToArray());
			});
			return true;
		}

		public bool SetOnlineStatus(int status)
		{
			if (!CanChat) return false;
			this.status = status;
			return true;
		}

		public bool PublishMessage(string channelName, object message)
		{
			if (!CanChat || string.IsNullOrEmpty(channelName) || message == null) return false;
			Publish(channelName, UserId, message);
			return true;
		}

		public bool SendPrivateMessage(string target, object message)
		{
			if (!CanChat || string.IsNullOrEmpty(target) || message == null) return false;
			PrivateMessage(UserId, target, message);
			return true;
		}

		static void Publish(string channelName, string sender, object message)
		{
			List<KeyValuePair<string, object>> h;
			if (!history.TryGetValue(channelName, out h)) history[channelName] = h = new List<KeyValuePair<string, object>>();
			h.Add(new KeyValuePair<string, object>(sender, message));
			foreach (ChatClient c in online.ToArray())
				if (c.channels.Contains(channelName)) c.incoming.Add(() => c.listener.OnGetMessages(channelName, new[] { sender }, new[] { message }));
		}

		// The server sends a private message to the receiver and echoes it to the sender.
		static void PrivateMessage(string sender, string target, object message)
		{
			string channel = sender + ":" + target;
			foreach (ChatClient c in online.ToArray())
				if (c.UserId == sender || c.UserId == target)
					c.incoming.Add(() => c.listener.OnPrivateMessage(sender, message, channel));
		}

		/// <summary>Host side: another user publishes a message in a public channel (kept in its history).</summary>
		public static void Deliver(string channelName, string sender, object message) { Publish(channelName, sender, message); }

		/// <summary>Host side: another user sends a private message to the user <paramref name="target"/>.</summary>
		public static void DeliverPrivate(string sender, string target, object message) { PrivateMessage(sender, target, message); }

		/// <summary>Host side: empties the loopback server (connected clients and channel histories).</summary>
		public static void Reset() { online.Clear(); history.Clear(); }
	}
}
