/*
 * Wraps Steamworks.NET matchmaking calls for creating, finding, joining and leaving lobbies. Each
 * asynchronous call returns a handle that is bound, together with the caller's delegate, into a
 * CallResult kept in a static field, which holds a reference to it until Steam delivers the
 * result. Starting the same kind of request again replaces the stored CallResult.
 */
using Steamworks;
using Screens.Menus;

namespace Steam
{
    public class Lobbies
    {
        /// <summary>
        /// One slot per request type; public and private creation use separate slots.
        /// </summary>
        private static CallResult<LobbyCreated_t> publicLobbyCreated;
        private static CallResult<LobbyCreated_t> privateLobbyCreated;
        private static CallResult<LobbyMatchList_t> lobbyMatchList;
        private static CallResult<LobbyEnter_t> lobbyEntered;

        public void Init()
        {

        }

        public static void CreatePublicLobby(int players, CallResult<LobbyCreated_t>.APIDispatchDelegate func)
        {
            Logger.Log("creating public lobby");
            var callback = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, players);
            publicLobbyCreated = new CallResult<LobbyCreated_t>(func, callback);
        }

        public static void CreatePrivateLobby(int players, CallResult<LobbyCreated_t>.APIDispatchDelegate func)
        {
            Logger.Log("creating private lobby");
            // Private lobbies use Steam's friends-only type.
            var callback = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, players);
            privateLobbyCreated = new CallResult<LobbyCreated_t>(func, callback);
        }

        public static void FindLobbies(CallResult<LobbyMatchList_t>.APIDispatchDelegate func, ELobbyDistanceFilter dist)
        {
            Logger.Log("searching for lobbies");
            // These filters apply to the next RequestLobbyList call: only lobbies with a "players"
            // value of at least 1 and a "netVersion" equal to this build's are returned, matching
            // the metadata CreateServerMenu writes.
            SteamMatchmaking.AddRequestLobbyListNumericalFilter("players", 1, ELobbyComparison.k_ELobbyComparisonEqualToOrGreaterThan);
            SteamMatchmaking.AddRequestLobbyListNumericalFilter("netVersion", LobbyScreen.NETWORK_VER, ELobbyComparison.k_ELobbyComparisonEqual);
            SteamMatchmaking.AddRequestLobbyListDistanceFilter(dist);
            var callback = SteamMatchmaking.RequestLobbyList();
            lobbyMatchList = new CallResult<LobbyMatchList_t>(func, callback);
        }

        public static void JoinLobby(CSteamID lobby, CallResult<LobbyEnter_t>.APIDispatchDelegate func)
        {
            Logger.Log("joining lobby");
            var callback = SteamMatchmaking.JoinLobby(lobby);
            lobbyEntered = new CallResult<LobbyEnter_t>(func, callback);
        }

        public static void LeaveLobby(ulong lobby)
        {
            Logger.Log("leaving lobby");
            SteamMatchmaking.LeaveLobby(new CSteamID(lobby));
            // Also marks the P2P layer as no longer in a server.
            P2PNetworking.InServer = false;
        }
    }
}
