/*
 * Runs the game's in-scene display screen: it builds one UI tree of score readouts, title art and
 * menus, switches between them as a mode state machine, and draws each frame into a small
 * off-screen texture that is then shown on the screen surface. SetJumbotronMode is the hub: it
 * fades out or tears down the old mode, records it on a back-stack, then sets up the new mode's
 * visibility, input focus and fade-in. RenderTexture must run before Draw each frame, because Draw
 * only shows the texture RenderTexture last produced. The camera, water and scene drawing depend
 * on whether the mode is InGame.
 */
namespace Pinball
{
    using XNAGameEngine;
    using Matrix = Microsoft.Xna.Framework.Matrix;
    using Vector3 = Microsoft.Xna.Framework.Vector3;

    using Color = Microsoft.Xna.Framework.Graphics.Color;
    using DepthStencilBuffer = Microsoft.Xna.Framework.Graphics.DepthStencilBuffer;
    using DepthFormat = Microsoft.Xna.Framework.Graphics.DepthFormat;
    using GraphicsDevice = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
    using RenderTarget2D = Microsoft.Xna.Framework.Graphics.RenderTarget2D;
    using SaveStateMode = Microsoft.Xna.Framework.Graphics.SaveStateMode;
    using SpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
    using SpriteBlendMode = Microsoft.Xna.Framework.Graphics.SpriteBlendMode;
    using SpriteFont = Microsoft.Xna.Framework.Graphics.SpriteFont;
    using SpriteSortMode = Microsoft.Xna.Framework.Graphics.SpriteSortMode;
    using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
    using Guide = Microsoft.Xna.Framework.GamerServices.Guide;
    using MathHelper = Microsoft.Xna.Framework.MathHelper;
    using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;
    using System;
    using System.Collections.Generic;

    public class MainJumbotron : Jumbotron
    {
        /// <summary>
        /// Set when the type is first used, so PinballGame.Instance and its ComicFont must already
        /// exist by the time any MainJumbotron code first runs.
        /// </summary>
        public static SpriteFont Font = PinballGame.Instance.ComicFont;

        /// <summary>
        /// Loaded once for each instance as it is built; the title screen shows it through a
        /// TextureImage sized 300 by 90.
        /// </summary>
        private Texture2D logoTexture = GameEngine.Engine.LoadTexture("Logo");

        /// <summary>
        /// Pixel size of the off-screen target; 320 by 180 is a 16:9 ratio, which matches the
        /// aspect ratio used in UpdateCamera's projection.
        /// </summary>
        public const int RenderTargetWidth = 320;
        public const int RenderTargetHeight = 180;
        /// <summary>
        /// Length in milliseconds of every menu fade-in and fade-out that SetJumbotronMode starts,
        /// except the 3000 ms title fade-in.
        /// </summary>
        public const float TextTransitionMS = 150.0f;

        public EJumbotronMode JumbotronMode { get { return jumbotronMode; } }

        /// <summary>
        /// Render target and matching depth buffer that RenderTexture swaps in, so the screen
        /// contents are drawn at 320x180 independently of the back buffer.
        /// </summary>
        private RenderTarget2D jumbotronRenderTarget;
        private DepthStencilBuffer jumbotronStencilBuffer;
        /// <summary>
        /// Result of the last RenderTexture call; it stays null until that method has run once.
        /// </summary>
        private Texture2D jumbotronTexture;
        private UserInterface userInterface;

        private SpriteBatch spriteBatch;

        private TextBlock scoreText;
        private HorizontalStack ballStack;
        private TextBlock ballText;
        private HorizontalStack maniaStack;
        private TextBlock maniaSecondsText;
        private ExplodingText explodingText;

        private TextBlock pressStartText;

        private SimpleCamera camera;
        private Matrix jumbotronViewMatrix;
        private Matrix jumbotronProjectionMatrix;
        /// <summary>
        /// Kept as a field only because Scene.DrawObjects takes the world matrix by ref, which
        /// needs a variable rather than a property value.
        /// </summary>
        private Matrix identity = Matrix.Identity;

        public const float DefaultTextHeight = 25.714285f;

        private Dock mainDock;

        private Dock gameUI;
        private Dock titleUI;
        private ExitConfirmation exitConfirmation;

        /// <summary>
        /// Current mode, plus the modes left behind on the way to it; GoBack pops from modeStack,
        /// and leaving MainMenu clears it.
        /// </summary>
        private EJumbotronMode jumbotronMode;
        Stack<EJumbotronMode> modeStack = new Stack<EJumbotronMode>();

        GameMenu gameMenu;
        GameMenu gameTypeMenu;
        GameMenu pauseMenu;
        HiScoreDisplaySet hiScoreDisplay;
        CreditDisplay creditsDisplay;
        GameOverview gameOverview;
        ControllerDisplay controllerDisplay;
        OptionsDisplay optionsDisplay;
        TunescapePromo tunescapePromo;
        /// <summary>
        /// Used only in ScoreOverview mode, where it takes input focus because that mode shows no
        /// menu element of its own.
        /// </summary>
        GoBackInputHandler goBackHandler = new GoBackInputHandler();

        /// <summary>
        /// Builds the whole UI tree up front, with most elements hidden, so that later mode
        /// switches only toggle Visible and Alpha and move input focus. The main menu is the
        /// exception, because CreateTrialSensitiveUI builds it, and the options display is created
        /// the first time MainMenu is left.
        /// </summary>
        public MainJumbotron() :
            base(
            128.0f,
            72.0f,
            3.0f,
            4.0f,
            Color.Black,
            RenderTargetWidth,
            RenderTargetHeight,
            Matrix.CreateRotationX(MathHelper.ToRadians(90 - PinballGame.TableXRotation)) *
            Matrix.CreateTranslation(new Vector3(PinballGame.LookatX, PinballGame.TableTop + 20.0f, 42))) // height is not that "tall" since the camera doesn't move forwards/backwards and there'd be a large gap at the top otherwise
        {
            // The colour format follows the current display mode, and the depth buffer below
            // copies the format of the device's current depth buffer, so the off-screen pass uses
            // the same formats as normal drawing.
            this.jumbotronRenderTarget = new RenderTarget2D(GameEngine.Engine.GraphicsDevice, RenderTargetWidth, RenderTargetHeight, 1, GameEngine.Engine.GraphicsDevice.DisplayMode.Format);
            this.jumbotronStencilBuffer = new DepthStencilBuffer(GameEngine.Engine.GraphicsDevice, RenderTargetWidth,
                RenderTargetHeight, GameEngine.Engine.GraphicsDevice.DepthStencilBuffer.Format);
            spriteBatch = new SpriteBatch(GameEngine.Engine.GraphicsDevice);

            // The UI layout space is the same size as the render target, so element coordinates
            // map one to one onto texture pixels.
            this.userInterface = new UserInterface(0, 0, RenderTargetWidth, RenderTargetHeight);

            this.camera = new SimpleCamera();
            this.camera.Lerp = 0.5f;

            this.mainDock = new Dock();
            this.userInterface.RootUIElement = mainDock;

            gameUI = new Dock();

            float textHeight = DefaultTextHeight;

            // The score and ball or time readouts are half-transparent black strips in the bottom
            // corners, each a white label followed by an orange value that the Update methods
            // overwrite.
            HorizontalStack scoreStack = new HorizontalStack();
            scoreStack.BackgroundColor = new Color(Color.Black, 0.5f);
            scoreStack.HorizontalAlignment = EHorizontalAlignment.Left;
            scoreStack.VerticalAlignment = EVerticalAlignment.Bottom;
            scoreStack.HorizontalPadding = 5.0f;

            scoreStack.Children.Add(new TextBlock()
            {
                Text = "Score: ",
                TextColor = Color.White,
                TextHeight = textHeight,
            });
            this.scoreText = new TextBlock()
            {
                Text = "0",
                TextColor = Color.Orange,
                TextHeight = textHeight,
            };
            scoreStack.Children.Add(scoreText);

            gameUI.Children.Add(scoreStack);

            this.ballStack = new HorizontalStack();
            ballStack.BackgroundColor = new Color(Color.Black, 0.5f);
            ballStack.HorizontalAlignment = EHorizontalAlignment.Right;
            ballStack.VerticalAlignment = EVerticalAlignment.Bottom;
            ballStack.HorizontalPadding = 5.0f;

            ballStack.Children.Add(new TextBlock()
            {
                Text = "Balls: ",
                TextColor = Color.White,
                TextHeight = textHeight,
            });
            this.ballText = new TextBlock()
            {
                Text = "3",
                TextColor = Color.Orange,
                TextHeight = textHeight,
            };
            ballStack.Children.Add(ballText);

            gameUI.Children.Add(ballStack);

            // The time readout takes the same bottom-right spot as the ball readout; entering
            // InGame shows one of the two depending on the game type.
            maniaStack = new HorizontalStack();
            maniaStack.BackgroundColor = new Color(Color.Black, 0.5f);
            maniaStack.HorizontalAlignment = EHorizontalAlignment.Right;
            maniaStack.VerticalAlignment = EVerticalAlignment.Bottom;
            maniaStack.HorizontalPadding = 5.0f;

            maniaStack.Children.Add(new TextBlock()
            {
                Text = "Time: ",
                TextColor = Color.White,
                TextHeight = textHeight,
            });
            maniaSecondsText = new TextBlock()
            {
                Text = "120",
                TextColor = Color.Orange,
                TextHeight = textHeight,
            };
            maniaStack.Children.Add(maniaSecondsText);

            maniaStack.Visible = false;

            gameUI.Children.Add(maniaStack);

            // Centred overlay for short messages that ExplodeText triggers; RenderTexture advances
            // it, not Update.
            this.explodingText = new ExplodingText();
            explodingText.HorizontalAlignment = EHorizontalAlignment.Center;
            explodingText.VerticalAlignment = EVerticalAlignment.Center;
            explodingText.Font = PinballGame.Instance.ItalicFont;
            gameUI.Children.Add(explodingText);

            // The in-game readouts start hidden and are only shown when InGame mode is entered.
            gameUI.Visible = false;
            mainDock.Children.Add(gameUI);

            titleUI = new Dock();

            pressStartText = new TextBlock()
            {
                Text = "Press Start",
                TextColor = Color.Yellow,
                FontScale = 0.5f,
                Font = Font
            };
            pressStartText.HorizontalAlignment = EHorizontalAlignment.Center;
            pressStartText.VerticalAlignment = EVerticalAlignment.Center;
            titleUI.Children.Add(pressStartText);

            TextureImage logoImage = new TextureImage(logoTexture);
            logoImage.Width = 300;
            logoImage.Height = 90;
            logoImage.HorizontalAlignment = EHorizontalAlignment.Center;
            logoImage.VerticalAlignment = EVerticalAlignment.Top;
            titleUI.Children.Add(logoImage);

            mainDock.Children.Add(titleUI);

            this.exitConfirmation = new ExitConfirmation();
            exitConfirmation.HorizontalAlignment = EHorizontalAlignment.Center;
            exitConfirmation.VerticalAlignment = EVerticalAlignment.Center;
            exitConfirmation.Visible = false;
            mainDock.Children.Add(exitConfirmation);

            // The item order here sets the indices, so index 3 is "Sock Puppet Pinball", which
            // CreateTrialSensitiveUI preselects in sock-puppet mode. Each item stores the game
            // type and opens the overview, and the back action is GoBack.
            this.gameTypeMenu = new GameMenu(new List<GameMenuObject>()
            {
                new GameMenuObject() { Name = "Be The Ball!", SelectAction = () => ShowGameOverview(EGameType.BeTheBall) },
                new GameMenuObject() { Name = "Multi-Ball Mania!", SelectAction = () => ShowGameOverview(EGameType.MultiBallMania) },
                new GameMenuObject() { Name = "Avatar Classic", SelectAction = () => ShowGameOverview(EGameType.AvatarClassic) },
                new GameMenuObject() { Name = "Sock Puppet Pinball", SelectAction = () => ShowGameOverview(EGameType.SockPuppetPinball) },
                new GameMenuObject() { Name = "Old Skool", SelectAction = () => ShowGameOverview(EGameType.OldSkool) },
            }
            , DefaultTextHeight, this.GoBack);
            gameTypeMenu.HorizontalAlignment = EHorizontalAlignment.Left;
            gameTypeMenu.VerticalAlignment = EVerticalAlignment.Center;
            gameTypeMenu.HorizontalPadding = 48.0f;
            gameTypeMenu.Visible = false;
            mainDock.Children.Add(gameTypeMenu);

            gameOverview = new GameOverview();
            mainDock.Children.Add(gameOverview);

            controllerDisplay = new ControllerDisplay();
            controllerDisplay.HorizontalAlignment = EHorizontalAlignment.Stretch;
            controllerDisplay.VerticalAlignment = EVerticalAlignment.Stretch;
            controllerDisplay.Visible = false;
            mainDock.Children.Add(controllerDisplay);

            tunescapePromo = new TunescapePromo();
            tunescapePromo.Visible = false;
            mainDock.Children.Add(tunescapePromo);

            // The pause menu gets no back action. Options, Show Controls and Show Score Overview
            // push PauseMenu on the mode stack, so going back from them returns here.
            this.pauseMenu = new GameMenu(new List<GameMenuObject>()
            {
                new GameMenuObject() { Name = "Continue Game", SelectAction = () => PinballGame.Instance.ExitPauseMode() },
                new GameMenuObject() { Name = "Quit Game", SelectAction = () => { GameEngine.Engine.Resume(); PinballGame.Instance.QuitGame(); } },
                new GameMenuObject() { Name = "Options", SelectAction = () => SetJumbotronMode(EJumbotronMode.OptionsMenu) },
                new GameMenuObject() { Name = "Show Controls", SelectAction = () => { PinballGame.Instance.Jumbotron.SetJumbotronMode(EJumbotronMode.ControllerDisplay); } },
                new GameMenuObject() { Name = "Show Score Overview", SelectAction = () => { PinballGame.Instance.Jumbotron.SetJumbotronMode(EJumbotronMode.ScoreOverview); } },

            }
            , DefaultTextHeight, null);
            pauseMenu.HorizontalAlignment = EHorizontalAlignment.Left;
            pauseMenu.VerticalAlignment = EVerticalAlignment.Center;
            pauseMenu.HorizontalPadding = 48.0f;
            pauseMenu.Visible = false;
            mainDock.Children.Add(pauseMenu);

            hiScoreDisplay = new HiScoreDisplaySet();
            hiScoreDisplay.Visible = false;
            mainDock.Children.Add(hiScoreDisplay);

            creditsDisplay = new CreditDisplay();
            creditsDisplay.Visible = false;
            mainDock.Children.Add(creditsDisplay);
        }

        /// <summary>
        /// Builds the main menu, whose items depend on trial state, and must run before MainMenu
        /// mode is entered because gameMenu is null until then. Calling it again replaces the old
        /// menu, which allows a rebuild when trial state changes.
        /// </summary>
        public void CreateTrialSensitiveUI()
        {
            // Removes the previous menu first, so that repeated calls do not leave stale menus in
            // the dock.
            if (gameMenu != null)
            {
                mainDock.Children.Remove(gameMenu);
            }

            List<GameMenuObject> menuObjects = new List<GameMenuObject>();
            // In sock-puppet mode, Play preselects index 3 of the game-type menu ("Sock Puppet
            // Pinball") before opening it; otherwise the menu keeps its current selection.
            menuObjects.Add(PinballGame.SockPuppetMode ? new GameMenuObject() { Name = "Play", SelectAction = () => { gameTypeMenu.SelectIndex(3); SetJumbotronMode(EJumbotronMode.GameModeMenu); } } :
                                         new GameMenuObject() { Name = "Play", SelectAction = () => { SetJumbotronMode(EJumbotronMode.GameModeMenu); } });
            // With trial mode on, the order is Play, Buy Now, Hi Scores, Options, Credits, Exit;
            // with it off, Buy Now is dropped and Other Games goes in before Credits.
            if (PinballGame.IsTrialMode)
            {
                menuObjects.Add(new GameMenuObject() { Name = "Buy Now", SelectAction = this.BuyNow });
            }
            menuObjects.Add(new GameMenuObject() { Name = "Hi Scores", SelectAction = () => SetJumbotronMode(EJumbotronMode.HiScoreDisplay) });
            menuObjects.Add(new GameMenuObject() { Name = "Options", SelectAction = () => SetJumbotronMode(EJumbotronMode.OptionsMenu) });
            if (!PinballGame.IsTrialMode)
            {
                menuObjects.Add(new GameMenuObject() { Name = "Other Games", SelectAction = new Action(() => SetJumbotronMode(EJumbotronMode.TunescapePromo)) });
            }
            menuObjects.Add(new GameMenuObject() { Name = "Credits", SelectAction = () => SetJumbotronMode(EJumbotronMode.Credits) });
            menuObjects.Add(new GameMenuObject() { Name = "Exit", SelectAction = () => SetJumbotronMode(EJumbotronMode.ExitConfirmation) });
            gameMenu = new GameMenu(menuObjects, DefaultTextHeight, null);
            gameMenu.HorizontalAlignment = EHorizontalAlignment.Left;
            gameMenu.VerticalAlignment = EVerticalAlignment.Center;
            gameMenu.HorizontalPadding = 80.0f;
            gameMenu.Visible = false;
            mainDock.Children.Add(gameMenu);
        }

        /// <summary>
        /// Concatenating with "" turns the int into its decimal text, for example 1500 becomes
        /// "1500"; UpdateBalls and UpdateManiaSeconds work the same way.
        /// </summary>
        public void UpdateScore(int newScore)
        {
            this.scoreText.Text = "" + newScore;
        }

        public void UpdateBalls(int newBalls)
        {
            this.ballText.Text = "" + newBalls;
        }

        public void UpdateManiaSeconds(int maniaSeconds)
        {
            this.maniaSecondsText.Text = "" + maniaSeconds;
        }

        /// <summary>
        /// These shorter overloads default to white text and a final scale of 1.
        /// </summary>
        public void ExplodeText(string text)
        {
            ExplodeText(text, Color.White, 1.0f);
        }

        public void ExplodeText(string text, float finalScale)
        {
            ExplodeText(text, Color.White, finalScale);
        }

        public void ExplodeText(string text, Color color, float finalScale)
        {
            this.explodingText.ShowText(text, color, finalScale);
        }


        /// <summary>
        /// Advances UI layout and input by the caller's elapsed time. The exploding text and the
        /// title pulse are advanced separately in RenderTexture.
        /// </summary>
        public void Update(float msElapsed)
        {
            this.userInterface.Update(msElapsed);
        }

        /// <summary>
        /// Sets the camera and then rebuilds the view and projection matrices from it. DrawScenery
        /// and DrawUnderwaterScenery read those matrix fields, so this has to run before any
        /// drawing that uses them.
        /// </summary>
        private void UpdateCamera()
        {
            if (jumbotronMode == EJumbotronMode.InGame)
            {
                Microsoft.Xna.Framework.Vector2 pos = PinballGame.Instance.Player.Body.BodyBody.PhysicsBody.Position;
                // Follows the player's body, but if it has drained while the other ragdoll is
                // still in play, the camera follows the other ragdoll instead.
                if (PinballGame.Instance.Player.Body.Drained && !PinballGame.Instance.OtherRagdoll.Drained)
                {
                    pos = PinballGame.Instance.OtherRagdoll.BodyBody.PhysicsBody.Position;
                }

                // The camera sits 30 units above the ball position on z and looks straight down at
                // z = 0.
                camera.CameraPosition = new Vector3(pos, 30f);
                camera.CameraFocus = new Vector3(pos, 0f);
            }
            else
            {
                // Outside InGame, fixed points are used. They are given in scenery-local space and
                // moved into world space by the scenery transform, so the view follows wherever
                // the scenery is placed.
                camera.CameraPosition = new Vector3(5, -65, 30f + 50f); // vector for score posters, animations, etc.
                camera.CameraFocus = new Vector3(5, 155, 77f);

                // now transform with the scenery transform
                camera.CameraPosition = Vector3.Transform(camera.CameraPosition, Scenery.WorldTransform);
                camera.CameraFocus = Vector3.Transform(camera.CameraFocus, Scenery.WorldTransform);
            }

            // The up vector is world +z tipped by the negative table rotation about X, so the
            // image stays upright relative to the tilted table.
            jumbotronViewMatrix = Matrix.CreateLookAt(camera.CameraPosition, camera.CameraFocus, Vector3.Transform(new Vector3(0, 0, 1), Matrix.CreateRotationX(MathHelper.ToRadians(-PinballGame.TableXRotation))));
            // A narrow 15 degree field of view gives a close-up of the ball from 30 units above,
            // and 45 degrees gives the wider scenery view. The 16/9 aspect ratio matches the
            // 320x180 target.
            jumbotronProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(jumbotronMode == EJumbotronMode.InGame ? 15 : 45), 16.0f / 9.0f, 1f, 20000.0f);
        }

        /// <summary>
        /// Draws the current frame of the screen into its texture, swapping the render target and
        /// depth buffer in and restoring both afterwards. InGame draws the table scene and avatars;
        /// other modes draw water, scenery and menus.
        /// </summary>
        public void RenderTexture()
        {
            // Uses the engine's current frame time, so the exploding text advances once per
            // rendered frame whatever value the caller passed to Update.
            float msElapsed = (float)GameEngine.Engine.CurrentGameTime.ElapsedGameTime.TotalMilliseconds;

            explodingText.Update(msElapsed);
            // Forces a re-layout every frame, because the Update methods and fades can change text
            // and sizes between frames.
            userInterface.NeedLayoutUpdate = true;

            if (jumbotronMode == EJumbotronMode.PressStart)
            {
                // Pulses the title text: the scale goes from 0.365 to 0.435 (0.4 ± 0.035) with a
                // period of 2π/3, about 2.1 seconds.
                pressStartText.FontScale = 0.4f + (float)(Math.Sin(PinballGame.ElapsedTime.TotalSeconds * 3)) * 0.035f;
            }

            UpdateCamera();

            // In non-game modes, water reflection and refraction maps are rebuilt from the scenery
            // camera before the render target is switched. The water then draws scenery through
            // the two delegates below, which use the matrices UpdateCamera has just set.
            if (jumbotronMode != EJumbotronMode.InGame)
            {
                // These replace the water's draw delegates each frame, so other code that sets
                // them for its own view must set them again before its own water pass.
                PinballGame.Instance.Water.RenderObjects = new RenderObjects(this.DrawScenery);
                PinballGame.Instance.Water.UnderwaterRenderObjects = new RenderObjects(this.DrawUnderwaterScenery);
                PinballGame.Instance.Water.Options.SunPower = 100;
                PinballGame.Instance.Water.SetCamera(jumbotronViewMatrix * jumbotronProjectionMatrix, camera.CameraPosition);
                PinballGame.Instance.Water.UpdateWaterMaps(GameEngine.Engine.CurrentGameTime, false);
            }

            // From here until the restore below, all drawing goes to the 320x180 target rather
            // than the back buffer.
            GameEngine.Engine.GraphicsDevice.SetRenderTarget(0, jumbotronRenderTarget);

            // The device's depth buffer is saved and swapped for one of the target's size; the
            // saved one is put back after drawing, so normal back-buffer drawing keeps its own
            // depth buffer.
            DepthStencilBuffer prevDepthStencilBuffer = GameEngine.Engine.GraphicsDevice.DepthStencilBuffer;
            GameEngine.Engine.GraphicsDevice.DepthStencilBuffer = jumbotronStencilBuffer;

            if (jumbotronMode == EJumbotronMode.InGame)
            {
                GameEngine.Engine.GraphicsDevice.Clear(Color.Black);
                // The scene is drawn in two passes: the final argument is false here and true
                // after the avatars, so the avatars are drawn between the two passes.
                PinballGame.Instance.Scene.DrawObjects(ref jumbotronViewMatrix, ref jumbotronProjectionMatrix, ref identity, false);
                UpdateCamera(); // update the camera to be above the avatar

                if (PinballGame.UseBodyMode)
                {
                    PinballGame.Instance.Player.Body.DrawAvatar(ref jumbotronViewMatrix, ref jumbotronProjectionMatrix);
                    if (!PinballGame.Instance.OtherRagdoll.Drained)
                    {
                        PinballGame.Instance.OtherRagdoll.DrawAvatar(ref jumbotronViewMatrix, ref jumbotronProjectionMatrix);
                    }
                }

                // Both passes use the matrices as they stand after the second UpdateCamera call,
                // and so does the avatar drawing.
                PinballGame.Instance.Scene.DrawObjects(ref jumbotronViewMatrix, ref jumbotronProjectionMatrix, ref identity, true);

                // The UI is drawn last, over the 3D image, in both branches;
                // SaveStateMode.SaveState restores device state after the sprite batch.
                spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                userInterface.Draw(spriteBatch);
                spriteBatch.End();
            }
            else
            {
                GameEngine.Engine.GraphicsDevice.Clear(Color.CornflowerBlue);
                PinballGame.Instance.Water.Draw(GameEngine.Engine.CurrentGameTime);

                PinballGame.Instance.SceneryScene.DrawObjects(ref jumbotronViewMatrix, ref jumbotronProjectionMatrix);

                spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                userInterface.Draw(spriteBatch);
                spriteBatch.End();
            }

            // Unsetting the target is required before GetTexture below, and the depth buffer swap
            // is undone as well.
            GameEngine.Engine.GraphicsDevice.SetRenderTarget(0, null);
            GameEngine.Engine.GraphicsDevice.DepthStencilBuffer = prevDepthStencilBuffer;

            // Draw shows this texture until the next RenderTexture call replaces it.
            jumbotronTexture = this.jumbotronRenderTarget.GetTexture();
        }

        /// <summary>
        /// Opens the marketplace only for a signed-in player who has purchase rights; anyone else
        /// gets the sign-in guide with one pane and offline profiles allowed. Any exception from
        /// the guide is ignored, so the menu keeps working.
        /// </summary>
        private void BuyNow()
        {
            try
            {
                if (PinballGame.Instance.Player.SignedInGamer != null && PinballGame.Instance.Player.SignedInGamer.Privileges.AllowPurchaseContent)
                {
                    Guide.ShowMarketplace(PinballGame.Instance.Player.PlayerIndex);
                }
                else
                {
                    Guide.ShowSignIn(1, false);
                }
            }
            catch // if the player is a guest, this shows a conflict exception
            {
            }
        }

        /// <summary>
        /// The game type must be stored before the mode switch, because entering GameOverview reads
        /// PinballGame.Instance.GameType to fill the overview.
        /// </summary>
        private void ShowGameOverview(EGameType gameType)
        {
            PinballGame.Instance.GameType = gameType;
            SetJumbotronMode(EJumbotronMode.GameOverview);
        }

        /// <summary>
        /// Runs the exit and entry steps again for the current mode. Since isGoBack is false, the
        /// current mode is also pushed on the stack, so one GoBack afterwards lands on this same
        /// mode.
        /// </summary>
        public void ResetCurrentMode()
        {
            SetJumbotronMode(jumbotronMode, false /*isGoBack*/);
        }

        /// <summary>
        /// Pops the previous mode and switches to it without pushing, so the stack shrinks by one.
        /// On an empty stack, Stack.Pop throws InvalidOperationException.
        /// </summary>
        public void GoBack()
        {
            SetJumbotronMode(modeStack.Pop(), true /*isGoBack*/);
        }

        public void SetJumbotronMode(EJumbotronMode mode)
        {
            SetJumbotronMode(mode, false /*isGoBack*/);
        }

        /// <summary>
        /// Works in two phases: the switch on the old mode fades it out and gives up its input
        /// focus, then the switch on the new mode shows it, takes focus and fades it in. For
        /// example, going from MainMenu to GameModeMenu to GameOverview leaves the stack as
        /// [MainMenu, GameModeMenu]; GoBack then pops GameModeMenu and leaves [MainMenu].
        /// </summary>
        public void SetJumbotronMode(EJumbotronMode mode, bool isGoBack)
        {
            // Clean up old stuff
            switch (jumbotronMode)
            {
                case EJumbotronMode.PressStart:
                    // Fades from the title's current alpha instead of 1, because its 3000 ms
                    // fade-in may still be running when Start is pressed.
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(titleUI, "Alpha", titleUI.Alpha, 0f, TextTransitionMS));
                    break;

                case EJumbotronMode.MainMenu:
                    // The stack is cleared before MainMenu is pushed below, so after the switch
                    // MainMenu is the only entry and going back can never pass the main menu.
                    modeStack.Clear();

                    // The options display is created the first time the main menu is left. The
                    // GameOverview and InGame entries below set its Visible, so they depend on
                    // this having happened.
                    if (optionsDisplay == null)
                    {
                        optionsDisplay = new OptionsDisplay();
                        optionsDisplay.Visible = false;
                        mainDock.Children.Add(optionsDisplay);
                    }

                    // Leaving a menu-type mode only fades Alpha to 0 over 150 ms; Visible stays
                    // true until a later entry step, such as InGame, hides the element.
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(gameMenu, "Alpha", 1f, 0f, TextTransitionMS));
                    break;

                // Modes entered with PushActiveInputElement release focus here with
                // PopActiveInputElement, so pushes and pops stay paired across each switch.
                case EJumbotronMode.GameModeMenu:
                    userInterface.PopActiveInputElement();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(gameTypeMenu, "Alpha", 1f, 0f, TextTransitionMS));
                    break;

                case EJumbotronMode.ExitConfirmation:
                    userInterface.PopActiveInputElement();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(exitConfirmation, "Alpha", 1f, 0f, TextTransitionMS));
                    break;

                case EJumbotronMode.GameOverview:
                    userInterface.PopActiveInputElement();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(gameOverview, "Alpha", 1f, 0f, TextTransitionMS));
                    break;

                // Leaves without a fade; the game resets the display camera that ShowScoreOverview
                // set up.
                case EJumbotronMode.ScoreOverview:
                    // don't interpolate this!
                    userInterface.PopActiveInputElement();
                    PinballGame.Instance.ResetJumbotronCamera();
                    break;

                case EJumbotronMode.ControllerDisplay:
                    userInterface.PopActiveInputElement();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(controllerDisplay, "Alpha", 1f, 0f, TextTransitionMS));
                    break;

                case EJumbotronMode.OptionsMenu:
                    userInterface.PopActiveInputElement();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(optionsDisplay, "Alpha", 1f, 0f, TextTransitionMS));
                    break;

                case EJumbotronMode.TunescapePromo:
                    userInterface.PopActiveInputElement();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(tunescapePromo, "Alpha", 1f, 0f, TextTransitionMS));
                    break;

                // The toggle between score sets is stopped before the fade-out, and the fade
                // starts from the current alpha in case the fade-in has not finished.
                case EJumbotronMode.HiScoreDisplay:
                    userInterface.PopActiveInputElement();
                    hiScoreDisplay.StopDisplayToggle();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(hiScoreDisplay, "Alpha", hiScoreDisplay.Alpha, 0f, TextTransitionMS));
                    break;

                case EJumbotronMode.Credits:
                    userInterface.PopActiveInputElement();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(creditsDisplay, "Alpha", creditsDisplay.Alpha, 0f, TextTransitionMS));
                    break;

                // The pause menu is hidden at once instead of faded, and focus is cleared directly
                // because it was given by assignment, not pushed.
                case EJumbotronMode.PauseMenu:
                    this.pauseMenu.Visible = false;
                    userInterface.ActiveInputUIElement = null;
                    break;
            }

            // A back step does not push, which is what lets GoBack unwind the stack.
            if (!isGoBack)
            {
                modeStack.Push(this.jumbotronMode);
            }
            // The new mode is stored before its entry steps run, so the PressStart trigger below
            // and any code called from the entry steps see the new value.
            jumbotronMode = mode;

            switch (jumbotronMode)
            {
                case EJumbotronMode.PressStart:
                    titleUI.Visible = true;
                    titleUI.Alpha = 0f;
                    // Waits 1000 ms and then fades the title in over 3000 ms. The check inside
                    // stops the fade from starting if the mode has changed during the wait.
                    PinballGame.Instance.TriggerManager.AddEventTrigger(new EventTrigger(1000f, () =>
                        {
                            if (jumbotronMode == EJumbotronMode.PressStart)
                            {
                                PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(titleUI, "Alpha", 0f, 1f, 3000f));
                            }
                        }));
                    break;

                case EJumbotronMode.MainMenu:
                    // The main menu reads input from the player's game pad and takes focus by
                    // direct assignment, which replaces any focus left over. The in-game readouts
                    // are hidden.
                    userInterface.GamePadManager = PinballGame.Instance.Player.GamePadManager;
                    userInterface.ActiveInputUIElement = gameMenu;
                    gameUI.Visible = false;
                    gameMenu.Visible = true;
                    gameMenu.Alpha = 0f;
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(gameMenu, "Alpha", 0f, 1, TextTransitionMS));
                    break;

                case EJumbotronMode.GameModeMenu:
                    // Submenus push their element so that input goes to it while they are shown;
                    // the matching pop happens when their mode is left.
                    userInterface.PushActiveInputElement(gameTypeMenu);
                    gameTypeMenu.Visible = true;
                    gameTypeMenu.Alpha = 0f;
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(gameTypeMenu, "Alpha", 0f, 1, TextTransitionMS));
                    break;

                case EJumbotronMode.ExitConfirmation:
                    userInterface.PushActiveInputElement(exitConfirmation);
                    exitConfirmation.Visible = true;
                    exitConfirmation.Alpha = 0f;
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(exitConfirmation, "Alpha", 0f, 1f, TextTransitionMS));
                    break;

                // The overview is filled for the chosen game type before it takes focus. The
                // score, credits and options panels are hidden so that none of them shows through
                // the faded-in overview.
                case EJumbotronMode.GameOverview:
                    gameOverview.SetGameType(PinballGame.Instance.GameType);
                    userInterface.PushActiveInputElement(gameOverview);
                    hiScoreDisplay.Visible = false;
                    creditsDisplay.Visible = false;
                    // This throws a NullReferenceException if the main menu has not yet been left,
                    // because optionsDisplay is created then.
                    optionsDisplay.Visible = false;
                    gameOverview.Visible = true;
                    gameOverview.Alpha = 0f;
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(gameOverview, "Alpha", 0f, 1f, TextTransitionMS));
                    break;

                // Uses the shared go-back handler for input and hands the display to the game's
                // score overview, with no fade.
                case EJumbotronMode.ScoreOverview:
                    // don't interpolate this!
                    userInterface.PushActiveInputElement(goBackHandler);
                    PinballGame.Instance.ShowScoreOverview();
                    break;

                case EJumbotronMode.ControllerDisplay:
                    userInterface.PushActiveInputElement(controllerDisplay);
                    controllerDisplay.IsBeTheBall(PinballGame.Instance.GameType == EGameType.BeTheBall);
                    controllerDisplay.Visible = true;
                    controllerDisplay.Alpha = 0f;
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(controllerDisplay, "Alpha", 0f, 1f, TextTransitionMS));
                    break;

                case EJumbotronMode.OptionsMenu:
                    userInterface.PushActiveInputElement(optionsDisplay);
                    optionsDisplay.Visible = true;
                    optionsDisplay.Alpha = 0f;
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(optionsDisplay, "Alpha", 0f, 1f, TextTransitionMS));
                    break;

                case EJumbotronMode.TunescapePromo:
                    userInterface.PushActiveInputElement(tunescapePromo);
                    tunescapePromo.Visible = true;
                    tunescapePromo.Alpha = 0f;
                    // The promo video starts playing when the mode is entered, at the same time as
                    // the fade-in starts.
                    tunescapePromo.PlayVideo();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(tunescapePromo, "Alpha", 0f, 1f, TextTransitionMS));
                    break;

                case EJumbotronMode.InGame:
                    this.titleUI.Visible = false;
                    // In cover-art mode the score and ball readouts stay hidden, leaving only the
                    // scene.
                    if (!PinballGame.CoverArtMode)
                    {
                        this.gameUI.Visible = true;
                    }
                    // Multi-Ball Mania shows the time readout in place of the ball count; every
                    // other game type shows balls.
                    if (PinballGame.Instance.GameType == EGameType.MultiBallMania)
                    {
                        maniaStack.Visible = true;
                        ballStack.Visible = false;
                    }
                    else
                    {
                        maniaStack.Visible = false;
                        ballStack.Visible = true;
                    }
                    this.gameMenu.Visible = false;
                    this.gameTypeMenu.Visible = false;
                    this.hiScoreDisplay.Visible = false;
                    this.creditsDisplay.Visible = false;
                    this.gameOverview.Visible = false;
                    this.controllerDisplay.Visible = false;
                    exitConfirmation.Visible = false;
                    optionsDisplay.Visible = false;
                    tunescapePromo.Visible = false;
                    // Every menu panel is hidden and input focus is cleared, so no menu stays
                    // active while play is running.
                    userInterface.ActiveInputUIElement = null;
                    break;

                case EJumbotronMode.HiScoreDisplay:
                    userInterface.PushActiveInputElement(hiScoreDisplay);
                    // Scores are reloaded from save data on each entry, so the list reflects
                    // results recorded since it was last shown.
                    hiScoreDisplay.UpdateScores(PinballGame.Instance.SaveData.GameTypeScores);
                    hiScoreDisplay.Visible = true;
                    hiScoreDisplay.Alpha = 0f;
                    hiScoreDisplay.StartDisplayToggle();
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(hiScoreDisplay, "Alpha", 0f, 1f, TextTransitionMS));
                    break;

                case EJumbotronMode.Credits:
                    userInterface.PushActiveInputElement(creditsDisplay);
                    creditsDisplay.Reset();
                    creditsDisplay.Visible = true;
                    creditsDisplay.Alpha = 0f;
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(creditsDisplay, "Alpha", 0f, 1f, TextTransitionMS));
                    break;

                // Focus is assigned directly, which drops any pushed focus, and the in-game
                // readouts are hidden while paused.
                case EJumbotronMode.PauseMenu:
                    userInterface.ActiveInputUIElement = this.pauseMenu;
                    this.gameUI.Visible = false;
                    this.pauseMenu.Visible = true;
                    pauseMenu.Alpha = 0f;
                    // The cursor goes back to "Continue Game" only on a fresh pause; returning
                    // from Options or the other submenus keeps the item that was selected.
                    if (!isGoBack)
                    {
                        pauseMenu.SelectIndex(0);
                    }
                    PinballGame.Instance.InterpolationManager.AddInterpolator(new FloatValueInterpolator(pauseMenu, "Alpha", 0f, 1, TextTransitionMS));
                    break;
            }
        }

        /// <summary>
        /// Water draw callbacks: each draws its scene with the matrices UpdateCamera has set for
        /// this frame, plus the transform the water passes in.
        /// </summary>
        private void DrawScenery(Matrix transform)
        {
            PinballGame.Instance.SceneryScene.DrawObjects(ref this.jumbotronViewMatrix, ref this.jumbotronProjectionMatrix, ref transform);
        }

        private void DrawUnderwaterScenery(Matrix transform)
        {
            PinballGame.Instance.UnderwaterScene.DrawObjects(ref this.jumbotronViewMatrix, ref this.jumbotronProjectionMatrix, ref transform);
        }

        /// <summary>
        /// Shows the texture from the most recent RenderTexture call, which has to run first in the
        /// frame for the image to be current.
        /// </summary>
        public void Draw()
        {
            DrawScreen(jumbotronTexture);
        }
    }
}
