/*
 * Writes session data as JSON lines into folder, creating it if needed. LogNewData appends only
 * the newest history entry, so it must follow each addition; UploadGameState overwrites a whole
 * snapshot.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class DatabaseAccessor : MonoBehaviour
{
    public string folder = "ThinkScapeData";
    public void LogNewData()
    {
        GameStateInterface state = GameStateInterface.instance;
        Directory.CreateDirectory(folder);
        // Last() throws on an empty chatLogHistory.
        File.AppendAllText(Path.Combine(folder, state.sessionID + "_log.json"), JsonUtility.ToJson(state.chatLogHistory.Last()) + "\n");
    }
    public void UploadGameState(List<ChatEntry> entries, string sessionID)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllLines(Path.Combine(folder, sessionID + "_gamestate.json"), entries.Select(e => JsonUtility.ToJson(e)));
    }
}
