/*
 * Posts join and leave notices from the system user into the client's chatLog, in localUser's
 * room; Start sets instance, so it must run before either handler.
 */
using UnityEngine;

public class HyperChatController : MonoBehaviour
{
    public static HyperChatController instance;
    public User localUser;
    private void Start()
    {
        instance = this;
    }
    public void OnUserConnect(User u)
    {
        AddLocalLine($"{u.username} joined");
    }
    public void OnUserDisconnect(User u)
    {
        AddLocalLine($"{u.username} left");
    }
    void AddLocalLine(string message)
    {
        GameStateInterface.instance.chatLog.Add(new ChatEntry(message, GameStateInterface.instance.systemUser, localUser.room));
    }
}
