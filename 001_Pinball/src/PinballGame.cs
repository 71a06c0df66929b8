/*
 * Runs a pinball table whose balls are ragdoll bodies, on top of a game engine with a physics
 * world. LoadContent builds most table pieces, and the first Draw builds the rest, then starts
 * physics; Update does nothing until that first Draw has cleared doPreRender. Update then drives a
 * state machine from Loading through InTitleScreen and Attract to InGame, Paused and Resetting.
 * The engine is set to step physics on its own thread, so work on bodies is queued on
 * physicsDispatcher (pumped in UpdatePhysicsEngine) and work on the scene or sign text on
 * mainThreadDispatcher (pumped in Update). A drained ball goes through DrainBody and Drain to
 * StartReset, whose background DoReset counts the bonus and then releases the next ball or ends
 * the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XNAGameEngine;
using Box2D.XNA;
using Debug = System.Diagnostics.Debug;
using Microsoft.Xna.Framework.Media;
using XmlDB;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Threading;

namespace Pinball
{
    class PinballGame : GameEngine
    {
        #region Private Fields

        /// <summary>
        /// When true, the constructor moves the main camera and changes LightDirection, and
        /// DrawScene skips bloom and lens flare.
        /// </summary>
        public static readonly bool CoverArtMode = false;
        /// <summary>
        /// When true, IsTrialMode reports false without asking the Guide.
        /// </summary>
        public static readonly bool SockPuppetMode = false;
        public static readonly bool UseBodyMode = true;

        /// <summary>
        /// Gives static access to the running game's total game time through Instance.
        /// </summary>
        public static TimeSpan ElapsedTime
        {
            get { return Instance.CurrentGameTime.TotalGameTime; }
        }

        /// <summary>
        /// Tilt in degrees. The water plane's world matrix rotates about X by the negative of this
        /// value.
        /// </summary>
        public static readonly float TableXRotation = 25;
        /// <summary>
        /// Z offset applied to the water plane under the table.
        /// </summary>
        public static readonly float GroundOffset = -20;

        public static readonly float TableYOffset = 55;
        /// <summary>
        /// 35 + 65 + 55 = 155. It is the focus Y of the starting camera and the top of the
        /// ball-tracking range in Update.
        /// </summary>
        public static readonly float TableTop = 35 + 65 + TableYOffset;
        /// <summary>
        /// X used by every camera focus and camera position in this class. mainCameraPosition
        /// copies it when the instance is created, so changing it later does not move that stored
        /// position.
        /// </summary>
        public static float LookatX = 5;

        /// <summary>
        /// Camera tracking maps a ball Y between minLookatY (25) and TableTop (155) onto a focus Y
        /// between 25 and maxLookatY (200).
        /// </summary>
        float minLookatY = 25;
        float maxLookatY = 200;
        /// <summary>
        /// Camera position used during normal play. CoverArtMode replaces it in the constructor.
        /// </summary>
        Vector3 mainCameraPosition = new Vector3(LookatX, -65, 80);

        public static readonly float TableStartX = -45;
        public static readonly float TableEndX = 55;
        /// <summary>
        /// 55 - 10 = 45. A body with X above this is in the plunger lane on the right. Camera
        /// tracking and the shoot-again check use it, and the right rail is placed at X 44 to
        /// separate the lane.
        /// </summary>
        public static readonly float TableGutterStartX = TableEndX - 10;

        /// <summary>
        /// physicsDispatcher queues actions for the physics step, where it is pumped before the
        /// bodies update. mainThreadDispatcher queues actions for the start of Update. Code that
        /// may run on either thread hands its work to the matching queue.
        /// </summary>
        Dispatcher physicsDispatcher = new Dispatcher();
        Dispatcher mainThreadDispatcher = new Dispatcher();
        PinballPlayer player;
        GameScene gameScene;

        /// <summary>
        /// edited makes OnExiting save the scene data. editing makes Update clear and rebuild the
        /// scene every frame and pin the camera height.
        /// </summary>
        bool editing = false;
        bool edited = false;

        Flipper leftFlipper;
        Flipper rightFlipper;

        TriangleBumper leftBumper;
        TriangleBumper rightBumper;

        CircularBumperCollection circularBumpers;
        DropTargetSet dropTargets;

        TexturedPolygon tableBase;
        DrawablePolygonBody leftRail;
        DrawablePolygonBody rightRail;
        DrawablePolygonBody rightOuterRail;

        BloomComponent bloom;

        EntryLanes entryLanes;

        EventTriggerManager triggerManager;
        ValueInterpolationManager interpolationManager;

        /// <summary>
        /// plungerEnabled stays false until a release timer in ReleaseBall sets it, and becomes
        /// false again when the player's body drains. kickBackEnabled arms the left outlane kicker.
        /// </summary>
        bool plungerEnabled = false;
        bool kickBackEnabled = true;

        OneWayGate entryGate;
        OneWayGate leftWrapAroundGate;
        OneWayGate rightWrapAroundGate;

        MainJumbotron jumbotron;

        TargetTriggerBumperSet targetBumpers;

        BallCapture rightBallCapture;
        bool rightCaptureLit = false;
        SignPost rightCaptureSign;
        /// <summary>
        /// Award the right capture gives when lit. The capture callback advances it with (value +
        /// 1) % 3 after each lit capture, so it cycles through the first three integer values of
        /// the enum.
        /// </summary>
        ERightCaptureScoreType rightCaptureScoreType = ERightCaptureScoreType.Points;

        BallCapture leftBallCapture;
        bool leftCaptureLit = false;
        SignPost leftCaptureSign;

        BallCapture topBallCapture;
        bool topCaptureLit = false;
        /// <summary>
        /// Award for the top capture. The right capture's LightJackpot award sets it to Jackpot,
        /// and ResetTable sets it back to Points.
        /// </summary>
        ETopCaptureScoreType topCaptureScoreType = ETopCaptureScoreType.Points;
        SignPost topCaptureSign;

        BallCapture changeAvatarCapture;
        NoEntryBarrier changeAvatarBarrier;
        /// <summary>
        /// Records whether the change-avatar barrier is in the scene and in the physics world, so
        /// StartGame adds or removes it only once.
        /// </summary>
        bool changeAvatarBarrierActive = false;

        CircleLightRolloverCollection circleLightRollovers = new CircleLightRolloverCollection();

        CircleRolloverSensor drainSensor;
        VerticalRollOver leftOutlaneRollover;
        VerticalRollOver leftInlaneRollover;
        VerticalRollOver rightOutlaneRollover;
        VerticalRollOver rightInlaneRollover;

        TexturedLight leftCaptureArrow;
        TexturedLight rightCaptureArrow;
        TexturedLight topCaptureArrow;
        TexturedLight changeAvatarQuestionMarks;
        BonusNumberDisplay multiballTimerLight;

        Kicker plunger;
        Kicker kickBack;
        BonusNumberDisplay kickBackLight;

        /// <summary>
        /// Balls left in the current game. DoReset decrements it after each full drain, and the
        /// game ends at zero.
        /// </summary>
        int balls = 3;
        int score;
        /// <summary>
        /// bonus is paid out at the end of a ball and is capped near 500 by AddBonus. multiplier
        /// runs from 0 to 5 and scales that payout.
        /// </summary>
        int bonus;
        int multiplier;

        List<PalmTree> palmTrees = new List<PalmTree>();

        Scenery scenery;
        LensFlareComponent lensFlare;
        Water water;

        Texture2D circleOutlineGreen;
        Texture2D circleOutlineYellow;
        Texture2D circleOutlineRed;
        Texture2D circleOutlineBlue;

        Texture2D squareOutlineGreen;
        Texture2D squareOutlineRed;

        Texture2D arrowTexture;

        BonusDisplay bonusDisplay;

        XNAGameEngine.Scene sceneryScene;
        XNAGameEngine.Scene underwaterScene;

        bool cameraOverride = false;

        SpriteFont italicFont;
        SpriteFont comicFont;

        Ragdoll otherRagdoll;
        BonusNumberDisplay shootAgainLight;
        /// <summary>
        /// shootAgainLit means a drain re-releases the same ball instead of costing one.
        /// shootAgainTimingOut marks the 2-second grace period started by DisableShootAgain(false).
        /// </summary>
        bool shootAgainLit = false;
        bool shootAgainTimingOut = false;

        EGameState gameState = EGameState.Loading;
        EGameType gameType = EGameType.AvatarClassic;

        SaveData saveData = new SaveData();

        StorageManager storageManager;

        bool screenshotMode = false;

        bool powerEnabled = true;

        bool isTrialMode = true;

        /// <summary>
        /// Remaining time in multi-ball mania, counted down in seconds. multiballManiaRoundSeconds
        /// holds the whole-second value last shown, so the timer text is redrawn only when that
        /// value changes.
        /// </summary>
        float multiballManiaSeconds = 0;
        int multiballManiaRoundSeconds;

        /// <summary>
        /// Kept in a static field because the DrawObjects calls take the matrix by ref.
        /// </summary>
        static Matrix identity = Matrix.Identity;

        ParticleSystem particleSystem;

        /// <summary>
        /// Milliseconds until another nudge is allowed. Each nudge sets it to 500.
        /// </summary>
        float bumpCooldownMS = 0;

        InstructionText instructionText;

        /// <summary>
        /// Game time of the last shoot-again release. Drain spaces releases at least 2.5 seconds
        /// apart.
        /// </summary>
        TimeSpan lastRelease;

        string[] lossMessages = new string[] { "Oops!", "Too Bad!", "Doh!" };

        #endregion

        #region Static and Public Fields

        /// <summary>
        /// Shared sun direction. The lens flare uses it, and so does the water, with Y negated.
        /// CoverArtMode replaces it.
        /// </summary>
        public static Vector3 LightDirection = Vector3.Normalize(new Vector3(
            -.55F, -1, .25F));

        /// <summary>
        /// Release point (50, -20), inside the plunger lane. Drain lifts it to plunger Y + 3 when
        /// it is lower. With the plunger at its starting Y of -30 that floor is -27, so -20 is
        /// kept.
        /// </summary>
        public static readonly Vector2 StartPosition = new Vector2(50, -30 + 10);

        /// <summary>
        /// Casts the engine's single game instance, which exists once the constructor has run.
        /// </summary>
        public static PinballGame Instance
        {
            get { return (PinballGame)Engine; }
        }

        public static string[] GameTypeNames = new string[] { "Be The Ball!", "Multi-Ball Mania!", "Avatar Classic", "Sock Puppet Pinball", "Old Skool" };

        /// <summary>
        /// Full-game mode is forced in SockPuppetMode. Otherwise the answer comes from XNA's
        /// Guide.IsTrialMode.
        /// </summary>
        public static bool IsTrialMode
        {
            get
            {
                if (SockPuppetMode)
                {
                    return false;
                }
                else
                {
                    return Guide.IsTrialMode;
                }
            }
        }

        #endregion

        #region Properties

        public PinballPlayer Player
        {
            get { return player; }
        }

        /// <summary>
        /// Cast of the engine camera, which the constructor sets to a SimpleCamera.
        /// </summary>
        public SimpleCamera SimpleCamera
        {
            get { return (SimpleCamera)camera; }
        }

        public XNAGameEngine.Scene SceneryScene
        {
            get { return sceneryScene; }
        }

        public XNAGameEngine.Scene UnderwaterScene
        {
            get { return underwaterScene; }
        }

        public Dispatcher PhysicsDispatcher
        {
            get { return physicsDispatcher; }
        }

        public int Score
        {
            get { return score; }
        }

        public int Bonus
        {
            get { return bonus; }
        }

        public int Multiplier
        {
            get { return multiplier; }
        }

        public Texture2D CircleOutlineGreen
        {
            get { return circleOutlineGreen; }
        }

        public Texture2D CircleOutlineYellow
        {
            get { return circleOutlineYellow; }
        }

        public Texture2D CircleOutlineRed
        {
            get { return circleOutlineRed; }
        }

        public Texture2D CircleOutlineBlue
        {
            get { return circleOutlineBlue; }
            set { circleOutlineBlue = value; }
        }


        public Texture2D SquareOutlineGreen
        {
            get { return squareOutlineGreen; }
        }

        public Texture2D SquareOutlineRed
        {
            get { return squareOutlineRed; }
        }

        public Texture2D ArrowTexture
        {
            get { return arrowTexture; }
        }

        public SpriteFont ItalicFont
        {
            get { return italicFont; }
        }

        public SpriteFont ComicFont
        {
            get { return comicFont; }
        }

        public Ragdoll OtherRagdoll
        {
            get { return otherRagdoll; }
        }

        public MainJumbotron Jumbotron
        {
            get { return jumbotron; }
        }

        public Water Water
        {
            get { return water; }
        }

        public EGameState GameState
        {
            get { return gameState; }
            set { gameState = value; }
        }

        public EGameType GameType
        {
            get { return gameType; }
            set { gameType = value; }
        }

        public bool PowerEnabled
        {
            get { return powerEnabled; }
            set { powerEnabled = value; }
        }

        public ValueInterpolationManager InterpolationManager
        {
            get { return interpolationManager; }
        }

        public EventTriggerManager TriggerManager
        {
            get { return triggerManager; }
        }

        public SaveData SaveData
        {
            get { return saveData; }
        }

        public ParticleSystem ParticleSystem
        {
            get { return particleSystem; }
        }

        #endregion

        /// <summary>
        /// True until the first Draw call. While true, Update returns at once and Draw builds the
        /// deferred objects and starts physics.
        /// </summary>
        bool doPreRender = true;

        /// <summary>
        /// Sets up a 1280x720 display and the camera. Camera and light setup happens here, before
        /// LoadContent.
        /// </summary>
        public PinballGame()
            :
            base(FindDisplayMode(1280, 720), true, true)
        {
            if (CoverArtMode)
            {
                mainCameraPosition = new Vector3(-21.99472f, -103.5363f, 116.8488f);
                LightDirection = Vector3.Normalize(new Vector3(
                    -.35F, -1, .25F));
            }

            camera = new SimpleCamera();
            SimpleCamera.FarPlane = 20000;

            SimpleCamera.Lerp = .003f;
            // Starting camera at (5, 100, 82) looking at (5, 155, 54). Setting both the current
            // and the desired values keeps the camera from sliding in from elsewhere on the first
            // frames.
            SimpleCamera.CameraPosition = SimpleCamera.DesiredCameraPosition =new Vector3(LookatX, TableTop - 55, TableYOffset + 25 + 2);
            SimpleCamera.CameraFocus = SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, TableTop, TableYOffset - 1);
            SimpleCamera.FieldOfView = MathHelper.ToRadians(45);

            BackgroundColor = Color.CornflowerBlue;

            graphics.SynchronizeWithVerticalRetrace = true;

            // The engine steps physics on its own thread, not in lockstep with Update, which is
            // why both dispatchers are needed.
            synchronizePhysics = false;
            threadPhysics = true;

            infoDisplayVisible = false;

            // Trial simulation is switched off, and the current trial state is stored so
            // ReturnedFromGuide can tell when it changes from trial to full.
            Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = false;
            isTrialMode = IsTrialMode;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            // Turned off again in the pre-render branch of Draw, just before StartPhysics, after
            // all bodies have been created.
            Box2D.XNA.World.SuppressRebalance = true;

            // Adds the game, engine and XNA framework assemblies to the serializer's list so types
            // named in the scene XML can be resolved.
            ExtendedXmlSerializer.ReferencedAssemblies.Add(Assembly.GetExecutingAssembly().GetName());
            ExtendedXmlSerializer.ReferencedAssemblies.Add(typeof(GameEngine).Assembly.GetName());
            ExtendedXmlSerializer.ReferencedAssemblies.Add(typeof(Color).Assembly.GetName());

            IDLookup<GameScene>.Lookup.LoadXml(Content.Load<XmlDocument>(@"Xml/GameScene"));

            editing = false;

            player = new PinballPlayer(PlayerIndex.One);
            player.GamePadManager.RepeatDelay = 0;

            GamePadManager.DeadZoneType = GamePadDeadZone.Circular;

            AddPlayer(player);

            otherRagdoll = new Ragdoll(new Vector2(50, -15), false);
            UserInterface.GamePadManager = new GamePadManager(PlayerIndex.One);

            italicFont = Content.Load<SpriteFont>("Fonts/Italic");
            comicFont = Content.Load<SpriteFont>("Fonts/Bluestone");
            comicFont.Spacing = -4;

            circleOutlineGreen = LoadTexture("CircleOutlineGreen");
            circleOutlineYellow = LoadTexture("CircleOutlineYellow");
            circleOutlineRed = LoadTexture("CircleOutlineRed");
            circleOutlineBlue = LoadTexture("CircleOutlineBlue");
            squareOutlineGreen = LoadTexture("SquareOutlineGreen");
            squareOutlineRed = LoadTexture("SquareOutlineRed");

            arrowTexture = LoadTexture("Arrow");

            // Uses the stored scene named "Scene" if the XML had one. Otherwise it starts an empty
            // scene with that name, which Save writes out on exit when edited is set.
            gameScene = IDLookup<GameScene>.Lookup["Scene"];
            if (gameScene == null)
            {
                gameScene = new GameScene();
                gameScene.Name = "Scene";
            }

            gameScene.RegisterEditableObjectCollection("Walls", "Brick", new WallCollection());

            circularBumpers = (CircularBumperCollection)gameScene.RegisterEditableObjectCollection("CircularBumpers", "Brick", new CircularBumperCollection());

            sceneryScene = new XNAGameEngine.Scene();
            underwaterScene = new XNAGameEngine.Scene();

            scenery = new Scenery();

            {
                // NewScene is pointed at each scenery scene while that scenery is built and added,
                // then restored, so the table pieces created after this block are not redirected.
                XNAGameEngine.Scene replacedScene = Scene;

                NewScene = sceneryScene;

                scenery.CreateScenery();
                AddSceneryToScene();

                NewScene = underwaterScene;
                scenery.CreateUnderwaterScenery();
                AddUnderwaterSceneryToScene();

                NewScene = replacedScene;
            }

            jumbotron = new MainJumbotron();

            gameScene.Initialize();

            triggerManager = new EventTriggerManager();
            interpolationManager = new ValueInterpolationManager();

            storageManager = new StorageManager();

            // Width 100 and height 200 around (5, TableYOffset) give X -45..55 and Y -45..155,
            // which agree with TableStartX, TableEndX and TableTop.
            tableBase = new TexturedPolygon(Util.GenerateRectangleVertices(100, 200, new Vector2(5, TableYOffset)), 0,
                Color.Black);
            leftRail = new DrawablePolygonBody(
                new PolygonVectorModel(
                    Util.GenerateRectangleVertices(2, 200), new XNAGameEngine.SceneModelParameters() { Color = Color.BurlyWood.GetScaledColor(.7f), Extrusion = 4 }), 0, true);
            leftRail.Position = new Vector2(TableStartX+1, TableYOffset);
            // All three rails and the kickback are given collision group 1000.
            leftRail.SetCollisionGroup(1000);
            leftRail.Activate();

            rightRail = new DrawablePolygonBody(
                new PolygonVectorModel(
                    Util.GenerateRectangleVertices(2, 100), new XNAGameEngine.SceneModelParameters() { Color = Color.BurlyWood.GetScaledColor(.7f), Extrusion = 4 }), 0, true);
            // A 100-tall rail at X 44 and Y 5. It spans Y -45..55 and walls off the plunger lane
            // on the right.
            rightRail.Position = new Vector2(TableGutterStartX-1, 5);
            rightRail.SetCollisionGroup(1000);
            rightRail.Activate();

            rightOuterRail = new DrawablePolygonBody(
                new PolygonVectorModel(
                    Util.GenerateRectangleVertices(2, 200), new XNAGameEngine.SceneModelParameters() { Color = Color.BurlyWood.GetScaledColor(.7f), Extrusion = 4 }), 0, true);
            rightOuterRail.Position = new Vector2(TableEndX-1, TableYOffset);
            rightOuterRail.SetCollisionGroup(1000);
            rightOuterRail.Activate();

            // The two flippers sit at mirrored X positions. The bool selects the right-hand
            // orientation.
            leftFlipper = new Flipper(new Vector2(-20, -20), false);
            leftFlipper.Activate();

            rightFlipper = new Flipper(new Vector2(20, -20), true);
            rightFlipper.Activate();

            leftBumper = new TriangleBumper(new Vector2(-25, 10), false);
            leftBumper.Activate();

            rightBumper = new TriangleBumper(new Vector2(25, 10), true);
            rightBumper.Activate();

            Texture2D tikiMask = Content.Load<Texture2D>("Textures/TikiMask2");

            dropTargets = new DropTargetSet();
            // Two banks of drop targets, with 4 and 3 targets, at different angles.
            dropTargets.AddTargets(new Vector2(-34, 43), MathHelper.ToRadians(-20), 4, Color.Orange.GetScaledColor(.7f), tikiMask);
            dropTargets.AddTargets(new Vector2(8, 43), MathHelper.ToRadians(40), 3, Color.Orange.GetScaledColor(.7f), tikiMask);

            entryLanes = new EntryLanes(new Vector2(13, 110));

            rightWrapAroundGate = new OneWayGate(new Vector2(45, 84), 15.5f, 25, 30);
            rightWrapAroundGate.Activate();

            // When lit, the right capture grants its current award. When unlit, it gives only the
            // standard capture score.
            rightBallCapture = new BallCapture(new Vector2(40, 44), 2.5f, MathHelper.ToRadians(120), true, null, capturedBody =>
                {
                    if (rightCaptureLit)
                    {
                        switch (rightCaptureScoreType)
                        {
                            case ERightCaptureScoreType.Points:
                                AddScore(20000);
                                jumbotron.ExplodeText("20,000 Pts!");
                                break;
                            case ERightCaptureScoreType.ExtraBall:
                                balls++;
                                jumbotron.UpdateBalls(balls);
                                jumbotron.ExplodeText("Extra Ball!");
                                break;
                            case ERightCaptureScoreType.LightJackpot:
                                topCaptureScoreType = ETopCaptureScoreType.Jackpot;
                                LightTopCapture();
                                jumbotron.ExplodeText("Shoot Jackpot!");
                                break;
                        }

                        // In multi-ball mania the award does not rotate, so the same award repeats
                        // for every lit capture.
                        if (gameType != EGameType.MultiBallMania)
                        {
                            rightCaptureScoreType = (ERightCaptureScoreType)(((int)rightCaptureScoreType + 1) % 3);
                        }

                        // The target bumper reset touches physics bodies, so it is queued for the
                        // physics step.
                        physicsDispatcher.Dispatch(() =>
                            {
                                targetBumpers.Reset();
                            });
                    }
                    else
                    {
                        AddScore(PinballScore.BallCaptured);
                    }

                    // Whatever was awarded, the capture ends unlit until LightRightCapture is
                    // called again.
                    UnlightRightCapture();
                });
            rightBallCapture.Activate();

            // In mania a lit left capture adds 30 seconds and resets the drop targets. In other
            // modes it starts multi-ball: it adds the second ragdoll if that one is drained, and
            // otherwise releases the player ball with an automatic kick.
            leftBallCapture = new BallCapture(new Vector2(-26, 135), 2.5f, MathHelper.ToRadians(170), false, capturedBody =>
            {
                AddScore(PinballScore.BallCaptured);

                if (leftCaptureLit)
                {
                    if (gameType == EGameType.MultiBallMania)
                    {
                        jumbotron.ExplodeText("30 Seconds!");
                        multiballManiaSeconds += 30;
                        physicsDispatcher.Dispatch(() =>
                        {
                            dropTargets.Reset();
                        });
                    }
                    else
                    {
                        jumbotron.ExplodeText("Multi-Ball!");

                        if (otherRagdoll.Drained)
                        {
                            AddOtherRagdoll();
                        }
                        else
                        {
                            ReleaseBall(true);
                        }
                    }
                }
                else
                {
                    AddScore(PinballScore.BallCaptured);

                    // An unlit left capture lights the top capture for 10,000 ms, but only when
                    // the top capture is dark or already on Points, so a lit Jackpot is never
                    // downgraded.
                    if (!topCaptureLit || topCaptureScoreType == ETopCaptureScoreType.Points)
                    {
                        topCaptureScoreType = ETopCaptureScoreType.Points;
                        LightTopCapture();
                        jumbotron.ExplodeText("Shoot Top Dock!", .5f);

                        // Removing any pending unlight trigger before adding a new one restarts
                        // the 10-second window instead of letting an earlier timer cut it short.
                        triggerManager.RemoveEventTriggersByAction(UnlightTopCapture);
                        triggerManager.AddEventTrigger(new EventTrigger(10000,
                            UnlightTopCapture));
                    }
                }

                UnlightLeftCapture();
            }, null);
            leftBallCapture.Activate();

            // A lit top capture pays 10,000 points or the jackpot, depending on
            // topCaptureScoreType. In either case it is unlit afterwards.
            topBallCapture = new BallCapture(new Vector2(-7, 139), 2.5f, MathHelper.ToRadians(20), false, capturedBody =>
                {
                    if (topCaptureLit)
                    {
                        switch (topCaptureScoreType)
                        {
                            case ETopCaptureScoreType.Points:
                                AddScore(10000);
                                jumbotron.ExplodeText("10,000 Pts!");
                                break;
                            case ETopCaptureScoreType.Jackpot:
                                AddScore(PinballScore.Jackpot);
                                jumbotron.ExplodeText("100,000 Pts!!", 0.5f);
                                break;
                        }
                    }
                    else
                    {
                        AddScore(PinballScore.BallCaptured);
                    }

                    UnlightTopCapture();
                }, null);
            topBallCapture.Activate();

            // Random.Next(3) + 1 gives 1, 2 or 3, so the captured ragdoll gets one of the three
            // modification values after the enum's zero value.
            changeAvatarCapture = new BallCapture(new Vector2(-40, 42), 2.5f, MathHelper.ToRadians(20), true, capturedBody =>
            {
                ((IRagdollBody)capturedBody).Ragdoll.TriggerModification((ERagdollModification)(Random.Next(3) + 1));
            }, null);
            changeAvatarCapture.TossMode = true;
            changeAvatarCapture.Activate();

            // StartGame adds or removes this barrier depending on the game type.
            changeAvatarBarrier = new NoEntryBarrier(new Vector2(-36, 35), 8, MathHelper.ToRadians(175));

            circleLightRollovers = new CircleLightRolloverCollection();
            circleLightRollovers.AddLights(new Vector2(-26.5f, 85), MathHelper.ToRadians(-10), 15, 3);
            circleLightRollovers.AddLights(new Vector2(-15, 87), MathHelper.ToRadians(-6), 15, 2);
            circleLightRollovers.AddLights(new Vector2(34.5f, 72), MathHelper.ToRadians(20), 15, 2);

            // LightMS of 500 sets the light's timing for the pulsing arrows that point at lit
            // captures.
            leftCaptureArrow = new TexturedLight(4.8f, 7.2f, Color.White, "LaneArrowTexture", arrowTexture);
            leftCaptureArrow.Position = new Vector2(-23, 68);
            leftCaptureArrow.Rotation = MathHelper.ToRadians(10);
            leftCaptureArrow.LightMS = 500;

            rightCaptureArrow = new TexturedLight(4.8f, 7.2f, Color.White, "LaneArrowTexture", arrowTexture);
            rightCaptureArrow.Position = new Vector2(31, 26);
            rightCaptureArrow.Rotation = MathHelper.ToRadians(-25);
            rightCaptureArrow.LightMS = 500;

            topCaptureArrow = new TexturedLight(4.8f, 7.2f, Color.White, "LaneArrowTexture", arrowTexture);
            topCaptureArrow.Position = new Vector2(6, 139);
            topCaptureArrow.Rotation = MathHelper.ToRadians(90);
            topCaptureArrow.LightMS = 500;

            changeAvatarQuestionMarks = new TexturedLight(6, 6, Color.White, "QuestionMarks", LoadTexture("QuestionMarks"));
            changeAvatarQuestionMarks.Position = new Vector2(-36, 36);
            changeAvatarQuestionMarks.Rotation = MathHelper.ToRadians(45);

            leftOutlaneRollover = new VerticalRollOver();
            leftOutlaneRollover.Position = new Vector2(-39.5f, 0);
            // The left outlane adds bonus and, when the kickback is armed, fires it. Outside mania
            // that also disarms it, until the next ReleaseBall calls EnableKickBack.
            leftOutlaneRollover.TriggerAction = e =>
                {
                    AddBonus(10);

                    if (kickBackEnabled)
                    {
                        if(gameType != EGameType.MultiBallMania)
                        {
                            DisableKickBack();
                        }
                        kickBack.Kick();
                    }
                };
            leftOutlaneRollover.Activate();

            leftInlaneRollover = new VerticalRollOver();
            leftInlaneRollover.Position = new Vector2(-29, 0);
            leftInlaneRollover.TriggerAction = e =>
                {
                    AddBonus(10);
                    SoundManager.PlaySound("Guiro", leftInlaneRollover.Position);
                };
            leftInlaneRollover.Activate();

            rightOutlaneRollover = new VerticalRollOver();
            rightOutlaneRollover.Position = new Vector2(40, 0);
            rightOutlaneRollover.TriggerAction = e =>
                {
                    AddBonus(10);
                    SoundManager.PlaySound("Guiro", rightOutlaneRollover.Position);
                };
            rightOutlaneRollover.Activate();

            rightInlaneRollover = new VerticalRollOver();
            rightInlaneRollover.Position = new Vector2(29.5f, 0);
            rightInlaneRollover.TriggerAction = e =>
                {
                    AddBonus(10);
                    SoundManager.PlaySound("Guiro", rightInlaneRollover.Position);
                };
            rightInlaneRollover.Activate();

            // A drain sensor of radius 27 centred below the flippers at Y -60. It calls DrainBody
            // with the body that entered.
            drainSensor = new CircleRolloverSensor(new Vector2(0, -60), 27, DrainBody);
            drainSensor.DelayReset = false;
            drainSensor.Activate();

            // The plunger sits at (49, -30) under the release point, with strength 15. The
            // kickback sits under the left outlane, with 30.
            plunger = new Kicker(new XNAGameEngine.PolygonVectorModel(XNAGameEngine.Util.GenerateRectangleVertices(7, 1), new XNAGameEngine.SceneModelParameters() { Color = Color.Gray, Extrusion = 1, HeightOffset = 2 }), new Vector2(49, -30),  15);
            plunger.Activate();

            kickBack = new Kicker(new XNAGameEngine.PolygonVectorModel(XNAGameEngine.Util.GenerateRectangleVertices(6, 1), new XNAGameEngine.SceneModelParameters() { Color = Color.Gray, Extrusion = 1, HeightOffset = 2 }), new Vector2(-39.5f, -22), 30);
            kickBack.SetCollisionGroup(1000);
            kickBack.Activate();

            bonusDisplay = new BonusDisplay();

            palmTrees.Add(new PalmTree(new Vector2(-39, 24), 0));
            palmTrees.Add(new PalmTree(new Vector2(-40, 80), 0));
            palmTrees.Add(new PalmTree(new Vector2(39, 25), 90));
            palmTrees.Add(new PalmTree(new Vector2(35, 100), 90));

            bloom = new BloomComponent(this);
            bloom.Initialize();
            // Starts from preset index 5 and then overrides its threshold, intensity and blur.
            bloom.Settings = BloomSettings.PresetSettings[5];
            bloom.Settings.BloomThreshold = 0.75f;
            bloom.Settings.BloomIntensity = 1.5f;
            bloom.Settings.BlurAmount = 3f;

            lensFlare = new LensFlareComponent(this);
            lensFlare.LightDirection = LightDirection;
            lensFlare.Initialize();

            particleSystem = new ParticleSystem(160);

            // A 2x2 water grid with cell spacing 10000 makes one very large plane. The sun
            // direction is LightDirection with Y negated.
            WaterOptions options = new WaterOptions();
            options.Width = 2;
            options.Height = 2;
            options.CellSpacing = 10000;
            options.WaveMapAsset0 = "Textures/wave0";
            options.WaveMapAsset1 = "Textures/wave1";
            options.WaveMapVelocity0 = -new Vector2(0.01f, 0.03f);
            options.WaveMapVelocity1 = -new Vector2(-0.01f, 0.03f);
            options.WaveMapScale = 40;
            options.WaterColor = new Color(.55f, .85f, 1f).GetScaledColor(.7f).ToVector4();
            options.SunColor = new Vector4(1f, .8f, .4f, 1f);
            options.SunDirection = new Vector3(LightDirection.X, -LightDirection.Y, LightDirection.Z);
            options.SunFactor = 1.5f;
            options.SunPower = 250;
            water = new Water(this);
            water.Options = options;
            water.EffectAsset = "Shaders/Water";
            // Tilts the water by the table angle and lowers it 20 units in Z, so it sits under the
            // tilted table.
            water.World = Matrix.CreateRotationX(MathHelper.ToRadians(-TableXRotation)) * Matrix.CreateTranslation(new Vector3(0, 0, GroundOffset));
            water.Initialize();

            // Any sign-in change resets the player, which then picks up the new profile.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            SoundManager.StartSound("BeachWaves");

            // Gravity points toward -Y, so the drain at Y -60 is at the bottom of the table.
            physicsWorld.Gravity = new Vector2(0, -40);

            // Sets the longest physics step; a longer time between steps is stepped as 5 ms.
            maxPhysicsFrameMS = 5;
        }

        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            player.Reset();
        }

        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            player.Reset();
        }

        protected override void OnExiting(object sender, EventArgs args)
        {
            if (edited)
            {
                gameScene.Save();
                DataLookup.SaveXml();
                IDLookup<GameScene>.Lookup.SaveIndividually = false;
                IDLookup<GameScene>.Lookup.SaveXml();
            }

            SaveGameData();
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Writes the high scores to the "HiScores" file in the storage container. FileMode.Create
        /// overwrites the previous file. Any exception is dropped, so a failed save leaves play
        /// unaffected.
        /// </summary>
        public void SaveGameData()
        {
            if (storageManager != null && storageManager.IsAvailable)
            {
                try
                {
                    using (StorageContainer container = storageManager.GetContainer("Avatar Pinball Save"))
                    {
                        string path = Path.Combine(container.Path, "HiScores");

                        using (StreamWriter writer = new StreamWriter(File.Open(path, FileMode.Create)))
                        {
                            saveData.Write(writer);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs when the system guide closes. A change from trial to full rebuilds the jumbotron's
        /// trial-dependent UI, and the music is started or stopped to match whether the game has
        /// media control.
        /// </summary>
        protected override void ReturnedFromGuide()
        {
            if (isTrialMode && !Guide.IsTrialMode)
            {
                jumbotron.CreateTrialSensitiveUI();
            }

            // The ">" compares enum values numerically, so this check depends on the order in
            // which EGameState declares its members.
            if (gameState > EGameState.Resetting)
            {
                if (isTrialMode && !Guide.IsTrialMode)
                {
                    jumbotron.ResetCurrentMode();
                }

                if (MediaPlayer.GameHasControl)
                {
                    if (!SoundManager.IsPlaying("Comparsa"))
                    {
                        SoundManager.StartSound("Comparsa");
                    }
                }
                else if (soundManager.IsPlaying("Comparsa"))
                {
                    soundManager.StopSound("Comparsa", AudioStopOptions.AsAuthored);
                }
            }

            isTrialMode = Guide.IsTrialMode;

            // An active game is left paused instead of resumed, so play does not continue the
            // moment the guide closes.
            if (gameState == EGameState.InGame && powerEnabled)
            {
                SetPauseMode();
            }
            else
            {
                base.ReturnedFromGuide();
            }
        }

        /// <summary>
        /// Runs once per frame on the main thread. It pumps queued main-thread work, ticks the
        /// timers and managers, runs the state machine, reads input and camera tracking, then
        /// updates every table piece.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (doPreRender)
            {
                return;
            }

            // Pumped first, so sign text and scene changes queued during physics steps or by the
            // reset thread are applied before this frame's logic.
            mainThreadDispatcher.Pump();

            float msElapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            float secondsElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            triggerManager.Update(msElapsed);
            interpolationManager.Update(msElapsed);
            storageManager.Update(msElapsed);
            jumbotron.Update(msElapsed);
            particleSystem.Update(msElapsed);

            #region Attract Logic

            // The game stays in Loading until storage is resolved. High scores are loaded if
            // storage is available, and loaded scores are cleared in trial mode. The title screen
            // follows even if storage is unavailable or reading throws.
            if (gameState == EGameState.Loading)
            {
                if (storageManager.IsResolved)
                {
                    if (storageManager.IsAvailable)
                    {
                        try
                        {
                            using (StorageContainer container = storageManager.GetContainer("Avatar Pinball Save"))
                            {
                                string path = Path.Combine(container.Path, "HiScores");

                                if (File.Exists(path))
                                {
                                    using (StreamReader reader = new StreamReader(File.Open(path,FileMode.Open)))
                                    {
                                        saveData = SaveData.ReadScores(reader);
                                    }

                                    if (IsTrialMode)
                                    {
                                        saveData.Clear();
                                    }
                                }
                                else
                                {
                                    saveData = new SaveData();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    gameState = EGameState.InTitleScreen;
                }
            }
            else if (gameState == EGameState.InTitleScreen)
            {
                // The first of the four pads to press Start or A becomes the player's pad.
                // SetAttractMode switches state, and the check below then finishes the switch.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed ||
                        GamePad.GetState(i).Buttons.A == ButtonState.Pressed)
                    {
                        jumbotron.CreateTrialSensitiveUI();
                        player.SetPlayerIndex(i);
                        SetAttractMode();
                        break;
                    }
                }
                if (gameState == EGameState.Attract)
                {
                    GC.Collect();
                    player.Reset();
                    player.GamePadManager.RepeatDelay = 0;

                    ForceFeedbackManager.Enabled = saveData.RumbleEnabled;

                    if (MediaPlayer.GameHasControl)
                    {
                        SoundManager.StartSound("Comparsa");
                    }
                }
            }
            else if (gameState == EGameState.Attract)
            {
                LightBase.UpdateAttract(msElapsed);
            }
            else if (gameState == EGameState.InGame)
            {
                // Counts mania time down and clamps it at zero. Example: 3.2 seconds left gives
                // Ceiling 4, and the jumbotron and timer light are redrawn only when that whole
                // number changes.
                if (gameType == EGameType.MultiBallMania && multiballManiaSeconds > 0)
                {
                    multiballManiaSeconds -= secondsElapsed;
                    if (multiballManiaSeconds < 0)
                    {
                        multiballManiaSeconds = 0;
                    }
                    int roundedSeconds = (int)Math.Ceiling(multiballManiaSeconds);
                    if (roundedSeconds != multiballManiaRoundSeconds)
                    {
                        jumbotron.UpdateManiaSeconds(roundedSeconds);
                        multiballTimerLight.RenderText(roundedSeconds.ToString(), 50, Color.TransparentBlack, squareOutlineRed);
                    }
                    multiballManiaRoundSeconds = roundedSeconds;

                    // The outer check needs more than 0 seconds, so this end sequence runs once.
                    // Setting balls to 1 lets DoReset's decrement end the game, and
                    // ForceMultiballEnd follows after 8 seconds.
                    if (multiballManiaSeconds == 0)
                    {
                        SoundManager.PlaySound("CongaRoll");
                        cameraOverride = true;
                        SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, 150, -10);
                        jumbotron.ExplodeText("Out Of Time!");
                        balls = 1;
                        powerEnabled = false;
                        DisableKickBack();
                        DisableShootAgain(true);
                        triggerManager.AddEventTrigger(new EventTrigger(8000, ForceMultiballEnd));
                    }
                }

                #region CameraTracking

                // The camera follows the player's ball Y. It switches to the second ragdoll's Y
                // when the player has drained, is in the plunger lane, or is higher than a second
                // ragdoll that is on the playfield. X is ignored because the camera X is fixed.
                Vector2 trackedPosition = player.Body.BodyBody.PhysicsBody.Position;

                if (!otherRagdoll.Drained)
                {
                    if (player.Body.Drained || player.Body.BodyBody.PhysicsBody.Position.X > TableGutterStartX || 
                        (otherRagdoll.BodyBody.PhysicsBody.Position.Y < trackedPosition.Y && otherRagdoll.BodyBody.PhysicsBody.Position.X < TableGutterStartX))
                    {
                        trackedPosition.Y = otherRagdoll.BodyBody.PhysicsBody.Position.Y;
                    }
                }

                if (editing)
                {
                    scene.Clear();
                    AddDrawablesToScene(scene);

                    SimpleCamera.CameraPosition = new Vector3(SimpleCamera.CameraFocus.X, SimpleCamera.CameraFocus.Y, 80);
                }
                else if (!cameraOverride)
                {
                    // Holding DPadUp gives a view looking up the table. Otherwise the focus tracks
                    // the ball.
                    if (player.GamePadManager.CurrentState.IsButtonDown(Buttons.DPadUp))
                    {
                        SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, TableTop, -10);
                        SimpleCamera.DesiredCameraPosition = new Vector3(SimpleCamera.CameraPosition.X,
                                SimpleCamera.CameraPosition.Y, 50);
                    }
                    else
                    {
                        SimpleCamera.DesiredCameraPosition = mainCameraPosition;

                        if (trackedPosition.Y < minLookatY)
                        {
                            SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, minLookatY, -10);
                        }
                        else
                        {
                            // Ease-out curve. For a ball at Y 90: factor = (90 - 25) / (155 - 25)
                            // = 0.5, then 1 - 0.5^4 = 0.9375, so the focus Y is 25 + 175 * 0.9375,
                            // about 189.1.
                            float factor = (trackedPosition.Y - minLookatY) / (TableTop - minLookatY);

                            factor = 1 - (float)Math.Pow(1 - factor, 4);

                            SimpleCamera.DesiredCameraFocus = new Vector3(
                                LookatX, minLookatY + (maxLookatY - minLookatY) * factor, -10);
                        }
                    }
                }

                #endregion
                // Trigger presses rotate the entry-lane lights. The flippers read the held trigger
                // state separately in UpdatePhysicsEngine.
                if (powerEnabled)
                {
                    if (player.GamePadManager.PressedButtons.Contains(Buttons.LeftTrigger))
                    {
                        entryLanes.RotateLightsLeft();
                    }
                    if (player.GamePadManager.PressedButtons.Contains(Buttons.RightTrigger))
                    {
                        entryLanes.RotateLightsRight();
                    }
                }

                // A nudge pushes every undrained ball up and sideways: the left shoulder pushes
                // toward +X and the right toward -X. The impulses are applied in the physics step,
                // and a 500 ms cooldown counts down before another nudge is read.
                if (bumpCooldownMS > 0)
                {
                    bumpCooldownMS -= msElapsed;
                    if (bumpCooldownMS < 0)
                    {
                        bumpCooldownMS = 0;
                    }
                }
                else
                {
                    if (player.GamePadManager.PressedButtons.Contains(Buttons.LeftShoulder))
                    {
                        player.GamePadManager.ForceFeedback.AddVibration(.5f, 0, 200);
                        SimpleCamera.Shake(.5f, 100);

                        physicsDispatcher.Dispatch(() =>
                        {
                            if (!player.Body.Drained)
                            {
                                player.Body.BodyBody.PhysicsBody.ApplyLinearImpulse(new Vector2(250, 250),
                                    player.Body.BodyBody.Position);
                            }
                            if (!otherRagdoll.Drained)
                            {
                                otherRagdoll.BodyBody.PhysicsBody.ApplyLinearImpulse(new Vector2(250, 250),
                                    otherRagdoll.BodyBody.Position);
                            }
                        });

                        bumpCooldownMS = 500;
                    }
                    else if (player.GamePadManager.PressedButtons.Contains(Buttons.RightShoulder))
                    {
                        player.GamePadManager.ForceFeedback.AddVibration(0, .5f, 200);
                        SimpleCamera.Shake(.5f, 100);

                        physicsDispatcher.Dispatch(() =>
                        {
                            if (!player.Body.Drained)
                            {
                                player.Body.BodyBody.PhysicsBody.ApplyLinearImpulse(new Vector2(-250, 250),
                                    player.Body.BodyBody.Position);
                            }
                            if (!otherRagdoll.Drained)
                            {
                                otherRagdoll.BodyBody.PhysicsBody.ApplyLinearImpulse(new Vector2(-250, 250),
                                    otherRagdoll.BodyBody.Position);
                            }
                        });

                        bumpCooldownMS = 500;
                    }
                }

                // Kicked stops A from queueing further kicks while a kick is in progress.
                if (plungerEnabled && player.GamePadManager.PressedButtons.Contains(Buttons.A) && !plunger.Kicked)
                {
                    physicsDispatcher.Dispatch(() =>
                    {
                        plunger.Kick();
                    });
                }

                // Once the tracked ball has left the plunger lane and dropped below Y 40,
                // shoot-again begins its 2-second grace period. Mania keeps shoot-again lit.
                if (shootAgainLit && gameType != EGameType.MultiBallMania && !shootAgainTimingOut && trackedPosition.X < TableGutterStartX && trackedPosition.Y < 40)
                {
                    DisableShootAgain(false);
                }

                if (!player.Body.Drained)
                {
                    player.Body.Update(msElapsed);
                }
                if (!otherRagdoll.Drained)
                {
                    otherRagdoll.Update(msElapsed);
                }

                // Start pauses only while power is on. After the mania timeout, power is off and
                // the game cannot be paused.
                if (gameState == EGameState.InGame && powerEnabled && player.GamePadManager.PressedButtons.Contains(Buttons.Start))
                {
                    SetPauseMode();
                }
            }

            #endregion

            // These updates run in every state after loading, so lights and animations keep moving
            // in attract mode and on the title screen.
            gameScene.Update(msElapsed);

            leftFlipper.Update(msElapsed);
            rightFlipper.Update(msElapsed);

            leftBumper.Update(msElapsed);
            rightBumper.Update(msElapsed);

            entryLanes.Update(msElapsed);

            targetBumpers.Update(msElapsed);

            rightBallCapture.Update(msElapsed);
            leftBallCapture.Update(msElapsed);
            topBallCapture.Update(msElapsed);
            changeAvatarCapture.Update(msElapsed);

            circleLightRollovers.Update(msElapsed);

            leftCaptureArrow.Update(msElapsed);
            rightCaptureArrow.Update(msElapsed);
            topCaptureArrow.Update(msElapsed);

            changeAvatarQuestionMarks.Update(msElapsed);
            bonusDisplay.Update(msElapsed);
            shootAgainLight.Light.Update(msElapsed);
            kickBackLight.Light.Update(msElapsed);

            if (gameType == EGameType.MultiBallMania)
            {
                multiballTimerLight.Light.Update(msElapsed);
            }

            scenery.Update(msElapsed);

            base.Update(gameTime);
        }

        #region Other Update Helpers

        void DoCheatStuff()
        {
            #region CheatStuff

            if (player.GamePadManager.PressedButtons.Contains(Buttons.Back))
            {
                if (!screenshotMode)
                {
                    Pause();
                    screenshotMode = true;
                    cameraOverride = true;
                }
                else
                {
                    Resume();
                    screenshotMode = false;
                    cameraOverride = false;
                }
            }

            if (screenshotMode)
            {
                if (player.GamePadManager.PressedButtons.Contains(Buttons.Y))
                {
                    cameraOverride = !cameraOverride;
                }

                if (cameraOverride)
                {
                    float factor = .1f;

                    if (player.GamePadManager.CurrentState.IsButtonDown(Buttons.LeftTrigger) ||
                        player.GamePadManager.CurrentState.IsButtonDown(Buttons.RightTrigger))
                    {
                        factor *= 10;
                    }

                    SimpleCamera.CameraPosition = new Vector3(SimpleCamera.CameraPosition.X +
                        player.GamePadManager.CurrentState.ThumbSticks.Left.X * factor,
                        SimpleCamera.CameraPosition.Y + player.GamePadManager.CurrentState.ThumbSticks.Left.Y * factor,
                        SimpleCamera.CameraPosition.Z - player.GamePadManager.CurrentState.ThumbSticks.Right.Y * factor);
                    SimpleCamera.CameraFocus = new Vector3(SimpleCamera.CameraPosition.X, SimpleCamera.CameraPosition.Y, 0);
                }

                if (player.GamePadManager.CurrentState.IsButtonDown(Buttons.DPadUp))
                {
                    player.Body.MasterScale += .01f;
                    otherRagdoll.MasterScale += .01f;
                }
                if (player.GamePadManager.CurrentState.IsButtonDown(Buttons.DPadDown))
                {
                    player.Body.MasterScale -= .01f;
                    otherRagdoll.MasterScale -= .01f;
                }
            }

            if (player.GamePadManager.PressedButtons.Contains(Buttons.B))
            {
                player.SetRandomAvatar();
            }
            if (player.GamePadManager.PressedButtons.Contains(Buttons.X))
            {
                if (otherRagdoll.Drained)
                {
                    AddOtherRagdoll();
                }
                else
                {
                    otherRagdoll.RemoveDrawablesFromScene(scene);
                    physicsDispatcher.Dispatch(() =>
                    {
                        otherRagdoll.Drained = true;
                        otherRagdoll.Deactivate();
                    });
                }
            }

            if (player.GamePadManager.PressedButtons.Contains(Buttons.LeftStick))
            {
                new Thread(DoFireworks).Start();
            }
            #endregion
        }

        /// <summary>
        /// Runs on each physics step. It pumps queued physics work first, reads the flipper
        /// triggers every step so flipper motion follows the held state, ticks the moving parts,
        /// and lets the engine advance the world last.
        /// </summary>
        protected override void UpdatePhysicsEngine(float msElapsed)
        {
            float secondsElapsed = msElapsed * .001f;

            physicsDispatcher.Pump();

            if (player != null)
            {
                if (!player.Body.Drained)
                {
                    player.Body.UpdatePhysics(secondsElapsed);
                }

                // With power off, the flippers are forced down even while the triggers are held.
                if (powerEnabled)
                {
                    leftFlipper.Flipped = player.GamePadManager.CurrentState.IsButtonDown(Buttons.LeftTrigger);
                    rightFlipper.Flipped = player.GamePadManager.CurrentState.IsButtonDown(Buttons.RightTrigger);
                }
                else
                {
                    leftFlipper.Flipped = false;
                    rightFlipper.Flipped = false;
                }

                player.UpdatePhysics(secondsElapsed);
            }

            foreach (ISceneObject cBodyObj in circularBumpers.Objects)
            {
                CircularBumper cBody = (CircularBumper)cBodyObj;

                cBody.UpdatePhysics(secondsElapsed);
            }

            leftBumper.UpdatePhysics(secondsElapsed);
            rightBumper.UpdatePhysics(secondsElapsed);

            dropTargets.UpdatePhysics(secondsElapsed);

            plunger.UpdatePhysics(secondsElapsed);
            kickBack.UpdatePhysics(secondsElapsed);

            leftFlipper.UpdatePhysics(secondsElapsed);
            rightFlipper.UpdatePhysics(secondsElapsed);

            base.UpdatePhysicsEngine(msElapsed);
        }

        /// <summary>
        /// The safety light tracks the kickback's armed state. EnableKickBack is called on every
        /// ball release.
        /// </summary>
        public void DisableKickBack()
        {
            kickBackEnabled = false;
            kickBackLight.Light.DeTrigger();
        }

        public void EnableKickBack()
        {
            kickBackEnabled = true;
            kickBackLight.Light.Trigger();
        }

        /// <summary>
        /// Turns the light on steadily and cancels any grace period in progress.
        /// </summary>
        public void EnableShootAgain()
        {
            shootAgainLight.Light.Trigger();
            shootAgainLight.Light.Pulsing = false;
            shootAgainLit = true;
            shootAgainTimingOut = false;
        }

        /// <summary>
        /// With now, shoot-again goes off at once. Otherwise the light pulses for 2000 ms, and
        /// shootAgainLit stays true during that time, so a drain in the grace period still
        /// re-releases the ball.
        /// </summary>
        public void DisableShootAgain(bool now)
        {
            if (now)
            {
                shootAgainLight.Light.Pulsing = false;
                shootAgainLight.Light.DeTrigger();
                shootAgainLit = false;
            }
            else
            {
                shootAgainTimingOut = true;
                shootAgainLight.Light.Pulsing = true;
                shootAgainLight.Light.DeTrigger();
                triggerManager.AddEventTrigger(new EventTrigger(2000, () =>
                    {
                        shootAgainLight.Light.Pulsing = false;
                        shootAgainLight.Light.DeTrigger();
                        shootAgainLit = false;
                    }));
            }
        }

        /// <summary>
        /// The capture is lit by setting its TossMode, pulsing its arrow and writing the award on
        /// its sign. Sign text is queued to the main thread because ResetTable runs the unlight
        /// methods inside a physics dispatch.
        /// </summary>
        public void LightLeftCapture()
        {
            leftBallCapture.TossMode = true;
            leftCaptureArrow.Pulsing = true;
            leftCaptureArrow.Trigger();
            if (gameType == EGameType.MultiBallMania)
            {
                mainThreadDispatcher.Dispatch(() =>
                    {
                        leftCaptureSign.RenderText("30 Seconds", 32);
                    });
            }
            else
            {
                mainThreadDispatcher.Dispatch(() =>
                    {
                        leftCaptureSign.RenderText("Multi-Ball", 32);
                    });
            }
            // The flag is set last. The left capture callback reads it to choose the mania or
            // multi-ball award.
            leftCaptureLit = true;
        }

        public void UnlightLeftCapture()
        {
            leftBallCapture.TossMode = false;
            leftCaptureArrow.Pulsing = false;
            leftCaptureArrow.DeTrigger();
            mainThreadDispatcher.Dispatch(()=>
            {
                leftCaptureSign.ClearText();
            });
            leftCaptureLit = false;
        }

        public void LightRightCapture()
        {
            rightBallCapture.TossMode = true;
            rightCaptureArrow.Pulsing = true;
            rightCaptureArrow.Trigger();
            // The sign shows the award the next lit capture will give, so it has to be refreshed
            // whenever rightCaptureScoreType changes before relighting.
            switch (rightCaptureScoreType)
            {
                case ERightCaptureScoreType.Points:
                    mainThreadDispatcher.Dispatch(() =>
                    {
                        rightCaptureSign.RenderText("20,000 Pts", 32);
                    });
                    break;
                case ERightCaptureScoreType.ExtraBall:
                    mainThreadDispatcher.Dispatch(() =>
                    {
                        rightCaptureSign.RenderText("Extra Ball", 32);
                    });
                    break;
                case ERightCaptureScoreType.LightJackpot:
                    mainThreadDispatcher.Dispatch(() =>
                    {
                        rightCaptureSign.RenderText("Light Jackpot", 26);
                    });
                    break;
            }

            rightCaptureLit = true;
        }

        public void UnlightRightCapture()
        {
            rightBallCapture.TossMode = false;
            rightCaptureArrow.Pulsing = false;
            rightCaptureArrow.DeTrigger();
            mainThreadDispatcher.Dispatch(() =>
            {
                rightCaptureSign.ClearText();
            });
            rightCaptureLit = false;
        }

        public void LightTopCapture()
        {
            topBallCapture.TossMode = true;
            topCaptureArrow.Pulsing = true;
            topCaptureArrow.Trigger();
            switch (topCaptureScoreType)
            {
                case ETopCaptureScoreType.Points:
                    mainThreadDispatcher.Dispatch(() =>
                    {
                        topCaptureSign.RenderText("10,000 Pts", 50);
                    });
                    break;
                case ETopCaptureScoreType.Jackpot:
                    mainThreadDispatcher.Dispatch(() =>
                    {
                        topCaptureSign.RenderText("Jackpot", 55);
                    });
                    break;
            }
            topCaptureLit = true;
        }

        public void UnlightTopCapture()
        {
            topBallCapture.TossMode = false;
            topCaptureArrow.Pulsing = false;
            topCaptureArrow.DeTrigger();
            mainThreadDispatcher.Dispatch(() =>
            {
                topCaptureSign.ClearText();
                
            });
            topCaptureLit = false;
        }

        /// <summary>
        /// Does nothing unless the second ragdoll is drained. Drained is cleared at once, so a
        /// repeat call before the queued work runs adds nothing. Placement and activation are
        /// queued for the physics step, and the scene add and the kick timer for the main thread,
        /// where the trigger manager runs.
        /// </summary>
        private void AddOtherRagdoll()
        {
            if (otherRagdoll.Drained)
            {
                otherRagdoll.Drained = false;
                otherRagdoll.SetRandomAvatar();

                SoundManager.PlaySound("BallRelease", StartPosition);
                physicsDispatcher.Dispatch(() =>
                {
                    otherRagdoll.SetPosition(StartPosition);
                    otherRagdoll.Activate();
                });
                mainThreadDispatcher.Dispatch(()=>
                {
                    triggerManager.AddEventTrigger(new EventTrigger(1000, () =>
                    {
                        physicsDispatcher.Dispatch(() =>
                        {
                            plunger.Kick();
                        });
                    }));
                    otherRagdoll.AddDrawablesToScene(scene);
                });
            }
        }

        /// <summary>
        /// Called by the drain sensor. A body already marked drained is ignored, so repeated sensor
        /// hits from one ragdoll produce one drain.
        /// </summary>
        private void DrainBody(PolygonBody drainBody)
        {
            Ragdoll drained = ((IRagdollBody)drainBody).Ragdoll;

            if (!drained.Drained)
            {
                Drain(drained, false);
            }
        }

        /// <summary>
        /// Handles one ragdoll leaving play. With shoot-again lit, the ball is re-released.
        /// Otherwise it is deactivated, and a reset or a new ball follows only when both ragdolls
        /// are down. forceEnd skips shoot-again and goes straight to ResetTable without a ball
        /// being lost.
        /// </summary>
        private void Drain(Ragdoll ragdoll, bool forceEnd)
        {
            if (!forceEnd && shootAgainLit)
            {
                ragdoll.Drained = true;
                // Releases are spaced at least 2.5 s apart. Example: a drain 1 s after the last
                // release schedules the release 2500 - 1000 = 1500 ms later.
                float secondsSinceRelease = (float)(CurrentGameTime.TotalGameTime - lastRelease).TotalSeconds;
                if (secondsSinceRelease > 2.5f)
                {
                    this.lastRelease = CurrentGameTime.TotalGameTime;
                    physicsDispatcher.Dispatch(()=>
                    {
                        if (gameType == EGameType.MultiBallMania)
                        {
                            ragdoll.SetRandomAvatar();
                        }
                        SoundManager.PlaySound("BallRelease", StartPosition);
                        ragdoll.ClearActivity();
                        Vector2 releasePosition = StartPosition;
                        // The release point is kept at least 3 units above the plunger, so the
                        // ball lands on the plunger and the kick queued one second later can
                        // launch it.
                        if (releasePosition.Y < plunger.Position.Y + 3)
                        {
                            releasePosition.Y = plunger.Position.Y + 3;
                        }
                        ragdoll.SetPosition(releasePosition);
                        ragdoll.Drained = false;
                        triggerManager.AddEventTrigger(new EventTrigger(1000, () =>
                            {
                                physicsDispatcher.Dispatch(() =>
                                {
                                    plunger.Kick();
                                });
                            }));
                    });
                }
                else
                {
                    triggerManager.AddEventTrigger(new EventTrigger(2500 - secondsSinceRelease * 1000, () =>
                        {
                            this.lastRelease = CurrentGameTime.TotalGameTime;
                            physicsDispatcher.Dispatch(()=>
                            {
                                SoundManager.PlaySound("BallRelease", StartPosition);
                                ragdoll.ClearActivity();
                                Vector2 releasePosition = StartPosition;
                                if (releasePosition.Y < plunger.Position.Y + 3)
                                {
                                    releasePosition.Y = plunger.Position.Y + 3;
                                }
                                ragdoll.SetPosition(releasePosition);
                                ragdoll.Drained = false;
                                triggerManager.AddEventTrigger(new EventTrigger(1000, () =>
                                    {
                                        physicsDispatcher.Dispatch(() =>
                                        {
                                            plunger.Kick();
                                        });
                                    }));
                            });
                        }));
                }

                jumbotron.ExplodeText("Shoot Again!", .75f);
            }
            else
            {
                // bothDrained is true only when this drain takes down the last active ball, based
                // on the other body's Drained flag.
                bool bothDrained = false;

                if (ragdoll == otherRagdoll)
                {
                    if (!otherRagdoll.Drained)
                    {
                        otherRagdoll.Drained = true;
                        physicsDispatcher.Dispatch(() =>
                        {
                            otherRagdoll.Deactivate();
                        });

                        if (player.Body.Drained)
                        {
                            bothDrained = true;
                        }
                    }
                }
                else
                {
                    if (!player.Body.Drained)
                    {
                        physicsDispatcher.Dispatch(() =>
                        {
                            player.Body.Deactivate();
                        });
                        player.Body.Drained = true;
                        plungerEnabled = false;

                        if (otherRagdoll.Drained)
                        {
                            bothDrained = true;
                        }
                    }
                }

                if (bothDrained)
                {
                    ragdoll.ShowDrained = true;

                    if (forceEnd)
                    {
                        ResetTable();
                    }
                    else
                    {
                        // In mania with time left, a full drain releases a new ball with an
                        // automatic kick instead of costing a ball.
                        if (gameType == EGameType.MultiBallMania && multiballManiaRoundSeconds > 0)
                        {
                            ReleaseBall(true);
                        }
                        else
                        {
                            StartReset();
                        }
                    }
                }
                else
                {
                    // With one ball still in play, only this ragdoll's drawables are removed and
                    // the drop targets are reset.
                    mainThreadDispatcher.Dispatch(()=>
                    {
                        ragdoll.RemoveDrawablesFromScene(scene);
                    });

                    physicsDispatcher.Dispatch(() => dropTargets.Reset());
                }
            }
        }

        /// <summary>
        /// Runs on its own thread. It fires 20 bursts on alternating random sides of the table,
        /// sleeping 200 to 699 ms between them, which takes about 4 to 14 seconds in total.
        /// </summary>
        private void DoFireworks()
        {
            for (int burst = 0; burst < 20; burst++)
            {
                Vector3 position;

                if (Random.NextDouble() < .5)
                {
                    position = new Vector3(-400 + (float)Random.NextDouble() * 200, 500, -10 + (float)Random.NextDouble() * 50);
                }
                else
                {
                    position = new Vector3(200 + (float)Random.NextDouble() * 200, 500, -10 + (float)Random.NextDouble() * 50);
                }


                particleSystem.AddVerticalRadialParticles(position, 50, new Color((float)Engine.Random.NextDouble(), (float)Engine.Random.NextDouble(), (float)Engine.Random.NextDouble()), .3f, 30);

                SoundManager.PlaySound("PopCrackle", new Vector2(position.X, 500));

                System.Threading.Thread.Sleep(200 + Random.Next(500));
            }
        }

        /// <summary>
        /// Runs 8 seconds after the mania clock expires. It cancels every pending trigger, removes
        /// both ragdolls without going through Drain, and starts the reset.
        /// </summary>
        private void ForceMultiballEnd()
        {
            triggerManager.ClearAll();

            if (!player.Body.Drained)
            {
                player.Body.RemoveDrawablesFromScene(scene);
                physicsDispatcher.Dispatch(() =>
                {
                    player.Body.Deactivate();
                });
                player.Body.Drained = true;
            }
            if (!otherRagdoll.Drained)
            {
                otherRagdoll.RemoveDrawablesFromScene(scene);
                physicsDispatcher.Dispatch(() =>
                {
                    otherRagdoll.Deactivate();
                });
                otherRagdoll.Drained = true;
            }

            StartReset();
        }

        /// <summary>
        /// The Resetting check means only one reset thread starts, even when drains and the mania
        /// timeout arrive close together. Removing a pending ForceMultiballEnd keeps that timeout
        /// from firing after this reset.
        /// </summary>
        private void StartReset()
        {
            if (gameState != EGameState.Resetting)
            {
                gameState = EGameState.Resetting;

                mainThreadDispatcher.Dispatch(() =>
                {
                    triggerManager.RemoveEventTriggersByAction(ForceMultiballEnd);
                });

                Thread resetThread = new Thread(DoReset);
                resetThread.Start();
            }
        }

        /// <summary>
        /// Runs on a background thread so its sleeps can pace the loss message, the bonus count-up
        /// and game over without stopping frames. Camera changes during it go through
        /// cameraOverride, so Update's tracking leaves them alone.
        /// </summary>
        private void DoReset()
        {
            cameraOverride = true;

            if (gameType != EGameType.MultiBallMania)
            {
                SoundManager.PlaySound("CongaRoll");
                SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, 150, -10);
                jumbotron.ExplodeText(lossMessages[Random.Next(lossMessages.Length)]);

                Thread.Sleep(2000);
            }

            SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, 80, -10);

            #region Bonus Counting

            // Each 10 points of bonus adds 10 * (1 + multiplier * 10). Example: bonus 30 with
            // multiplier 2 gives three ticks of 210, which is 630. The pauses shrink from 250 ms
            // by 0.9 each tick: 250, 225, 202.
            float time = 250;
            for (int bonusLeft = bonus; bonusLeft > 0; bonusLeft -= 10)
            {
                AddScore(10 * (1 + multiplier * 10));
                bonusDisplay.UpdateBonus(bonusLeft - 10);
                SoundManager.PlaySound("CongaBumper");
                Thread.Sleep((int)time);
                time *= .9f;
            }

            #endregion

            ResetTable();

            // After the mania timeout sets balls to 1, this decrement reaches 0 and the game ends.
            balls--;
            jumbotron.UpdateBalls(balls);

            if (balls == 0)
            {
                // The result of AddScore is compared with 1 to decide whether this score counts as
                // a new high score. The scores are saved before "Game Over" is shown.
                bool newHiScore = saveData.AddScore(gameType, score, player.ScoreName) == 1;
                Thread.Sleep(250);
                SaveGameData();
                Thread.Sleep(250);
                jumbotron.ExplodeText("Game Over", .75f);

                SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, 150, -10);

                Thread.Sleep(3000);
                if (newHiScore)
                {
                    jumbotron.ExplodeText("Hi Score!", .75f);
                    Thread.Sleep(1000);
                    new Thread(DoFireworks).Start();
                    Thread.Sleep(2000);
                }

                SetAttractMode();
            }
            else
            {
                // InGame is restored before the release, so Update resumes input and tracking for
                // the new ball.
                gameState = EGameState.InGame;
                ReleaseBall(false);
            }

            cameraOverride = false;

            jumbotron.UpdateBalls(balls);
            bonusDisplay.UpdateMultiplier(multiplier);
        }

        /// <summary>
        /// Bonus, multiplier and the top award are reset here on the calling thread. Scene removal
        /// is queued on the main thread, and the target and capture resets on the physics step.
        /// </summary>
        private void ResetTable()
        {
            mainThreadDispatcher.Dispatch(()=>
            {
                player.Body.RemoveDrawablesFromScene(scene);
                otherRagdoll.RemoveDrawablesFromScene(scene);
            });

            physicsDispatcher.Dispatch(()=>
            {
                dropTargets.Reset();
                entryLanes.Reset();
                targetBumpers.Reset();
                UnlightLeftCapture();
                UnlightRightCapture();
                UnlightTopCapture();
            });

            bonus = 0;
            multiplier = 0;
            bonusDisplay.UpdateBonus(bonus);
            bonusDisplay.UpdateMultiplier(multiplier);
            topCaptureScoreType = ETopCaptureScoreType.Points;
        }

        /// <summary>
        /// Clears the triggers and force-drains both bodies, which runs ResetTable without counting
        /// down balls or saving a score. ShowDrained is cleared so neither body stays shown as
        /// drained in attract mode.
        /// </summary>
        public void QuitGame()
        {
            triggerManager.ClearAll();

            if (!player.Body.Drained)
            {
                Drain(player.Body, true);
            }
            if (!otherRagdoll.Drained)
            {
                Drain(otherRagdoll, true);
            }

            player.Body.ShowDrained = false;
            otherRagdoll.ShowDrained = false;
            SetAttractMode();
        }

        #endregion

        /// <summary>
        /// Prepares the table for the chosen mode and releases the first ball. Mania gets the timer
        /// light, the second ragdoll after 3 s and 120 seconds. In AvatarClassic, OldSkool and
        /// SockPuppetPinball the change-avatar barrier goes up. In the other modes it comes down
        /// and the question marks light.
        /// </summary>
        public void StartGame(EGameType gameType)
        {
            this.gameType = gameType;

            LightBase.ResetAttract();

            // Removed first so the timer light is never added twice. It is re-added only for
            // mania.
            multiballTimerLight.Light.RemoveFromScene(scene);
            if (gameType == EGameType.MultiBallMania)
            {
                multiballTimerLight.Light.AddDrawablesToScene(scene);
                multiballTimerLight.Light.Trigger();
            }

            if (gameType == EGameType.AvatarClassic || gameType == EGameType.OldSkool || gameType == EGameType.SockPuppetPinball)
            {
                if (!changeAvatarBarrierActive)
                {
                    changeAvatarBarrier.AddDrawablesToScene(scene);
                    physicsDispatcher.Dispatch(() =>
                    {
                        changeAvatarBarrier.Activate();
                    });
                    changeAvatarBarrierActive = true;
                }
                changeAvatarQuestionMarks.DeTrigger();
            }
            else
            {
                if (changeAvatarBarrierActive)
                {
                    changeAvatarBarrier.RemoveDrawablesFromScene(scene);
                    physicsDispatcher.Dispatch(() =>
                    {
                        changeAvatarBarrier.Deactivate();
                    });
                    changeAvatarBarrierActive = false;
                }
                changeAvatarQuestionMarks.Trigger();
            }

            // Clears the menu press, so it is not read as a fresh press on the first InGame frame,
            // where A fires the plunger.
            player.GamePadManager.PressedButtons.Clear();

            gameState = EGameState.InGame;
            jumbotron.SetJumbotronMode(EJumbotronMode.InGame);
            SimpleCamera.Lerp = InGameCameraLerp;

            balls = 3;
            score = 0;
            powerEnabled = true;
            jumbotron.UpdateScore(score);
            jumbotron.UpdateBalls(balls);

            rightCaptureScoreType = ERightCaptureScoreType.Points;

            GC.Collect();

            ReleaseBall(false);

            if (gameType == EGameType.MultiBallMania)
            {
                multiballManiaSeconds = 120;
                triggerManager.AddEventTrigger(new EventTrigger(3000, AddOtherRagdoll));
            }
        }

        /// <summary>
        /// Also switches the jumbotron to the main menu. Update then runs the attract light
        /// animation each frame.
        /// </summary>
        private void SetAttractMode()
        {
            SimpleCamera.Lerp = 0.003f;
            SimpleCamera.DesiredCameraPosition = new Vector3(LookatX, -15, 100);
            SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, 150, 20);
            gameState = EGameState.Attract;
            jumbotron.SetJumbotronMode(EJumbotronMode.MainMenu);
        }

        public void ResetJumbotronCamera()
        {
            SimpleCamera.DesiredCameraPosition = new Vector3(LookatX, -15, 100);
            SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, 150, 20);
        }

        /// <summary>
        /// Camera lerp used during play. StartGame and ExitPauseMode restore it after the slower
        /// menu lerps.
        /// </summary>
        public const float InGameCameraLerp = 0.075f;

        /// <summary>
        /// Pauses the engine and pulls the camera back to look at the jumbotron. ExitPauseMode
        /// reverses each step.
        /// </summary>
        private void SetPauseMode()
        {
            SimpleCamera.Lerp = 0.05f;
            SimpleCamera.DesiredCameraPosition = new Vector3(LookatX, -55, 100);
            SimpleCamera.DesiredCameraFocus = new Vector3(LookatX, 150, 20);
            Pause();
            gameState = EGameState.Paused;
            jumbotron.SetJumbotronMode(EJumbotronMode.PauseMenu);
        }

        public void ExitPauseMode()
        {
            SimpleCamera.Lerp = InGameCameraLerp;
            Engine.Resume();
            gameState = EGameState.InGame;
            jumbotron.SetJumbotronMode(EJumbotronMode.InGame);
        }

        /// <summary>
        /// Renders the instruction text for the current mode and moves the camera to 24 units above
        /// its position.
        /// </summary>
        public void ShowScoreOverview()
        {
            if (gameType == EGameType.MultiBallMania)
            {
                instructionText.RenderMultiballText();
            }
            else
            {
                instructionText.RenderMainText();
            }
            SimpleCamera.Lerp = .1f;
            SimpleCamera.DesiredCameraPosition = new Vector3(instructionText.Position, 24);
            SimpleCamera.DesiredCameraFocus = new Vector3(instructionText.Position, 0);
        }

        /// <summary>
        /// Puts the player's ball back at the plunger. The kickback is re-armed and the release
        /// sound played at once, drawables are added on the main thread, and the body is reset and
        /// re-armed in the physics step. AvatarClassic keeps the player's avatar, and the other
        /// modes pick a random one.
        /// </summary>
        private void ReleaseBall(bool autoKick)
        {
            EnableKickBack();
            SoundManager.PlaySound("BallRelease", StartPosition);
            mainThreadDispatcher.Dispatch(()=>
                {
                    player.Body.AddDrawablesToScene(scene);
                });
            physicsDispatcher.Dispatch(()=>
                {
                    if (gameType == EGameType.AvatarClassic)
                    {
                        player.Reset();
                    }
                    else
                    {
                        player.SetRandomAvatar();
                    }
                    player.Body.Reset();
                    EnableShootAgain();
                    if (gameType == EGameType.MultiBallMania)
                    {
                        // The plunger unlocks after 3500 ms in mania and 500 ms otherwise. In
                        // mania the automatic kick at 1000 ms launches the ball first.
                        triggerManager.AddEventTrigger(new EventTrigger(3500, () => plungerEnabled = true));
                    }
                    else
                    {
                        triggerManager.AddEventTrigger(new EventTrigger(500, () => plungerEnabled = true));
                    }
                    if (autoKick || gameType == EGameType.MultiBallMania)
                    {
                        triggerManager.AddEventTrigger(new EventTrigger(1000, () =>
                        {
                            physicsDispatcher.Dispatch(() =>
                            {
                                plunger.Kick();
                            });
                        }));
                    }

                    // Cleared last, so the drain and tracking code ignore the body until it has
                    // been reset and placed.
                    player.Body.Drained = false;
                });
        }

        /// <summary>
        /// Called from capture callbacks, rollovers and the reset thread. Each call pushes the new
        /// total to the jumbotron.
        /// </summary>
        public void AddScore(int toAdd)
        {
            score += toAdd;
            jumbotron.UpdateScore(score);
        }

        /// <summary>
        /// The cap is checked before adding. Example: at 490, adding 10 makes 500, and from then on
        /// each call adds a flat 500 to the score instead, whatever toAdd is.
        /// </summary>
        public void AddBonus(int toAdd)
        {
            if (bonus < 500)
            {
                bonus += toAdd;
                bonusDisplay.UpdateBonus(bonus);
            }
            else
            {
                AddScore(500);
            }
        }

        /// <summary>
        /// Stops at 5. Further increases are paid as points.
        /// </summary>
        public void IncreaseMultiplier()
        {
            if (multiplier < 5)
            {
                multiplier++;
                bonusDisplay.UpdateMultiplier(multiplier);
                jumbotron.ExplodeText("Multiplier Increased!", 0.5f);
            }
            else
            {
                AddScore(PinballScore.MultiplierIncreased);
            }
        }

        /// <summary>
        /// A 0.7 grey ambient plus three white directional lights at 0.4, 0.3 and 0.1 strength from
        /// different directions.
        /// </summary>
        public override void SetupDirectionalLighting(BasicEffect shaderEffect)
        {
            shaderEffect.LightingEnabled = true;
            shaderEffect.PreferPerPixelLighting = true;
            shaderEffect.DiffuseColor = new Vector3(1, 1, 1);
            shaderEffect.SpecularColor = new Vector3(1, 1, 1);
            shaderEffect.SpecularPower = 20;
            shaderEffect.AmbientLightColor = new Vector3(.7f, .7f, .7f);

            float level = .4f;
            shaderEffect.DirectionalLight0.Enabled = true;
            shaderEffect.DirectionalLight0.DiffuseColor = new Vector3(level, level, level);
            shaderEffect.DirectionalLight0.SpecularColor = new Vector3(level, level, level);
            shaderEffect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(-1, -2, -2));

            level = .3f;
            shaderEffect.DirectionalLight1.Enabled = true;
            shaderEffect.DirectionalLight1.DiffuseColor = new Vector3(level, level, level);
            shaderEffect.DirectionalLight1.SpecularColor = new Vector3(level, level, level);
            shaderEffect.DirectionalLight1.Direction = Vector3.Normalize(new Vector3(-1, 1, -.2f));

            level = .1f;
            shaderEffect.DirectionalLight2.Enabled = true;
            shaderEffect.DirectionalLight2.DiffuseColor = new Vector3(level, level, level);
            shaderEffect.DirectionalLight2.SpecularColor = new Vector3(level, level, level);
            shaderEffect.DirectionalLight2.Direction = Vector3.Normalize(new Vector3(1, -1, -.2f));
        }

        /// <summary>
        /// Adds every table piece's drawables to the given scene. It runs once in the pre-render
        /// step and again every frame while editing, after the scene is cleared.
        /// </summary>
        protected override void AddDrawablesToScene(XNAGameEngine.Scene scene)
        {
            base.AddDrawablesToScene(scene);

            gameScene.AddDrawablesToScene(scene);

            leftFlipper.AddDrawablesToScene(scene);
            rightFlipper.AddDrawablesToScene(scene);

            tableBase.AddDrawablesToScene(scene);
            leftRail.AddDrawablesToScene(scene);
            rightRail.AddDrawablesToScene(scene);
            rightOuterRail.AddDrawablesToScene(scene);

            leftBumper.AddDrawablesToScene(scene);
            rightBumper.AddDrawablesToScene(scene);

            dropTargets.AddDrawablesToScene(scene);
            targetBumpers.AddDrawablesToScene(scene);

            entryLanes.AddDrawablesToScene(scene);

            rightWrapAroundGate.AddDrawablesToScene(scene);

            rightBallCapture.AddDrawablesToScene(scene);
            rightCaptureSign.AddDrawablesToScene(scene);

            leftBallCapture.AddDrawablesToScene(scene);
            leftCaptureSign.AddDrawablesToScene(scene);

            topBallCapture.AddDrawablesToScene(scene);
            topCaptureSign.AddDrawablesToScene(scene);

            changeAvatarCapture.AddDrawablesToScene(scene);

            jumbotron.AddDrawablesToScene(scene);

            circleLightRollovers.AddDrawablesToScene(scene);

            leftCaptureArrow.AddDrawablesToScene(scene);
            rightCaptureArrow.AddDrawablesToScene(scene);
            topCaptureArrow.AddDrawablesToScene(scene);

            changeAvatarQuestionMarks.AddDrawablesToScene(scene);

            leftOutlaneRollover.AddDrawablesToScene(scene);
            leftInlaneRollover.AddDrawablesToScene(scene);
            rightOutlaneRollover.AddDrawablesToScene(scene);
            rightInlaneRollover.AddDrawablesToScene(scene);

            plunger.AddDrawablesToScene(scene);
            kickBack.AddDrawablesToScene(scene);

            bonusDisplay.AddDrawablesToScene(scene);
            shootAgainLight.Light.AddDrawablesToScene(scene);
            kickBackLight.Light.AddDrawablesToScene(scene);

            instructionText.AddDrawablesToScene(scene);

            foreach (PalmTree palm in palmTrees)
            {
                scene.AddModel(palm);
            }
        }

        public void AddSceneryToScene()
        {
            scenery.AddDrawablesToScene(sceneryScene);
        }

        public void AddUnderwaterSceneryToScene()
        {
            scenery.AddUnderwaterDrawablesToScene(underwaterScene);
        }

        /// <summary>
        /// The first call builds the objects that Update relies on, namely the target bumpers, the
        /// lights and the signs, adds all drawables and starts physics, then clears doPreRender.
        /// Until storage loading finishes, later frames only clear to black.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            if (doPreRender)
            {
                bonusDisplay.PreRender();

                // The drawables are added after all these objects exist, so they are all included
                // in AddDrawablesToScene.
                targetBumpers = new TargetTriggerBumperSet("AVATAR");

                targetBumpers.AddBumpers(new Vector2(-20, 82), MathHelper.ToRadians(80), 2, 2, .5f, 2, 1);
                targetBumpers.AddBumpers(new Vector2(-8, 82), MathHelper.ToRadians(110), 2, 2, .5f, 2, 2);
                targetBumpers.AddBumpers(new Vector2(24, 71), MathHelper.ToRadians(105), 2, 2, .5f, 2, 1);
                targetBumpers.AddBumpers(new Vector2(29, 45), MathHelper.ToRadians(140), 2, 2, .5f, 2, 2);

                shootAgainLight = new BonusNumberDisplay(new Vector2(0, -20), 0, "Shoot\nAgain", 55, Color.TransparentBlack, SquareOutlineGreen);
                kickBackLight = new BonusNumberDisplay(new Vector2(-39, -14), 0, "Safety\nActive", 50, Color.TransparentBlack, SquareOutlineGreen);
                multiballTimerLight = new BonusNumberDisplay(new Vector2(0, -10), 0, "120", 55, Color.TransparentBlack, SquareOutlineRed);

                rightCaptureSign = new SignPost(new Vector3(42, 49, 3), 12, 4, 4, MathHelper.ToRadians(-30), Color.Gray);
                leftCaptureSign = new SignPost(new Vector3(new Vector2(-30, 68), 3), 12, 4, 4, MathHelper.ToRadians(30), Color.Gray);
                topCaptureSign = new SignPost(new Vector3(new Vector2(10, 147), 3), 18, 6, 2, 0, Color.Gray);

                instructionText = new InstructionText();
                instructionText.RenderMainText();
                instructionText.Position = new Vector2(-31, -37);

                AddDrawablesToScene(Scene);

                jumbotron.SetJumbotronMode(EJumbotronMode.PressStart);

                // Rebalancing is turned back on once every body exists and before the physics
                // thread starts stepping.
                Box2D.XNA.World.SuppressRebalance = false;
                StartPhysics();

                Engine.GraphicsDevice.Clear(Color.Black);

                doPreRender = false;
            }
            else
            {
                if (gameState == EGameState.Loading)
                {
                    Engine.GraphicsDevice.Clear(Color.Black);
                }
                else
                {
                    base.Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// Callbacks the water uses to draw the scenery and underwater scenery with its own
        /// transform.
        /// </summary>
        private void DrawScenery(Matrix transform)
        {
            sceneryScene.DrawObjects(ref viewMatrix, ref projectionMatrix, ref transform);
        }

        private void DrawUnderwaterScenery(Matrix transform)
        {
            underwaterScene.DrawObjects(ref viewMatrix, ref projectionMatrix, ref transform);
        }

        /// <summary>
        /// Draws the frame back to front. The jumbotron texture is rendered first, then the water
        /// and scenery. The depth buffer is then cleared so the table always draws over the
        /// scenery. The table, the avatars, flares, particles and post effects follow.
        /// </summary>
        protected override void DrawScene()
        {
            GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            jumbotron.RenderTexture();

            Matrix viewProj = viewMatrix * projectionMatrix;
            water.Options.SunPower = 250;
            water.SetCamera(viewProj, SimpleCamera.CameraPosition);
            water.RenderObjects = DrawScenery;
            water.UnderwaterRenderObjects = DrawUnderwaterScenery;
            water.Update(CurrentGameTime);
            water.UpdateWaterMaps(CurrentGameTime, false);
            
            Engine.GraphicsDevice.Clear(Color.CornflowerBlue);
            water.Draw(CurrentGameTime);
            // Each scene is drawn twice, first with the flag false and then true. The avatars are
            // drawn between the two table passes.
            sceneryScene.DrawObjects(ref viewMatrix, ref projectionMatrix, ref identity, false);
            sceneryScene.DrawObjects(ref viewMatrix, ref projectionMatrix, ref identity, true);
            GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.White, 1, 0);

            jumbotron.Draw();

            scene.DrawObjects(ref viewMatrix, ref projectionMatrix, ref identity, false);

            if (player != null)
            {
                // While paused, only hair and equipment are drawn for each body.
                if (gameState != EGameState.Paused)
                {
                    player.Body.DrawAvatar(ref viewMatrix, ref projectionMatrix);
                    if (!otherRagdoll.Drained)
                    {
                        otherRagdoll.DrawAvatar(ref viewMatrix, ref projectionMatrix);
                    }
                }
                else
                {
                    player.Body.DrawHairAndEquipment(ref viewMatrix, ref projectionMatrix);
                    if (!otherRagdoll.Drained)
                    {
                        otherRagdoll.DrawHairAndEquipment(ref viewMatrix, ref projectionMatrix);
                    }
                }
            }
            scene.DrawObjects(ref viewMatrix,  ref projectionMatrix, ref identity, true);

            // Atan2 of the focus Z over the camera-to-focus Y distance gives the camera pitch.
            // Example: the camera at Y -65 with the focus at (189, -10) gives atan2(-10, 254),
            // about -2.3 degrees.
            Vector2 camDirection = new Vector2(SimpleCamera.CameraFocus.Y - SimpleCamera.CameraPosition.Y, SimpleCamera.CameraFocus.Z);
            camDirection.Normalize();
            float orientation = (float)Math.Atan2(camDirection.Y, camDirection.X);

            LightFlare.DrawFlares(ref viewMatrix, ref projectionMatrix, orientation);

            lensFlare.View = viewMatrix;
            lensFlare.Projection = projectionMatrix;
            lensFlare.UpdateOcclusion();

            particleSystem.Draw(ref viewMatrix, ref projectionMatrix);

            // Bloom runs before the lens flare, so the flare is drawn over the bloomed image.
            if (!CoverArtMode)
            {
                bloom.Draw(CurrentGameTime);
                lensFlare.Draw(CurrentGameTime);
            }
        }

        protected override void DrawSprites(SpriteBatch spriteBatch)
        {
            base.DrawSprites(spriteBatch);

            gameScene.DrawSprites(spriteBatch);
        }
    }
}
