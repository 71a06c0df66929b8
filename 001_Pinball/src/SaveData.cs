/*
 * Holds the player's settings and a top-ten high-score table for each game type, and reads or
 * writes them as XML with XmlSerializer. The property setters also push each value into the
 * running game: rumble, music and effect volume, and jumbotron screen mode. Because XmlSerializer
 * assigns through public setters, loading a file applies those settings too. ReadScores falls back
 * to fresh defaults when reading fails, and AddScore inserts a score into the sorted table for its
 * game type.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using XNAGameEngine;

namespace Pinball
{
    public class PinballHiScore
    {
        private int score;
        private string playerName;

        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        public String PlayerName
        {
            get { return playerName; }
            set { playerName = value; }
        }
    }

    public class PinballGameTypeScores
    {
        private EGameType gameType;
        private PinballHiScore[] topTen;

        public EGameType GameType
        {
            get { return gameType; }
            set { gameType = value; }
        }

        public PinballHiScore[] TopTen
        {
            get { return topTen; }
            set { topTen = value; }
        }
    }

    public class SaveData
    {
        private bool rumbleEnabled = true;

        public PinballGameTypeScores[] GameTypeScores
        {
            get { return gameTypeScores; }
            set { gameTypeScores = value; }
        }

        public bool RumbleEnabled
        {
            get { return rumbleEnabled; }
            set { rumbleEnabled = value; ForceFeedbackManager.Enabled = value; }
        }

        private float musicVolume = 0.6f;
        public float MusicVolume
        {
            get { return musicVolume; }
            // Stored volume is scaled by 1.5 for the sound category, so the default 0.6 becomes
            // 0.9.
            set { musicVolume = value; GameEngine.Engine.SoundManager.SetCategoryVolume("Music", musicVolume * 1.5f); }
        }

        private float soundVolume = 0.6f;
        public float SoundVolume
        {
            get { return soundVolume; }
            set { soundVolume = value; GameEngine.Engine.SoundManager.SetCategoryVolume("Default", soundVolume * 1.5f); }
        }

        private int screenMode = 0;
        public int ScreenMode
        {
            get { return screenMode; }
            // The int is cast to EJumbotronScreenMode, so 0 is Color and 3 is BlackAndWhite.
            set { screenMode = value; PinballGame.Instance.Jumbotron.Screen.ScreenMode = (EJumbotronScreenMode)value; }
        }

        private bool dataWasLoaded = false;

        public bool DataWasLoaded
        {
            get { return dataWasLoaded; }
            set { dataWasLoaded = value; }
        }

        /// <summary>
        /// One entry per EGameType value, indexed by the enum's integer value.
        /// </summary>
        private PinballGameTypeScores[] gameTypeScores = new PinballGameTypeScores[(int)EGameType.OldSkool + 1];

        public SaveData()
        {
            for (int i = 0; i < gameTypeScores.Length; i++)
            {
                gameTypeScores[i] = new PinballGameTypeScores();
                gameTypeScores[i].TopTen = new PinballHiScore[10];
                gameTypeScores[i].GameType = (EGameType)i;
            }
        }

        public static SaveData ReadScores(StreamReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
            SaveData saveData = null;
            try
            {
                saveData = (SaveData)serializer.Deserialize(reader);
                // DataWasLoaded is true only after a successful read; any failure, including a
                // malformed or empty file, returns defaults with it false.
                saveData.DataWasLoaded = true;
            }
            catch
            {
                saveData = new SaveData();
            }
            return saveData;
        }

        public void Write(StreamWriter writer)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
            serializer.Serialize(writer, this);
        }

        //returns zero if score not added, otherwise returns ranking for new score
        public int AddScore(EGameType gameType, int score, string playerName)
        {
            PinballGameTypeScores scores = gameTypeScores[(int)gameType];

            for (int pos = 0; pos < 10; pos++)
            {
                // A null slot or a strictly lower score marks the insert point, and equal scores
                // rank below existing ones; adding 300 to [500, 300, empty] gives rank 3.
                if (scores.TopTen[pos] == null || score > scores.TopTen[pos].Score)
                {
                    // Entries from pos downward shift one place and the tenth entry is dropped.
                    for (int i = 9; i > pos; i--)
                        scores.TopTen[i] = scores.TopTen[i - 1];

                    scores.TopTen[pos] = new PinballHiScore() { Score = score, PlayerName = playerName };
                    return pos + 1;
                }
            }

            return 0;
        }

        public void Clear()
        {
            // Rebuilds the same empty tables as the constructor; settings are left unchanged.
            gameTypeScores = new PinballGameTypeScores[(int)EGameType.OldSkool + 1];
            for (int i = 0; i < gameTypeScores.Length; i++)
            {
                gameTypeScores[i] = new PinballGameTypeScores();
                gameTypeScores[i].TopTen = new PinballHiScore[10];
                gameTypeScores[i].GameType = (EGameType)i;
            }
        }
    }
}
