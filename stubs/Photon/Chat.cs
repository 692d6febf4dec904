// Stand-in for the Photon Chat client (ExitGames.Client.Photon.Chat): only what ChatNewGui calls.
// No chat server is rebuilt: connecting succeeds on the next Service() call, subscribing is
// answered the same way, and the state (app id, user, channels) is readable by a host.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    public class AuthenticationValues { public string UserId; public AuthenticationValues(string userId) { UserId = userId; } }

    public interface IChatClientListener
    {
        void OnConnected();
        void OnDisconnected();
        void OnSubscribed(string[] channels, bool[] results);
    }

    public class ChatClient
    {
        readonly IChatClientListener listener;
        readonly Queue<System.Action> answers = new Queue<System.Action>();
        public string AppId { get; private set; }
        public string UserId { get; private set; }
        public bool CanChat { get; private set; }
        public readonly List<string> PublicChannels = new List<string>();

        public ChatClient(IChatClientListener listener) { this.listener = listener; }

        public bool Connect(string appId, string appVersion, AuthenticationValues auth)
        {
            AppId = appId; UserId = auth?.UserId;
            answers.Enqueue(() => { CanChat = true; listener.OnConnected(); });
            return true;
        }
        public bool Subscribe(string[] channels)
        {
            if (!CanChat) return false;
            answers.Enqueue(() =>
            {
                foreach (string c in channels) if (!PublicChannels.Contains(c)) PublicChannels.Add(c);
                listener.OnSubscribed(channels, System.Array.ConvertAll(channels, c => true));
            });
            return true;
        }
        public void Service() { while (answers.Count > 0) answers.Dequeue()(); }
        public void Disconnect()
        {
            answers.Clear();
            bool was = CanChat;
            CanChat = false; PublicChannels.Clear(); AppId = null;
            if (was) listener.OnDisconnected();
        }
    }
}
