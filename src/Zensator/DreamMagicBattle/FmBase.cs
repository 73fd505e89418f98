/*
 * Holds shared names for the lobby and in-game background music and the sound effects, a debug
 * flag, and three event name strings.
 */
namespace Zensator.DreamMagicBattle
{
    public class FmBase
    {
        public const string LobbyBGMName = "Casual Game Music 01";
        public const string InGameBGMName = "Casual Game Music 03";

        public const string AnswerSoundFileName = "Prize Wheel Spin 2 Reward";
        public const string ButtonClickSoundFileName = "ButtonClick";
        public const string ItemClickSoundFileName = "ItemClick";
        public const string ReverseBlockSoundFileName = "ReverseBlock";
        public const string WrongBlockSoundFileName = "WrongBlock";

        public const string ItemPick = "NFF-coin-04";

        public const bool IsDebug = true;

        /// <summary>
        /// These three are static fields rather than constants, so any code can reassign them at
        /// run time; each one currently holds its own name as its value.
        /// </summary>
        public static string OnPauseGame = "OnPauseGame";
        public static string OnResumeGame = "OnResumeGame";
        public static string OnChangeScore = "OnChangeScore";
    }
}
