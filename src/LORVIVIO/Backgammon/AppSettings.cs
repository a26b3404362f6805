using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.Backgammon.GameLogic.Players;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The player's settings, match choices and statistics, kept across runs by Main.SaveSettings;
    /// only [DataMember] properties are written.
    /// </summary>
    [DataContract]
    public class AppSettings
    {
        /// <summary>
        /// The match lengths offered on the setup screen, in the order of its round buttons.
        /// </summary>
        public static int[] RoundOptions { get; } = { 1, 3, 5, 7, 9, 11 };

        public AppSettings()
        {
            Player1Name = "Player 1";
            Player2Name = "Player 2";
            Player2Piece = 1;
            ScoreToPlayTo = RoundOptions[0];
            PlayerCount = 1;
            DoublingCube = true;
            CrawfordRule = true;
            SoundOn = true;
            PendingMoves = new List<MoveState>();
            PreviousDice = new List<int>();
        }

        [DataMember]
        public string Player1Name { get; set; }

        [DataMember]
        public string Player2Name { get; set; }

        [DataMember]
        public long Player1Avatar { get; set; }

        [DataMember]
        public long Player2Avatar { get; set; }

        /// <summary>
        /// Checker theme of each player, 0 to 11.
        /// </summary>
        [DataMember]
        public int Player1Piece { get; set; }

        [DataMember]
        public int Player2Piece { get; set; }

        /// <summary>
        /// Board background, 0 to 7.
        /// </summary>
        [DataMember]
        public int Background { get; set; }

        [DataMember]
        public bool SoundOn { get; set; }

        [DataMember]
        public int ScoreToPlayTo { get; set; }

        [DataMember]
        public AIDifficulty Difficulty { get; set; }

        [DataMember]
        public int PlayerCount { get; set; }

        [DataMember]
        public bool DoublingCube { get; set; }

        [DataMember]
        public bool CrawfordRule { get; set; }

        [DataMember]
        public int GamesPlayed { get; set; }

        [DataMember]
        public int GamesWins { get; set; }

        [DataMember]
        public int RoundsPlayed { get; set; }

        [DataMember]
        public int RoundsWins { get; set; }

        [DataMember]
        public int Doubles { get; set; }

        [DataMember]
        public int Gammons { get; set; }

        [DataMember]
        public int Backgammons { get; set; }

        /// <summary>
        /// The match left with the back button, for the main menu's Resume; null when there is none.
        /// </summary>
        [DataMember]
        public SavedGameState SavedGame { get; set; }

        [DataMember]
        public List<MoveState> PendingMoves { get; set; }

        [DataMember]
        public bool Rolling { get; set; }

        [DataMember]
        public List<int> PreviousDice { get; set; }

        public bool PlayingTutorial { get; set; }

        /// <summary>
        /// The settings saved at that path, or the defaults when there are none yet.
        /// </summary>
        public static AppSettings Load(string path)
        {
            if (!File.Exists(path))
            {
                return new AppSettings();
            }
            using (var stream = File.OpenRead(path))
            {
                return (AppSettings)new DataContractSerializer(typeof(AppSettings)).ReadObject(stream);
            }
        }

        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                new DataContractSerializer(typeof(AppSettings)).WriteObject(stream, this);
            }
        }
    }
}
