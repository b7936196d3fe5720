// Stands for XNA 4.0's Microsoft.Xna.Framework.GamerServices (player sign-in), which MonoGame
// lacks. Holds only what NetworkHandler.cs and LIVELobby.cs touch. No gamer is ever signed in.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player profile. SignedInGamers is always empty.
    /// </summary>
    public abstract class Gamer
    {
        static readonly GamerCollection<SignedInGamer> sm_signedIn =
            new GamerCollection<SignedInGamer>(new SignedInGamer[0]);

        public string Gamertag { get; }

        public static GamerCollection<SignedInGamer> SignedInGamers
        {
            get { return sm_signedIn; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; }
    }

    /// <summary>
    /// Read-only list of gamers.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }
}
