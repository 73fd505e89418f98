/*
 * Static store for the current game's score, timer, state, grade, level and stage, plus a user
 * object, all shared by every caller.
 */
using GameFramework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using UnityEngine;

namespace Zensator.DreamMagicBattle
{
    public enum eGameState
    {
        Pause,
        Playing,
        Result
    }

    public static class FmNetDataCenter
    {
        public static int Score = 0;
        public static float GameTimer = 0f;
        public static eGameState GameState;

        public static int Grade = 3;
        public static int GameLevel = 1;
        public static int Stage = 0;

        public static FmNetData_User User = new();
        public static void InitVirtualDatas()
        {

        }

        /// <summary>
        /// Resets the score to zero and sets the timer to gameTime; GameState, Grade, GameLevel and
        /// Stage keep their values.
        /// </summary>
        public static void InitGameLevel(float gameTime)
        {
            Score = 0;
            GameTimer = gameTime;
        }



    }
}
