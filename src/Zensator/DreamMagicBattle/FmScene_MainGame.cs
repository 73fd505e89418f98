/*
 * Runs one playable level at a time. Enabling the scene loads the level stored in FmNetDataCenter.
 * OpenLevel swaps in a freshly instantiated level prefab and hands it to the main game window.
 * PlayLevel and PauseLevel only change the shared game state. Stage and level numbers live in
 * FmNetDataCenter statics, so restarting and opening the next level read and write those statics.
 * The level object is a child of this scene and is destroyed when the scene is disabled.
 */
using DG.Tweening;
using Zensator.DreamMagicBattle;
using UnityEngine;

namespace Zensator.DreamMagicBattle
{
    public class FmScene_MainGame : JScene
    {
        public static FmScene_MainGame Instance;

        public FmRoot Root => FmRoot.Instance;
        public FmStageGameLevel GetGameLevel => _gameLevelRoot;

        [System.Serializable]
        public class NSetting
        {
            public FmWindow_MainGame Window_MainGame;
        }
        public NSetting Setting = new NSetting();

        private FmStageGameLevel _gameLevelRoot;

        //-----------------------------------------------------------------------
        public void Awake()
        {
            Instance = this;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // The state stays Pause until the tutorial window is dismissed or a popup resumes
            // play.
            FmNetDataCenter.GameState = eGameState.Pause;
            OpenLevel(FmNetDataCenter.Stage, FmNetDataCenter.GameLevel);
        }

        public override void OnDisable()
        {
            if(_gameLevelRoot != null)
            {
                Destroy(_gameLevelRoot.gameObject);
            }

            if (Setting.Window_MainGame)
            {
                Setting?.Window_MainGame?.gameObject?.SetActive(false);
            }
            base.OnDisable();
        }

        public void OpenLevel(int stage, int level)
        {
            FmNetDataCenter.Stage = stage;
            FmNetDataCenter.GameLevel = level;

            if (_gameLevelRoot != null)
            {
                Destroy(_gameLevelRoot.gameObject);
            }

            // Stage 1, level 3 gives 02. Levels/GameLevel01-03. The prefab must sit under a
            // Resources folder at that path; otherwise Load returns null and the Instantiate call
            // below throws.
            string pathToScene = $"02. Levels/GameLevel{stage:00}-{level:00}";
            var gameLevelPrefab = Resources.Load<GameObject>(pathToScene);

            _gameLevelRoot = Instantiate(gameLevelPrefab, Vector3.zero, Quaternion.identity, transform).GetComponent<FmStageGameLevel>();
            // The level's GameTime goes to FmNetDataCenter. The result popup later takes GameTime
            // minus GameTimer as the elapsed play time.
            FmNetDataCenter.InitGameLevel(_gameLevelRoot.GameSetting.GameTime);

            Setting.Window_MainGame.gameObject.SetActive(true);
            Setting.Window_MainGame.Initialize(_gameLevelRoot);
        }

        public void PlayLevel()
        {
            FmNetDataCenter.GameState = eGameState.Playing;
        }

        public void PauseLevel()
        {
            FmNetDataCenter.GameState = eGameState.Pause;
        }

        public void RestartLevel()
        {
            if (_gameLevelRoot != null)
            {
                Destroy(_gameLevelRoot.gameObject);
            }

            OpenLevel(FmNetDataCenter.Stage, FmNetDataCenter.GameLevel);         
        }

        public bool OpenNextLevel()
        {
            // The counter is raised before the check, so after the last level it stays one above
            // MaxLevelPerStage. With a maximum of 5, level 5 becomes 6, and the method returns
            // false without opening anything.
            FmNetDataCenter.GameLevel++;

            if (FmNetDataCenter.GameLevel > Root.GameSetting.MaxLevelPerStage)
            {
                Debug.Log("Last Level");
                return false;
            }
            else
            {
                OpenLevel(FmNetDataCenter.Stage, FmNetDataCenter.GameLevel);
            }
            return true;
        }
    }
}
