using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using XNAGameEngine;

namespace Pinball
{
    /// <summary>
    /// The local player: a pad, the ragdoll that is the player's ball, and the profile that owns
    /// the avatar and the name stored with a high score.
    /// </summary>
    public class PinballPlayer : Player
    {
        /// <summary>
        /// Stored with a high score when no gamer is signed in on the player's pad.
        /// </summary>
        public const string DefaultScoreName = "Player";

        Ragdoll body;
        public Ragdoll Body
        {
            get { return body; }
        }

        string scoreName = DefaultScoreName;
        public string ScoreName
        {
            get { return scoreName; }
        }

        /// <summary>
        /// The gamer signed in on the player's pad, or null.
        /// </summary>
        public SignedInGamer SignedInGamer
        {
            get { return Gamer.SignedInGamers[PlayerIndex]; }
        }

        /// <summary>
        /// Kept between balls, so the player's own avatar comes back with every Reset.
        /// </summary>
        AvatarDescription avatarDescription;

        public PinballPlayer(PlayerIndex playerIndex)
            : base(playerIndex)
        {
            body = new Ragdoll(PinballGame.StartPosition, true);
        }

        /// <summary>
        /// Takes the name of the gamer now signed in on the player's pad, or the default name, and
        /// puts the player's avatar back on the ball.
        /// </summary>
        public void Reset()
        {
            SignedInGamer gamer = SignedInGamer;
            scoreName = gamer != null ? gamer.Gamertag : DefaultScoreName;

            if (avatarDescription == null)
            {
                avatarDescription = AvatarDescription.CreateRandom();
            }
            body.SetAvatar(avatarDescription);
        }

        public void SetRandomAvatar()
        {
            body.SetRandomAvatar();
        }

        /// <summary>
        /// Runs on the physics thread. In Be The Ball the sticks steer the player's avatar.
        /// </summary>
        public void UpdatePhysics(float secondsElapsed)
        {
            if (PinballGame.Instance.GameType == EGameType.BeTheBall && !body.Drained)
            {
                body.DoMoveRotate();
            }
        }
    }
}
