/*
 * Starts the game as a singleton. Awake publishes the instance, sets the GUI prefab path, calls
 * FmNetDataCenter.InitVirtualDatas, hides the shared level prefab and passes the JSON asset to
 * FmDataInfoManager.LoadAll. Start then switches to the configured start scene. Unity runs every
 * Awake before any Start, so the data is loaded before the first scene change. Other scripts reach
 * the lobby scene, the main game scene and the main game window through the shortcut properties.
 */
using UnityEngine;

namespace Zensator.DreamMagicBattle
{
    public class FmRoot : MonoBehaviour
    {
        [System.Serializable]
        public class NManager
        {
            public JSceneManager SceneManager;
            public JSoundManager SoundManager;
            public FmScene_Lobby Scene_Lobby;
            public FmScene_MainGame Scene_MainGame;
            public FmWindow_MainGame Window_MainGame;
            public GameObject GameLevelCommonPrefab;
        }
        public NManager Manager = new NManager();

        [System.Serializable]
        public class NGameSetting
        {
            public TextAsset JsonFile;
            // 소리 on/off
            public bool Sound = true;
            public int StartStage = 1;
            public float GameSpeed = 1f;
            public int MaxLevelPerStage = 5;
            public string StartScene = "FmScene_Lobby";
        }
        public NGameSetting GameSetting = new NGameSetting();

        public static FmRoot Instance;

        public FmScene_Lobby Scene_Lobby => Manager.Scene_Lobby;
        public FmScene_MainGame Scene_MainGame => Manager.Scene_MainGame;
        public FmWindow_MainGame Window_MainGame => Manager.Window_MainGame;

        //-----------------------------------------------------------------------
        public void Awake()
        {
            Instance = this;
            JWindow_base.GuiPath = "Assets/Data/02. Gui/Prefabs/";
            FmNetDataCenter.InitVirtualDatas();

            Manager.GameLevelCommonPrefab.SetActive(false); // ★ 전부 없어도 게임이 실행될 수 있음

            FmDataInfoManager.LoadAll(GameSetting.JsonFile);
        }

        public void Start()
        {
            changeStartScene();
        }
        private void changeStartScene()
        {
            // The scene name comes from the inspector and defaults to FmScene_Lobby, the same
            // scene that ChangeToLobby opens.
            Manager.SceneManager.ChangeScene(GameSetting.StartScene).WrapErrors();
        }

        public void ChangeToLobby()
        {
            Manager.SceneManager.ChangeScene("FmScene_Lobby").WrapErrors();
        }
    }
}
