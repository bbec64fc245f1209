// The example host: plays Unity's and Mirror's part for ThinkScape's server in host mode, and no more.
using System;
using System.Threading;
using System.Threading.Tasks;
using Mirror;
using UnityEngine;

public static class Host
{
    public static void Main()
    {
        // Setup leaves the server started and connection 1 joined as the local player, so frames
        // can run at once.
        GameStateInterface state = Setup();
        // ReadLine runs on its own task so the frame loop keeps going; entering any line ends the
        // loop.
        Task<string> enter = Task.Run(Console.ReadLine);
        // Index of the first chatLog line not yet printed, so each line is printed once.
        int shown = 0;
        do
        {
            state.gameObject.SendMessage("Update");
            for (; shown < state.chatLog.Count; shown++)
                Console.WriteLine($"[{state.secondsLeft}s left] {state.chatLog[shown].user.username}: {state.chatLog[shown].message}");
            Thread.Sleep(100);
        } while (!enter.IsCompleted);
    }

    // the scene of the server with its own client, started, and the local player connected
    public static GameStateInterface Setup()
    {
        if (Environment.GetEnvironmentVariable("OPENAI_BASE_URL") == null)
            Environment.SetEnvironmentVariable("OPENAI_BASE_URL", ChatGPTStandIn.Start());
        // The tests look this object up by this exact name.
        new GameObject("DatabaseAccessor(Clone)").AddComponent<DatabaseAccessor>();
        HyperChatController chat = new GameObject("HyperChatController").AddComponent<HyperChatController>();
        IFrameController iFrame = new GameObject("IFrameController").AddComponent<IFrameController>();
        GameStateInterface state = new GameObject("GameStateInterface").AddComponent<GameStateInterface>();
        // There is no weaver, so the host sets isServer itself, before Start runs.
        state.isServer = true;
        // HyperChatController and IFrameController set their static instance in Start, so both
        // start before the state and ConnectUser reach them.
        chat.gameObject.SendMessage("Start");
        iFrame.gameObject.SendMessage("Start");
        state.gameObject.SendMessage("Start");
        Connect(state, 1, true);
        return state;
    }

    // a client's player and its connection, handed to the server as Mirror does when the client joins
    public static void Connect(GameStateInterface state, int connectionId, bool isLocalPlayer)
    {
        GameObject playerObject = new GameObject("Player");
        Player player = playerObject.AddComponent<Player>();
        player.isServer = true;
        player.isLocalPlayer = isLocalPlayer;
        // An existing entry for the same id is replaced.
        NetworkServer.connections[connectionId] = new NetworkConnection { connectionId = connectionId, identity = playerObject.AddComponent<NetworkIdentity>() };
        state.ConnectUser(NetworkServer.connections[connectionId]);
    }
}
