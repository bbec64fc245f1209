/*
 * Keeps the shared chat-session state on a Mirror server and pushes it to clients. Synced fields
 * carry the topic, round, countdown, room list and a per-connection user table. Every chat entry
 * goes through AddChatEntry, which stamps it with the current topic, round and time, stores it in
 * the server history, logs to the database and broadcasts it; each client keeps only entries for
 * its own room. Breakout and EndBreakout move users between numbered rooms, and the summary
 * methods build prompts from room history and await ChatGPTInterface. Start must have run on the
 * server before anything that uses database, systemUser or timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Mirror;

public class GameStateInterface : NetworkBehaviour
{
    [Header("Server Broadcast Varibales")]
    public static GameStateInterface instance;
    /// <summary>
    /// Filled by InitVariables from the UTC file time, and used by ResetServer as the key for the
    /// uploaded chat history.
    /// </summary>
    public string sessionID;
    [SyncVar] public int topic;
    [SyncVar] public string title = "Waiting for topic...";
    [SyncVar] public int round;
    [SyncVar] public int secondsLeft;
    [SyncVar] public bool chatMods;
    /// <summary>
    /// The hook runs SetIFrame on clients whenever the server assigns a new value.
    /// </summary>
    [SyncVar(hook = nameof(SetIFrame))] public IFrameSettings iFrameSettings;
    /// <summary>
    /// Rebuilt from the scene on every server Update.
    /// </summary>
    [SyncVar] public List<Player> players;
    /// <summary>
    /// Room 0 is the global chat; Breakout and EndBreakout replace this list, and each reassignment
    /// is what syncs it.
    /// </summary>
    [SyncVar] public List<int> rooms = new List<int> { 0 }; // init global room = 0
    /// <summary>
    /// Keyed by connectionId for real users; -1000 holds the global observer and -1000 minus n
    /// holds the observer of room n.
    /// </summary>
    public readonly SyncDictionary<int, User> userLookup = new SyncDictionary<int, User>();
    [Header("Server Internal Variables")]
    //SERVER AND LOCAL USE
    public List<ChatEntry> chatLogHistory = new List<ChatEntry>();
    /// <summary>
    /// Client side: the entries shown for the local user's room, trimmed to 150 by RpcAddChatEntry.
    /// </summary>
    public List<ChatEntry> chatLog = new List<ChatEntry>();
    //SERVER USE
    List<ChatEntry> asyncChats = new List<ChatEntry>();
    public User systemUser;
    User chatGPTUser;
    User globalObserver;
    Timer timer;
    DatabaseAccessor database;
    /// <summary>
    /// Offset from a sending room to its receiving room; Propagate raises it after each run and a
    /// new topic resets it to 1.
    /// </summary>
    int propagationIndex = 1;
    private void Start()
    {
        Debug.Log("GameStateInterface is alive");
        instance = this;
        // Clients stop here; only the server builds users, the timer and the database link.
        if (!isServer) { return; }
        Debug.Log("Start: starting server.");
        InitVariables();
        // Looks up the spawned accessor by its exact instance name; if no such object exists, Find
        // returns null and GetComponent throws.
        database = GameObject.Find("DatabaseAccessor(Clone)").GetComponent<DatabaseAccessor>();
        SetupSystemUser();
        // Default 90-second countdown; SetTimer replaces it.
        timer = new Timer(90f);

        // These pass the chatMods filter because systemUser is a System user.
        AddChatEntry(new ChatEntry("Welcome to ThinkScape!", systemUser));
        AddChatEntry(new ChatEntry("Please keep chat on-topic, appropriate, and friendly.", systemUser));
    }
    private void Update()
    {
        if (isServer)
        {
            ExecuteAsyncChats();
            UpdatePlayerList();
            // Truncated to whole seconds, so 12.7 seconds remaining syncs as 12.
            secondsLeft = (int) timer.GetTimeRemaining();
        }
    }
    void InitVariables(){
        sessionID = DateTime.Now.ToFileTimeUtc().ToString();
        round = 0;
        topic = 0;
        propagationIndex = 1;
    }

    void SetupSystemUser(){
        systemUser = new User("System", Color.black, UserType.System);
        chatGPTUser = new User("ChatGPT 3.5", Color.gray, UserType.System);
        globalObserver = new User("Global Observer", Color.gray, UserType.System);
        // Only the global observer enters the lookup; systemUser and chatGPTUser exist only as
        // authors of entries.
        userLookup.Add(-1000, globalObserver);
    }
    public List<User> GetUserList(){
        return userLookup.Values.ToList();
    }
    void ExecuteAsyncChats(){
        // Entries are added while the lock is held, so a background task calling AddChatEntryAsync
        // waits until the batch is cleared, and nothing is lost between the loop and Clear.
        lock(asyncChats){
            if(asyncChats.Count > 0){
                foreach(ChatEntry c in asyncChats){
                    AddChatEntry(c);
                }
                asyncChats.Clear();
            }
        }
    }
    public void ConnectUser(NetworkConnection c)
    {
        // A new connection starts with a default User until SetUser replaces it.
        if (!isServer) { return; }
        // add user to userlookup
        userLookup.Add(c.connectionId, new User());
        // setid on player
        c.identity.GetComponent<Player>().RpcSetID(c.connectionId);
        // send full chat log to player individually
        List<ChatEntry> cur_round_chat = GetLastChatEntries(chatLogHistory, 50, -1);
        // Room -1 means no room filter, so the newcomer gets the last 50 entries from all rooms
        // together.
        TargetAddChatList(NetworkServer.connections[c.connectionId], cur_round_chat);
    }

    [ClientRpc]
    public void RpcOnUserConnect(User u)
    {
        HyperChatController.instance.OnUserConnect(u);
    }
    public void DisconnectUser(int connectionID)
    {
        // Only the lookup entry is removed; clients are not told here.
        userLookup.Remove(connectionID);
    }
    [ClientRpc]
    public void RpcOnUserDisconnect(User u)
    {
        HyperChatController.instance.OnUserDisconnect(u);
    }

    void UpdatePlayerList()
    {
        // FindObjectsOfType scans the scene every frame the server runs.
        players = FindObjectsOfType<Player>().ToList();
    }
    public void SetUser(int connectionID, User u){
        // Only logs; the write below still happens on a client.
        if(!isServer)
            Debug.Log("Not called from server");
        // Writing through the indexer replaces the entry so the SyncDictionary sends it, then the
        // owning player is told to refresh its view.
        userLookup[connectionID] = u;
        NetworkServer.connections[connectionID].identity.GetComponent<Player>().RpcUpdateView();
    }
    public void AddChatEntryAsync(ChatEntry c){
        //this is mostly a wrapper to allow async methods to still use chatGPT
        if(!isServer) return;
        // Queued instead of added because AddChatEntry sends RPCs and writes state that the
        // main-thread Update path also uses.
        lock(asyncChats) asyncChats.Add(c);
    }
    public void AddChatEntry(ChatEntry c)
    {
        if (!isServer) return;

        // While chat is moderators-only, entries from Standard users are dropped silently; System
        // and Moderator entries still go through.
        if(chatMods && c.user.userType == UserType.Standard)
            return;
        // Add to local variable, save to database, propagate RPC to all clients
        c.topic = topic;
        c.round = round;
        c.timestamp = Time.time;
        chatLogHistory.Add(c);
        // Called once for each accepted entry, before the broadcast.
        database.LogNewData();
        // Sent to every client; each client discards entries that are not for its current room.
        RpcAddChatEntry(c);
    }
    public void AddChatEntry(ChatEntry c, int room)
    {
        if (!isServer) return;
        // A fresh entry is built so the caller's object is not re-roomed, which lets
        // SendToAllRooms reuse one entry for several rooms.
        ChatEntry c_new = new ChatEntry(c.message, c.user, room);
        AddChatEntry(c_new);
        Debug.Log($"Added chat: {c_new}, {c_new.room}, {room}");
    }

    public void UpdateUserRoom(int id, int room)
    {
        // An unknown id throws KeyNotFoundException here; MoveUser catches it, other callers
        // don't.
        Debug.Log($"Updating user room: moving {userLookup[id].username} (id: {id}) to room: {room}");
        User u = userLookup[id];
        u.room = room;
        // The changed copy is written back so the SyncDictionary stores and syncs the new room.
        userLookup[id] = u;
        // Sends up to 100 of the latest entries of the new room to that one client.
        List<ChatEntry> room_chat = GetLastChatEntries(chatLogHistory, 100, room);
        TargetAddChatList(NetworkServer.connections[id], room_chat);
    }
    public void UpdateUserTyping(int id, bool isTyping)
    {
        // Same read-modify-write pattern as UpdateUserRoom, so the typing flag syncs.
        User u = userLookup[id];
        u.isTyping = isTyping;
        userLookup[id] = u;
    }
    [TargetRpc]
    public void TargetAddChatList(NetworkConnection target, List<ChatEntry> c_list){
        // Entries are merged into chatLog without clearing it, and ones already present are
        // skipped.
        Debug.Log($"Adding {c_list.Count} messages to this client's gamestateinterface");
        foreach(ChatEntry c in c_list){
            if(!chatLog.Contains(c)){
                chatLog.Add(c);
            }
        }
        Debug.Log("Successfully added messages.");
    }
    [ClientRpc]
    public void RpcAddChatEntry(ChatEntry c)
    {
        // Filtering uses the local user's current room, so a move takes effect for later
        // broadcasts only.
        if (c.room == HyperChatController.instance.localUser.room){
            chatLog.Add(c);
            // Drops the oldest entries one at a time until 150 remain.
            while(chatLog.Count > 150)
                chatLog = chatLog.Skip(1).ToList();
        }
    }

    [ClientRpc]
    public void RpcClearChatLog()
    {
        chatLog.Clear();
    }

    [Command]
    public void CmdAddRooms(int numRooms)
    {
        // Each pass appends one more than the current maximum: rooms {0,1,2} with numRooms 2
        // becomes {0,1,2,3,4}.
        for (int i = 0; i < numRooms; i++)
        {
            rooms = rooms.Append(rooms.Max() + 1).ToList();
        }
    }
    //Context Actions
    public void ListRooms()
    {
        string s = "ROOMS LIST:";
        for (int i = 0; i < rooms.Count; i++)
        {
            // Each room gets a user count, a total message count and a count of messages stamped
            // within the last 60 seconds of Time.time.
            int num_users_in_room = GetUserList().Where(o => o.room == rooms[i]).Count();
            int num_total_messages_in_room = chatLogHistory.Where(o => o.room == rooms[i]).Count();
            int num_recent_messages_in_room = chatLogHistory.Where(o => o.room == rooms[i] && o.timestamp > Time.time - 60).Count();
            s += $"\n -> Room {rooms[i]} | {num_users_in_room} users | {num_total_messages_in_room} messages | {num_recent_messages_in_room} recent messages";
        }
        // The report goes into room 0 with the fourth argument set to true.
        ChatEntry c = new ChatEntry(s, systemUser, 0, true);
        AddChatEntry(c);
    }
    public void Breakout(int numRooms)
    {
        // Rejects zero or negative counts before any state changes.
        if (numRooms < 1) { Debug.LogError("Num Rooms allocated is less than 1"); return; }
        List<int> roomsPool = new List<int>();
        rooms = new List<int>();
        rooms.Add(0);
        // For numRooms 3, rooms becomes {0,1,2,3} and observers are written at keys -1001, -1002
        // and -1003, overwriting any left from an earlier breakout.
        for (int room = 1; room < numRooms + 1; room++)
        {
            roomsPool.Add(room);
            rooms.Add(room);
            AddChatEntry(new ChatEntry($"Welcome to ThinkTank {room}", systemUser, room, false));
            User tempUser = new User($"Room Observer {room}", Color.yellow, UserType.System);
            tempUser.room = room;
            userLookup[-1000-room] = tempUser;
        }
        Debug.Log($"New rooms: {rooms}");
        //users
        var standardUsers = userLookup.Where(o => o.Value.userType == UserType.Standard);
        List<int> usersToPartition = standardUsers.Select(o => o.Key).ToList();
        Debug.Log($"Partitioning connections: {usersToPartition}");

        List<int> roomsRemainigPool = new List<int> ();
        roomsRemainigPool.AddRange(roomsPool);
        foreach (int id in usersToPartition)
        {
            // Draws rooms without replacement and refills the pool when it is empty, so sizes
            // differ by at most one: 5 users over 2 rooms gives rooms of 3 and 2.
            int selected_room = roomsRemainigPool[UnityEngine.Random.Range(0, roomsRemainigPool.Count)];
            UpdateUserRoom(id, selected_room);
            NetworkServer.connections[id].identity.GetComponent<Player>().RpcUpdateView();
            roomsRemainigPool.Remove(selected_room);
            if (roomsRemainigPool.Count == 0) roomsRemainigPool.AddRange(roomsPool);
        }
        Debug.Log("Finished Partitioning");
    }
    public void EndBreakout()
    {
        rooms = new List<int>();
        rooms.Add(0);
        // Every non-System user, moderators included, goes back to room 0.
        List<int> connections = userLookup.Where(o => o.Value.userType != UserType.System).Select(o => o.Key).ToList();
        foreach (int id in connections)
        {
            UpdateUserRoom(id, 0);
            NetworkServer.connections[id].identity.GetComponent<Player>().RpcUpdateView();
        }
        // Removes each System entry whose room is nonzero, which includes the observers Breakout
        // placed in rooms 1 and up; the keys are first collected with ToList so the dictionary
        // isn't changed while it is being enumerated.
        var observers = userLookup.Where(o => o.Value.userType == UserType.System && o.Value.room != 0).ToList();
        for (int i = 0; i < observers.Count; i++)
        {
            userLookup.Remove(observers[i].Key);
        }
        Debug.Log("Finished End Breakout");
    }
    public void SendToAllRooms(ChatEntry c)
    {
        // One copy goes to each room in the list, room 0 included.
        foreach (int room in rooms)
        {
            AddChatEntry(c, room);
        }
        Debug.Log("Finished Send all");
    }
    //async
    public string GetChatRoomHistory(int room, int limit = 50, int? round_select = null, int? topic_select = null)
    {
        // Missing round or topic falls back to the current ones.
        if (!round_select.HasValue) round_select = round;
        if (!topic_select.HasValue) topic_select = topic;
        // System-authored entries are excluded, so logged prompts and replies are not fed back
        // into new prompts; the rest are filtered by room, round and topic, then cut to the last
        // limit entries.
        var relevant_history = GetLastChatEntries(chatLogHistory.Where(o => o.room == room && o.user.userType != UserType.System && o.round == round_select && o.topic == topic_select).ToList(), limit);
        string chat_history = "";
        foreach (var message in relevant_history)
        {
            string temp = (message.user.userType == UserType.Moderator) ? " (mod)" : "";
            chat_history += $"{message.user.username}{temp}: {message.message}\n";
        }
        return chat_history;
    }
    /// <summary>
    /// Room -1 takes entries from every room. With 120 entries and limit 50, the first 70 are
    /// skipped; with fewer than limit, none are.
    /// </summary>
    public static List<ChatEntry> GetLastChatEntries(List<ChatEntry> chatEntries, int limit, int room = -1)
    {
        if (room == -1)
        {
            return chatEntries.Skip(Mathf.Max(0, chatEntries.Count() - limit)).ToList();
        }
        List<ChatEntry> roomEntries = chatEntries.Where(o => o.room == room).ToList();
        return roomEntries.Skip(Mathf.Max(0, roomEntries.Count() - limit)).ToList();
    }
    /// <summary>
    /// async void: the caller can't await it, and a failed completion surfaces only as an
    /// unobserved exception.
    /// </summary>
    public async void SummarizeRoom(int room)
    {
        //operate on the room we're in
        Debug.Log($"Summarizing room: {room}");
        string chat_history = GetChatRoomHistory(room);
        string c1 = "This is a block of chat dialog in which a moderator labeled (mod) asks a question to a group of participants. Please summarize the main points raised in the dialog. Also, please identify the response that had the greatest level of support among chat participants. And finally, identify which participants supported that point and which participants expressed conflicting views: \n";
        c1 += chat_history;
        // The full prompt is logged as a room 0 entry before the request is sent.
        AddChatEntry(new ChatEntry("Asked ChatGPT:\n" + c1, systemUser, 0, true));  // add to logs
        
        string output = await ChatGPTInterface.GetCompletion(c1);
        AddChatEntry(new ChatEntry(output, chatGPTUser));  // add to logs
        Debug.Log("Finished Summarize");

    }
    public async void SummarizeGlobal()
    {
        Debug.Log($"Summarizing Global history for topic {topic} {round}");
        // loop through rooms, get summaries, add to message and include global observer's name in from label
        string roomSummaries="";
        foreach (int room in rooms)
        {
            string roundSummaries = "";
            // The global room is not summarized.
            if (room == 0) continue;
            // Covers rounds 0 through the current round inclusive, so round 2 means three requests
            // for each room, made one after another.
            for (int roundID = 0; roundID < round + 1; roundID++)
            {
                string chat_history = GetChatRoomHistory(room, 50, round_select: roundID);
                string c1 = "This is a block of chat dialog in which a moderator labeled (mod) asks a question to a group of participants. Please summarize the main points raised in the dialog. Also, please identify the response that had the greatest level of support among chat participants. \n";
                c1 += chat_history;
                AddChatEntry(new ChatEntry("Asked ChatGPT:\n" + c1, systemUser, 0, true));  // add to logs

                string output = await ChatGPTInterface.GetCompletion(c1);
                // Each per-round answer is posted with allRooms set and also collected for the
                // room-level prompt.
                AddChatEntry(new ChatEntry(output, chatGPTUser, 0, allRooms: true));  // add to logs to all rooms
                roundSummaries += $"ROUND {roundID}: \n{output}\n\n";
            }
            // Second stage: the collected per-round summaries of one room are merged into one room
            // summary.
            string c2 = "You are a chat summarizer. You will receive summaries of rounds of chat. Please take those summaries and write one  summary of the chat room's reasoning splitting by question if multiple were asked. Please provide the main points discussed and some of the reasoning for and against the main answers considered. Avoid mentioning any individuals by name.\n\n";
            c2 += roundSummaries;
            AddChatEntry(new ChatEntry("Asked ChatGPT:\n" + c2, systemUser, 0, true));  // add to logs

            string output2 = await ChatGPTInterface.GetCompletion(c2);
            AddChatEntry(new ChatEntry(output2, chatGPTUser, 0, allRooms: true));  // add to logs to all rooms
            roomSummaries += $"Room {room}: {output2}\n\n";
        }
        // Final stage: all room summaries are combined into one global prompt, and its answer is
        // posted as a ChatGPT entry.
        string final_prompt = "You are a chat summarizer. You will receive summaries of different chats discussing the same question. Please take those summaries and write one global summary determining which answers had the most support. Also include the reasoning as to why each choice was made. Begin your reply with: 'Hi, I\'m the global observer. I watched all of the groups, and this is what I saw…'";
        final_prompt += roomSummaries;
        AddChatEntry(new ChatEntry("Asked ChatGPT:\n" + final_prompt, systemUser, 0, true));  // add to logs

        string globalSumm = await ChatGPTInterface.GetCompletion(final_prompt);
        AddChatEntry(new ChatEntry(globalSumm, chatGPTUser));  // add to logs
    }

    // ==================== PROPAGATION TECHIQUE - helper functions ====================
    public async void Propagate()
    {
        // get rooms and create list of n async calls
        // rooms count minus one because we don't count global chat
        Debug.Log($"Propagating summaries from each room to one that is {propagationIndex} rooms away");
        // One background task per non-global room; all run at the same time.
        List<Task> tasks = new List<Task>();
        foreach (int room in rooms)
        {
            if (room == 0) continue;
            // Wraps within 1..max room: with rooms {0,1,2,3} and index 1, room 1 goes to 2, 2 to
            // 3, and 3 to ((3+0)%3)+1 = 1.
            int receiverRoom = ((room + propagationIndex - 1) % rooms.Max()) + 1;
            // Task.Run moves the work to the thread pool, which is why PropagateRoomSummary only
            // queues entries through AddChatEntryAsync.
            var new_task = Task.Run(() =>
            {
                return PropagateRoomSummary(room, receiverRoom);
            });
            tasks.Add(new_task);
        }
        
        // The index rises only after every room's task finishes, so the next call shifts each
        // summary one room further.
        await Task.WhenAll(tasks);
        Debug.Log($"All Propagations completed. Propagation Index: {propagationIndex}");
        propagationIndex++;
    }
    /// <summary>
    /// Two requests in sequence: first summarize the room's current-round history, then compress
    /// that into a short first-person report posted to receiverRoom as the source room's observer.
    /// </summary>
    private async Task PropagateRoomSummary(int room, int receiverRoom)
    {
        //we have to synchronously execute the chatGPT calls so use AddChatEntryAsync
        // extract room chat history
        string chat_history = GetChatRoomHistory(room);
        // 1. summarize
        string c1 = "You are a chat summarizer. You will be provided a block of chat dialog in which a moderator labeled (mod) asks a question to a group of participants. Please summarize the main points raised in the dialog. Also, please identify the response that had the greatest level of support among chat participants. And finally, identify which participants supported that point and which participants expressed conflicting views: \n";
        c1 += chat_history;
        AddChatEntryAsync(new ChatEntry("Asked ChatGPT:\n" + c1, systemUser, 0, true));  // add to logs
        string output = await ChatGPTInterface.GetCompletion(c1);
        AddChatEntryAsync(new ChatEntry("Received from ChatGPT:\n" + output, systemUser, 0, true));  // add to logs
        // 2. Send Summary
        string c2 = $"Please summarize the following text in the fewest words possible and express it in the first person as if you observed this group. Avoid discussing individual participants by name. Please start your response with 'I observed group {room} discussing ...'\n";
        c2 += output;
        AddChatEntryAsync(new ChatEntry("Asking ChatGPT:\n" + c2, systemUser, 0, true));  // add to logs
        string output2 = await ChatGPTInterface.GetCompletion(c2);
        // First throws InvalidOperationException when no observer exists for the room, as before
        // any Breakout; the task then faults and WhenAll rethrows in Propagate.
        User user_room = userLookup.Where(o => o.Key == -1000-room).First().Value;
        // The only entry here that goes to a breakout room; the others are logs in room 0.
        AddChatEntryAsync(new ChatEntry(output2, user_room, receiverRoom));  // add recieved summarized chat to new room
        AddChatEntryAsync(new ChatEntry("Received from ChatGPT:\n" + output2, chatGPTUser, 0, true));  // add to logs
        Debug.Log("Finished Summarize");
    }
    public void IncrementTopic()
    {
        Debug.Log("Incrementing Topic");
        topic += 1;
        // A new topic starts again at round 0 with the first propagation offset.
        round = 0;
        propagationIndex = 1;
    }
    public void IncrementRound()
    {
        Debug.Log("Incrementing Round");
        round += 1;
    }

    public void ResetServer()
    {
        Debug.Log("Resetting Server");
        //save the old game state first
        database.UploadGameState(chatLogHistory.ToList(), sessionID);
        ClearServerHistory();
        ClearClientHistory();
        // Returns everyone to room 0 and drops room observers; InitVariables then issues a new
        // sessionID.
        EndBreakout();
        InitVariables();
    }
    public void ClearServerHistory()
    {
        chatLogHistory.Clear();
    }
    public void ClearClientHistory()
    {
        RpcClearChatLog();
    }

    public void MoveUser(string username, int room)
    {
        try
        {
            // The first user with that name is taken; no match makes First throw, and the catch
            // logs it, as it does any failure inside UpdateUserRoom.
            int id = userLookup.Where(o => o.Value.username == username).Select(o => o.Key).First();
            UpdateUserRoom(id, room);
        }
        catch
        {
            Debug.Log($"User not found: {username}");
        }
    }
    public void SetTimer(int time)
    {
        // Update reads the new timer the next frame, so secondsLeft follows it at once.
        timer = new Timer(time);
    }
    public void SetQuestionTitle(string topic)
    {
        // The parameter named topic sets the title string only; the numeric topic field is not
        // changed.
        title = topic;
    }
    public void LoadIFrame(string url, IFrameMode mode)
    {
        Debug.Log($"Loading iframe: {url}, with mode: {mode} {Enum.GetName(typeof(IFrameMode), mode)}");
        iFrameSettings = new IFrameSettings(url, mode);
    }
    public void CloseIFrame()
    {
        Debug.Log("Closing iframe:");
        // The URL is kept and only the mode becomes Closed, so clients get the change through the
        // hook.
        iFrameSettings = new IFrameSettings(iFrameSettings.url, IFrameMode.Closed);
    }
    public void ChatMods()
    {
        chatMods = true;
        // The notice is still posted because systemUser is not a Standard user.
        AddChatEntry(new ChatEntry("Chat has been set to Mods Only", systemUser));
    }
    public void ChatOpen()
    {
        chatMods = false;
        AddChatEntry(new ChatEntry("Chat has been opened to all users", systemUser));
    }

    /// <summary>
    /// Runs as the SyncVar hook, so it fires on clients and passes only the new settings on.
    /// </summary>
    public void SetIFrame(IFrameSettings oldSettings, IFrameSettings newSettings)
    {
        IFrameController.instance.MaybeSetIFrameSettings(newSettings);
    }
}
