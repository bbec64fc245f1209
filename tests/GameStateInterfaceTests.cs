/*
 * Checks GameStateInterface on the host scene from Host.Setup, sending Update by hand as frames
 * and calling Rpcs and hooks directly. Console output is captured so a test can count log lines,
 * and data files are read from the newest DatabaseAccessor's folder. Summaries finish on other
 * threads, so those tests poll with WaitFor before asserting. The scene list and
 * NetworkServer.connections are static and outlive each test, so lookups go by the newest object
 * of a name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Each test runs on a new host scene from the example, in one class, so one at a time.
public class GameStateInterfaceTests
{
    /// <summary>
    /// One buffer for all console output; it is wrapped as synchronized because logging also
    /// happens on the threads that finish summaries.
    /// </summary>
    static readonly StringWriter output = new StringWriter();
    static readonly TextWriter console = TextWriter.Synchronized(output);
    readonly User ann = new User("Ann", Color.gray, UserType.Standard);
    readonly User mia = new User("Mia", Color.gray, UserType.Moderator);
    readonly GameStateInterface state;

    public GameStateInterfaceTests()
    {
        Console.SetOut(console);
        Console.SetError(console);
        // Clearing before Setup means Logged counts only what this test and its own scene print.
        lock (console) output.GetStringBuilder().Clear();
        state = Host.Setup();
    }

    static int Logged(string text)
    {
        // Splitting on the text gives one more part than its occurrences: "a x b x" split by "x"
        // has 3 parts, so 2.
        lock (console) return output.ToString().Split(text).Length - 1;
    }
    static string DataFile(string name)
    {
        // Find returns the newest object of that name, the DatabaseAccessor made by this test's
        // Setup.
        return Path.Combine(GameObject.Find("DatabaseAccessor(Clone)").GetComponent<DatabaseAccessor>().folder, name);
    }
    // the summaries come back on other threads; the frame loop stays still until they are in
    static async Task WaitFor(Func<bool> done)
    {
        // At most 500 polls of 20 ms, about 10 seconds; the last check fails the test if the
        // condition never came true.
        for (int i = 0; i < 500 && !done(); i++)
            await Task.Delay(20);
        Assert.True(done());
    }

    [Fact]
    public void StartOpensASessionAndUpdateReadsTheTimer()
    {
        string[] welcome = { "Welcome to ThinkScape!", "Please keep chat on-topic, appropriate, and friendly." };
        // Setup alone must open a session, make the system user and the global observer at key
        // -1000, and post two welcome lines, each appended to the session log.
        Assert.NotEmpty(state.sessionID);
        Assert.Equal("System", state.systemUser.username);
        Assert.Equal("Global Observer", state.userLookup[-1000].username);
        Assert.Equal(welcome, state.chatLogHistory.Select(c => c.message));
        Assert.Equal(welcome, state.chatLog.Select(c => c.message)); // ConnectUser sent them again; the client kept one copy
        Assert.Equal(2, File.ReadAllLines(DataFile(state.sessionID + "_log.json")).Length);
        state.gameObject.SendMessage("Update");
        // Right after Start the timer reads 89 or 90, allowing for the time Setup took.
        Assert.InRange(state.secondsLeft, 89, 90);
    }

    [Fact]
    public void UsersJoinSetTheirProfileAndLeave()
    {
        // The local player's id matches connection id 1, which Setup used.
        Assert.Equal(1, GameObject.Find("Player").GetComponent<Player>().id);
        Assert.Equal(UserType.Standard, state.userLookup[1].userType);
        state.SetUser(1, ann);
        // localUser changing shows that the profile update reached the local player's view.
        Assert.Equal("Ann", HyperChatController.instance.localUser.username);
        state.UpdateUserTyping(1, true);
        Assert.True(state.userLookup[1].isTyping);
        Assert.Contains(state.GetUserList(), u => u.username == "Ann");
        state.RpcOnUserConnect(ann);
        state.DisconnectUser(1);
        state.RpcOnUserDisconnect(ann);
        Assert.False(state.userLookup.ContainsKey(1));
        // Skip(2) passes the two welcome lines; the Rpcs are called directly, as no weaver sends
        // them.
        Assert.Equal(new[] { "Ann joined", "Ann left" }, state.chatLog.Skip(2).Select(c => c.message));
    }

    [Fact]
    public void ChatIsStampedLoggedAndReachesTheClientInItsRoom()
    {
        state.IncrementTopic();
        state.IncrementRound();
        state.AddChatEntry(new ChatEntry("hello", ann));
        ChatEntry logged = state.chatLogHistory.Last();
        // One IncrementTopic and one IncrementRound from a new session stamp the entry with topic
        // 1 and round 1.
        Assert.Equal((1, 1), (logged.topic, logged.round));
        Assert.True(logged.timestamp > 0f);
        // ChatEntry is a struct, so this compares every field of the client's copy with the
        // stamped one.
        Assert.Equal(logged, state.chatLog.Last());
        Assert.Contains("\"hello\"", File.ReadAllLines(DataFile(state.sessionID + "_log.json")).Last());
        state.AddChatEntry(new ChatEntry("in room 2", ann), 2);
        Assert.Equal(2, state.chatLogHistory.Last().room);
        // The entry for room 2 is kept in the history, but the client in room 0 does not get it.
        Assert.Equal("hello", state.chatLog.Last().message);
        List<int> synced = state.rooms;
        state.CmdAddRooms(2);
        Assert.NotSame(synced, state.rooms);
        state.SendToAllRooms(new ChatEntry("to all", state.systemUser));
        // With rooms 0, 1 and 2, SendToAllRooms writes one history entry per room.
        Assert.Equal(new[] { 0, 1, 2 }, state.chatLogHistory.Where(c => c.message == "to all").Select(c => c.room));
        for (int i = 0; i < 200; i++)
            state.AddChatEntry(new ChatEntry($"line {i}", ann));
        // 200 more lines push the client log past its cap: only the newest 150 stay.
        Assert.Equal(150, state.chatLog.Count);
        Assert.Equal("line 199", state.chatLog.Last().message);
    }

    [Fact]
    public void ChatModsLetsOnlyModeratorsAndTheSystemSpeak()
    {
        state.ChatMods();
        state.AddChatEntry(new ChatEntry("from a user", ann));
        state.AddChatEntry(new ChatEntry("from a mod", mia));
        state.ChatOpen();
        state.AddChatEntry(new ChatEntry("user again", ann));
        string[] expected = { "Chat has been set to Mods Only", "from a mod", "Chat has been opened to all users", "user again" };
        // Ann's line is dropped while chat is for mods only; Mia's passes, and the two notices
        // come from the system user.
        Assert.Equal(expected, state.chatLogHistory.Skip(2).Select(c => c.message));
    }

    [Fact]
    public void BreakoutSpreadsUsersOverRoomsAndEndBreakoutBringsThemBack()
    {
        // Three more players that are not local, giving four standard users with id 1.
        for (int id = 2; id <= 4; id++)
            Host.Connect(state, id, false);
        // Ann goes to id 4, so MoveUser can find her by name later.
        state.SetUser(4, ann);
        state.Breakout(0);
        Assert.Equal(1, Logged("Num Rooms allocated is less than 1"));
        // Breakout(0) only logs an error and leaves the single room 0.
        Assert.Equal(new[] { 0 }, state.rooms);
        List<int> synced = state.rooms;
        state.Breakout(2);
        Assert.Equal(new[] { 0, 1, 2 }, state.rooms);
        Assert.NotSame(synced, state.rooms); // a SyncVar goes to the clients when it is set, not when its list changes
        // Each breakout room gets an observer, keyed -1001 and -1002 after the global one at
        // -1000.
        Assert.Equal((1, 2), (state.userLookup[-1001].room, state.userLookup[-1002].room));
        // The four standard users are dealt two to a room.
        Assert.All(new[] { 1, 2 }, room => Assert.Equal(2, state.GetUserList().Count(u => u.userType == UserType.Standard && u.room == room)));
        Assert.Equal(state.userLookup[1].room, HyperChatController.instance.localUser.room);
        state.ListRooms();
        Assert.Contains("Room 1 | 3 users | 1 messages | 1 recent messages", state.chatLogHistory.Last().message);
        state.MoveUser("Ann", 0);
        Assert.Equal(0, state.userLookup[4].room);
        state.MoveUser("Nobody", 1);
        Assert.Equal(1, Logged("User not found: Nobody"));
        // The count is 2 because Breakout(0) stopped before partitioning.
        state.Breakout(2); // again, to deal the users anew
        Assert.Equal(2, Logged("Finished Partitioning"));
        synced = state.rooms;
        state.EndBreakout();
        Assert.Equal(new[] { 0 }, state.rooms);
        Assert.NotSame(synced, state.rooms);
        Assert.All(state.GetUserList(), u => Assert.Equal(0, u.room));
        // EndBreakout removes the room observers but keeps the global one and all four users.
        Assert.Equal(new[] { -1000, 1, 2, 3, 4 }, state.userLookup.Keys.OrderBy(k => k));
    }

    [Fact]
    public async Task ChatGPTSummarizesARoomTheWholeChatAndPropagates()
    {
        Host.Connect(state, 2, false);
        // With two standard users, Breakout(2) puts one in each room.
        state.Breakout(2);
        state.AddChatEntry(new ChatEntry("Which way?", mia), 1);
        state.AddChatEntry(new ChatEntry("North", ann), 1);
        state.AddChatEntry(new ChatEntry("South", ann), 2);
        int count = state.chatLogHistory.Count;
        state.SummarizeRoom(1);
        await WaitFor(() => Logged("Finished Summarize") == 1);
        Assert.Equal(count + 2, state.chatLogHistory.Count);
        Assert.EndsWith("Mia (mod): Which way?\nAnn: North\n", state.chatLogHistory[count].message);
        // The prompt splits into 3 non-empty lines, one before the two history lines, and the
        // reply returned through ChatGPTStandIn.Start's server names that count and the last line,
        // "Ann: North".
        Assert.Equal("Summary of 3 lines, ending with: Ann: North", state.chatLogHistory.Last().message);

        state.SummarizeGlobal(); // per room: one round's summary and the room's; then the global one
        // From count + 2, the two rooms add two summaries of a prompt and a reply each, 8 entries,
        // and the global summary adds 2 more, giving count + 12.
        await WaitFor(() => state.chatLogHistory.Count == count + 12);
        Assert.Equal("ChatGPT 3.5", state.chatLogHistory.Last().user.username);
        Assert.StartsWith("Summary of", state.chatLogHistory.Last().message);
        // The global prompt ends with room 2's summary, so the reply quotes it.
        Assert.Contains("ending with: Room 2: Summary of", state.chatLogHistory.Last().message);

        state.Propagate();
        await WaitFor(() => Logged("All Propagations completed") == 1);
        // Counted over the whole test, this includes the one from SummarizeRoom.
        Assert.Equal(3, Logged("Finished Summarize"));
        // Propagation results wait for the frame loop, so nothing is in the history before the
        // next Update.
        Assert.DoesNotContain(state.chatLogHistory, c => c.user.username == "Room Observer 1");
        state.gameObject.SendMessage("Update");
        ChatEntry fromRoom1 = state.chatLogHistory.Single(c => c.user.username == "Room Observer 1");
        ChatEntry fromRoom2 = state.chatLogHistory.Single(c => c.user.username == "Room Observer 2");
        // Each room gets the other room's summary: room 1's observer posts into room 2, and room
        // 2's into room 1.
        Assert.Equal((2, 1), (fromRoom1.room, fromRoom2.room));
        Assert.EndsWith("Ann: North", fromRoom1.message);
        Assert.EndsWith("Ann: South", fromRoom2.message);

        // summaries keep arriving from other threads while frames run
        Task worker = Task.Run(() =>
        {
            for (int i = 0; i < 1000; i++)
            {
                state.AddChatEntryAsync(new ChatEntry($"async {i}", ann));
                Thread.Sleep(1);
            }
        });
        // This thread runs frames while the worker adds entries, and a final Update takes whatever
        // came after the loop's last frame; all 1000 must arrive with none lost.
        while (!worker.IsCompleted)
            state.gameObject.SendMessage("Update");
        state.gameObject.SendMessage("Update");
        Assert.Equal(1000, state.chatLogHistory.Count(c => c.message.StartsWith("async ")));
    }

    [Fact]
    public void SessionMovesThroughTopicsAndRoundsAndResets()
    {
        state.SetQuestionTitle("Which way?");
        Assert.Equal("Which way?", state.title);
        state.SetTimer(0);
        state.gameObject.SendMessage("Update");
        // With a zero timer, Update reads 0 seconds left at once.
        Assert.Equal(0, state.secondsLeft);
        state.IncrementRound();
        state.IncrementRound();
        Assert.Equal(2, state.round);
        state.IncrementTopic();
        // A new topic sets round back to 0.
        Assert.Equal((1, 0), (state.topic, state.round));
        state.Breakout(1);
        string oldSession = state.sessionID;
        int entries = state.chatLogHistory.Count;
        state.ResetServer();
        // ResetServer writes the old session's snapshot, one line per history entry, before
        // clearing it.
        Assert.Equal(entries, File.ReadAllLines(DataFile(oldSession + "_gamestate.json")).Length);
        Assert.Empty(state.chatLogHistory);
        Assert.Empty(state.chatLog);
        Assert.Equal(new[] { 0 }, state.rooms);
        Assert.False(state.userLookup.ContainsKey(-1001));
        // After the reset, the room observers are gone, users are back in room 0, and topic and
        // round start again.
        Assert.Equal(0, state.userLookup[1].room);
        Assert.NotEqual(oldSession, state.sessionID);
        Assert.Equal((0, 0), (state.topic, state.round));
    }

    [Fact]
    public void IFrameReachesTheClientThroughTheSyncVarHook()
    {
        IFrameSettings old = state.iFrameSettings;
        state.LoadIFrame("https://example.org/poll", IFrameMode.Open);
        // The hook is called by hand with the old and new values, as Mirror would on a change.
        state.SetIFrame(old, state.iFrameSettings); // as Mirror calls the hook when the value changes
        Assert.Equal(new IFrameSettings("https://example.org/poll", IFrameMode.Open), IFrameController.instance.shownSettings);
        old = state.iFrameSettings;
        state.CloseIFrame();
        state.SetIFrame(old, state.iFrameSettings);
        // CloseIFrame keeps the url and changes only the mode.
        Assert.Equal(new IFrameSettings("https://example.org/poll", IFrameMode.Closed), IFrameController.instance.shownSettings);
    }

    [Fact]
    public void RoomHistoryKeepsOneRoundAndTopicWithoutSystemLines()
    {
        state.AddChatEntry(new ChatEntry("Which way?", mia), 1);
        state.AddChatEntry(new ChatEntry("North", ann), 1);
        state.AddChatEntry(new ChatEntry("South", ann), 2);
        state.AddChatEntry(new ChatEntry("Noted", state.systemUser), 1);
        state.IncrementRound();
        state.AddChatEntry(new ChatEntry("East", ann), 1);
        // By default, only the current round and topic count, and the system user's line "Noted"
        // is left out, so room 1 gives just "Ann: East".
        Assert.Equal("Ann: East\n", state.GetChatRoomHistory(1));
        Assert.Equal("Mia (mod): Which way?\nAnn: North\n", state.GetChatRoomHistory(1, round_select: 0));
        // The second argument, 1, keeps only the last of the two lines in round 0.
        Assert.Equal("Ann: North\n", state.GetChatRoomHistory(1, 1, round_select: 0));
        // No entry was made in topic 1, so the result is empty.
        Assert.Equal("", state.GetChatRoomHistory(1, topic_select: 1));
        Assert.Equal(new[] { "Noted", "East" }, GameStateInterface.GetLastChatEntries(state.chatLogHistory, 2).Select(c => c.message));
        // Of the last five entries, "Which way?" to "East", only "South" is in room 2.
        Assert.Equal(new[] { "South" }, GameStateInterface.GetLastChatEntries(state.chatLogHistory, 5, 2).Select(c => c.message));
    }
}
