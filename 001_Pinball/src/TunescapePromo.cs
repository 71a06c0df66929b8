/*
 * Plays a looping promo video on a 320×180 image until B, A or Back is pressed. Background sound
 * is paused while the video plays and resumed on exit. PlayVideo must be called before the screen
 * is drawn in an active state, because drawing reads frames from the player it creates.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Microsoft.Xna.Framework.Media;

namespace Pinball
{
    /// <summary>
    /// Plays the promo video in a loop until a button is pressed.
    /// </summary>
    public class TunescapePromo : Dock
    {
        Video promoVideo;
        TextureImage videoImage;

        VideoPlayer player = null;
        bool active;

        public TunescapePromo()
        {
            // A white-pixel texture fills the image until the first video frame replaces it.
            videoImage = new TextureImage(GameEngine.Engine.SingleWhitePixelTexture);
            videoImage.Width = 320.0f;
            videoImage.Height = 180.0f;

            Children.Add(videoImage);
        }


        public void PlayVideo()
        {
            // The video is loaded once, on the first call, and reused afterwards.
            if (promoVideo == null)
            {
                promoVideo = GameEngine.Engine.Content.Load<Video>("Video\\TunescapePromo");
            }

            GameEngine.Engine.SoundManager.PausePlayback();

            // Each call makes a new player; the exit handler stops and disposes it.
            player = new VideoPlayer();
            active = true;

            player.Play(promoVideo);
        }

        protected override void DrawContents(SpriteBatch spriteBatch)
        {
            if (active)
            {
                // Restarting on Stopped makes the video loop. Frames are taken only while active,
                // so after exit the image keeps its last frame.
                if (player.State == MediaState.Stopped) player.Play(promoVideo);
                videoImage.Texture = player.GetTexture();
            }

            base.DrawContents(spriteBatch);
        }

        public override void HandleGamePadInput(GamePadManager gamePadManager)
        {
            // The buttons are checked on the passed-in manager. If pressed before any PlayVideo
            // call, player is still null and Stop throws.
            if (gamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.B) ||
                gamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.A) ||
                gamePadManager.PressedButtons.Contains(Microsoft.Xna.Framework.Input.Buttons.Back))
            {
                active = false;
                player.Stop();
                player.Dispose();
                GameEngine.Engine.SoundManager.ResumePlayback();

                gamePadManager.PressedButtons.Clear();

                GameEngine.Engine.SoundManager.PlaySound("MenuBack");
                PinballGame.Instance.Jumbotron.GoBack();
            }
        }
    }
}
