// Stands for XNA 4.0's Microsoft.Xna.Framework.Net (network sessions), which MonoGame lacks.
// Holds only what NetworkHandler.cs and LIVELobby.cs touch. There is no session service:
// Find returns an empty collection; Create, Join and JoinInvited throw, and the callers catch.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { PlayerMatch }

    public enum NetworkSessionState { Lobby, Playing }

    public enum SendDataOptions { Reliable }

    public class NetworkSessionProperties
    {
    }

    public class NetworkGamer : Gamer
    {
        public bool IsReady { get; set; }
        public bool IsHost { get; }
        public bool IsLocal { get; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        /// <summary>
        /// Always false in this stub; in XNA it is true while received packets wait to be read.
        /// </summary>
        public bool IsDataAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// Drops the packet in this stub; XNA sends it to the session's gamers.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
        }

        /// <summary>
        /// Reads nothing and gives a null sender in this stub; XNA reads the next packet and names
        /// who sent it.
        /// </summary>
        public void ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            sender = null;
        }
    }

    /// <summary>
    /// Packet buffer; the callers only use the inherited BinaryWriter members.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }
    }

    /// <summary>
    /// Packet buffer; the callers only use the inherited BinaryReader members.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }
    }

    public class QualityOfService
    {
        public bool IsAvailable { get; }
        public TimeSpan AverageRoundtripTime { get; }
    }

    public class AvailableNetworkSession
    {
        public string HostGamertag { get; }
        public int CurrentGamerCount { get; }
        public int OpenPublicGamerSlots { get; }
        public QualityOfService QualityOfService { get; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection()
            : base(new AvailableNetworkSession[0])
        {
        }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// No session can be made, so no instance ever exists; the instance members only have to
    /// compile, and no event is ever raised.
    /// </summary>
    public sealed class NetworkSession
    {
        NetworkSession()
        {
        }

        static Exception NoService()
        {
            return new InvalidOperationException("No network session service.");
        }

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted { add { } remove { } }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType,
            IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            return new AvailableNetworkSessionCollection();
        }

        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            throw NoService();
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw NoService();
        }

        public static NetworkSession JoinInvited(IEnumerable<SignedInGamer> localGamers)
        {
            throw NoService();
        }

        public GamerCollection<NetworkGamer> AllGamers { get; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; }
        public bool IsHost { get; }
        public bool IsEveryoneReady { get; }
        public NetworkSessionState SessionState { get; }
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined { add { } remove { } }
        public event EventHandler<GamerLeftEventArgs> GamerLeft { add { } remove { } }
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded { add { } remove { } }
        public event EventHandler<GameStartedEventArgs> GameStarted { add { } remove { } }
        public event EventHandler<GameEndedEventArgs> GameEnded { add { } remove { } }

        public void Update()
        {
        }

        public void StartGame()
        {
        }

        public void EndGame()
        {
        }

        public void ResetReady()
        {
        }

        public void Dispose()
        {
        }
    }
}
