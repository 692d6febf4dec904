using UnityEngine;
using ExitGames.Client.Photon.Chat;

/// <summary>
/// The chat panel on the persistent "CanvasChat" object: connects Photon Chat to one channel with
/// the mode's app id, and shows or hides the panel.
/// </summary>
public class ChatNewGui : MonoBehaviour, IChatClientListener
{
    public GameObject chatPanel;
    public ChatClient chatClient;
    private string channelName;

    void Awake()
    {
        // CanvasChat is made in the boot scene and lives through every scene load.
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (chatClient != null)
        {
            chatClient.Service();
        }
    }

    public void EnableChat(string channel, string appId)
    {
        DisableChat();
        channelName = channel;
        chatClient = new ChatClient(this);
        chatClient.Connect(appId, "1.0", new AuthenticationValues(Globals.nickname));
    }

    public void DisableChat()
    {
        if (chatClient != null)
        {
            chatClient.Disconnect();
            chatClient = null;
        }
    }

    public void openChat()
    {
        chatPanel.SetActive(true);
    }

    public void closeChat()
    {
        chatPanel.SetActive(false);
    }

    public void OnConnected()
    {
        // The channel is subscribed once the client is connected.
        chatClient.Subscribe(new string[] { channelName });
    }

    public void OnDisconnected()
    {
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
    }
}
