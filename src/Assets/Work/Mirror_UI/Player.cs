using Mirror;

public class Player : NetworkBehaviour
{
    public int id;
    [ClientRpc]
    public void RpcSetID(int id)
    {
        this.id = id;
    }
    [ClientRpc]
    public void RpcUpdateView()
    {
        // the local client follows its own entry, and so its room
        if (!isLocalPlayer) return;
        // An id missing from userLookup throws, so RpcSetID must come first.
        HyperChatController.instance.localUser = GameStateInterface.instance.userLookup[id];
    }
}
