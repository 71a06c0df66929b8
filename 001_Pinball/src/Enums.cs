/*
 * Named states and options for game types, game flow, capture scoring, ragdoll variants, attract
 * lighting and the jumbotron.
 */
namespace Pinball
{
    public enum EGameType
    {
        BeTheBall,
        MultiBallMania,
        AvatarClassic,
        SockPuppetPinball,
        /// <summary>
        /// SaveData sizes its score tables as OldSkool + 1 and casts indexes back, so a type added
        /// after OldSkool gets no table.
        /// </summary>
        OldSkool
    }

    public enum EGameState
    {
        Loading,
        InTitleScreen,
        Attract,
        InGame,
        Paused,
        Resetting
    }

    public enum ETopCaptureScoreType
    {
        Points,
        Jackpot
    }

    public enum ERightCaptureScoreType
    {
        Points,
        ExtraBall,
        LightJackpot
    }

    public enum ERagdollModification
    {
        None,
        RandomAvatar,
        Large,
        SockPuppet
    }

    public enum ELightAttractMode
    {
        UpDown,
        LeftRight
    }

    public enum EJumbotronScreenMode
    {
        /// <summary>
        /// SaveData.ScreenMode casts a stored int to this enum, so the order here decides what a
        /// saved number means.
        /// </summary>
        Color,
        Amber,
        Green,
        BlackAndWhite
    }

    public enum EJumbotronMode
    {
        None,
        PressStart,
        MainMenu,
        GameModeMenu,
        ExitConfirmation,
        GameOverview,
        ScoreOverview,
        ControllerDisplay,
        OptionsMenu,
        TunescapePromo,
        InGame,
        HiScoreDisplay,
        Credits,
        PauseMenu
    }
}
