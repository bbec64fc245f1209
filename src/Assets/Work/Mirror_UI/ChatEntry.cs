using System;

// a struct, so that two copies of one line are equal and a client skips what it holds
[Serializable]
public struct ChatEntry
{
    public string message;
    public User user;
    public int room;
    public bool allRooms;
    public int topic;
    public int round;
    public float timestamp;
    /// <summary>
    /// topic, round and timestamp start at zero; the server stamps them when the entry is added.
    /// </summary>
    public ChatEntry(string message, User user, int room = 0, bool allRooms = false)
    {
        this.message = message;
        this.user = user;
        this.room = room;
        this.allRooms = allRooms;
        topic = 0;
        round = 0;
        timestamp = 0f;
    }
}
