// A plain stand-in for Steamworks (the Steam client and its servers). It does the work for the game
// instances running on this machine: lobbies live as files in a shared folder, P2P packets go as UDP
// datagrams on 127.0.0.1, stats are kept in local files. No canned answers. See README.md.
// This file: the value types, enums and delegates the game's code names.
using System.Text;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct SteamAPICall_t
    {
        internal ulong m_SteamAPICall;
    }

    public struct SteamLeaderboard_t
    {
        internal ulong m_SteamLeaderboard;
    }

    public struct SteamLeaderboardEntries_t
    {
        internal ulong m_SteamLeaderboardEntries;
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public enum EResult
    {
        k_EResultOK = 1,
    }

    public enum ELobbyType
    {
        k_ELobbyTypeFriendsOnly = 1,
        k_ELobbyTypePublic = 2,
    }

    public enum ELobbyComparison
    {
        k_ELobbyComparisonEqual = 0,
        k_ELobbyComparisonEqualToOrGreaterThan = 2,
    }

    public enum ELobbyDistanceFilter
    {
        Default = 1,
        Far = 2,
        Worldwide = 3,
    }

    // The game only names the type; the stand-in reports every entry as a chat message (1).
    public enum EChatEntryType
    {
    }

    public enum EP2PSend
    {
        k_EP2PSendUnreliable = 0,
        k_EP2PSendReliable = 2,
    }

    // The stand-in also reports 3 (destination not logged in) for IDs that never ran here.
    public enum EP2PSessionError
    {
        k_EP2PSessionErrorTimeout = 4,
    }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestGlobalAroundUser = 1,
        k_ELeaderboardDataRequestFriends = 2,
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
    }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyMatchList_t
    {
        public uint m_nLobbiesMatching;
    }

    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyDataUpdate_t
    {
        public ulong m_ulSteamIDLobby;
    }

    // Posted when a member enters or leaves (or the owner changes); the game reads no field.
    public struct LobbyChatUpdate_t
    {
    }

    public struct LobbyChatMsg_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_iChatID;
    }

    public struct GameLobbyJoinRequested_t
    {
        public CSteamID m_steamIDLobby;
        public CSteamID m_steamIDFriend;
    }

    public struct P2PSessionRequest_t
    {
        public CSteamID m_steamIDRemote;
    }

    public struct P2PSessionConnectFail_t
    {
        public CSteamID m_steamIDRemote;
        public byte m_eP2PSessionError;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
    }
}
