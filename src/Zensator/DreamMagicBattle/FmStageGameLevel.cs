/*
 * Runs one round of the word-hunting stage. On wake it builds the shared level setup, gives every
 * enemy under the enemy root a random quest word for the current grade, and merges those words
 * into the checklist of items to find. Each frame, Update checks that checklist for a clear and,
 * failing that, counts down the shared game timer; either outcome pauses the game and opens the
 * result popup. Pickups reported through OnPickupItem raise found counts and refresh the main
 * window. The LevelStart event supplies the player actor and camera, which ClearPrefabs destroys
 * along with cached prefabs and stage objects when the component is disabled.
 */
using System.Collections.Generic;
using System.Linq;

using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

using UnityEngine;


namespace Zensator.DreamMagicBattle
{
    public class FmStageGameLevel : FmBaseObject, MMEventListener<CorgiEngineEvent>
    {
        [System.Serializable]
        public class NItemSetting
        {
            public string ItemName;
            public string ItemName_Korean;
            public string EnemyName;
            [System.NonSerialized]
            public int FoundItemCount;
            public int ItemCount = 1;
        }
        [System.Serializable]
        public class NGameSetting
        {
            public List<NItemSetting> ItemsToFind;
            public GameObject EnemyRoot;
            public float GameTime = 90.0f;
        };

        public NGameSetting GameSetting = new();
        public static FmStageGameLevel Instance;
        public List<GameObject> StageObj = new List<GameObject>();
        protected LevelManager _levelManager;

        protected Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        protected LevelManager MMLevelManager { get { return _levelManager; } }
        protected FmMainActor _mainActor;
        public FmMainActor MainActor { get { return _mainActor; } }
        protected CameraController _mainCamera;

        /// <summary>
        /// Instance is set first because ParseData falls back to Instance.transform to find the
        /// enemy root. Listening starts only after the data is parsed.
        /// </summary>
        public virtual void Awake()
        {
            Instance = this;

            GameObject levelCommon = Instantiate(Root.Manager.GameLevelCommonPrefab, transform);
            levelCommon.SetActive(true);
            _levelManager = levelCommon.transform.GetComponentInChildren<LevelManager>();

            ParseData();

            EventRegister.MMEventStartListening<CorgiEngineEvent>(this);
        }

        public void Start()
        {

        }

        public virtual void OnEnable()
        {
        }
        public virtual void OnDisable()
        {
            ClearPrefabs();
            StageObj.Clear();
            // 개체를  끄면 반듯이 EventStop를 해야 한다.
            EventRegister.MMEventStopListening<CorgiEngineEvent>(this);
        }

        public void ParseData()
        {
            if (null == GameSetting.EnemyRoot)
            {
                GameSetting.EnemyRoot = Instance.transform.Find("Level/Enemies").gameObject;
            }

            // A grade without quests leaves the enemies without words instead of redrawing forever.
            if (!FmDataInfoManager.GetDataInfos(eDataInfoType.QuestTable).Values.Any(m => ((FmDataInfo_QuestTable)m).Grade == FmNetDataCenter.Grade))
            {
                Debug.LogError("[FmStageGameLevel] No quest for grade " + FmNetDataCenter.Grade);
                return;
            }

            // One quest is drawn per enemy child, and words are merged by word and enemy name. If
            // two "Slime" enemies both draw "apple", one entry is kept with ItemCount 2, while a
            // "Bat" drawing "apple" gets its own entry starting at 1. Entries already in the list
            // from the inspector are merged the same way.
            for (int i = 0; i < GameSetting.EnemyRoot.transform.childCount; ++i)
            {
                int grade = FmNetDataCenter.Grade;
                FmDataInfo_QuestTable randomQuest = FmDataInfoManager.Instance.GetRandomQuestData();
                // Redraws until the quest's grade matches.
                while (grade != randomQuest.Grade)
                    randomQuest = FmDataInfoManager.Instance.GetRandomQuestData();

                // Each child under the enemy root is expected to carry an FmStageActor.
                FmStageActor enemy = GameSetting.EnemyRoot.transform.GetChild(i).GetComponent<FmStageActor>();
                enemy.Setting.DropItem = randomQuest.EnglishWord;
                enemy.Setting.KoreanWordSound = randomQuest.KoreaWord;

                bool isInsert = false;
                foreach (NItemSetting item in GameSetting.ItemsToFind)
                {
                    if (item.ItemName == randomQuest.EnglishWord && item.EnemyName == enemy.Setting.EnemyName && grade == randomQuest.Grade)
                    {
                        isInsert = true;
                        item.ItemCount++;
                        break;
                    }
                }

                if (!isInsert)
                {
                    NItemSetting item = new NItemSetting();
                    item.ItemName = randomQuest.EnglishWord;
                    item.ItemName_Korean = randomQuest.KoreaWord;
                    item.EnemyName = enemy.Setting.EnemyName;
                    GameSetting.ItemsToFind.Add(item);
                }
            }
        }

        public virtual void Update()
        {
            // Because of the && short-circuit, CheckGameOver, and with it the timer countdown,
            // only runs while the checklist is incomplete.
            bool bIsComplete = CheckGameClear();

            // 게임이 오버된걸까?
            if (!bIsComplete && CheckGameOver())
            {
                FmNetDataCenter.GameTimer = 0.0f;
                JEventHandler.ExecuteEvent(FmBase.OnPauseGame);
                // Playing => Over로 변경
                FmWindow_MainGame.Instance.OpenResultPopup();
            }

            // 완료된 클리어. 강제로 결과윈도우 표시
            // Playing => Over로 변경
            if (bIsComplete && FmNetDataCenter.GameState == eGameState.Playing)
            {                
                JEventHandler.ExecuteEvent(FmBase.OnPauseGame);
                FmWindow_MainGame.Instance.OpenResultPopup();
            }
        }
    
        /// <summary>
        /// Only LevelStart is handled. The first player becomes the main actor, and its camera is
        /// kept so ClearPrefabs can destroy it.
        /// </summary>
        public virtual void OnMMEvent(CorgiEngineEvent corgiEngineEvent)
        {
            if (corgiEngineEvent.EventType == CorgiEngineEventTypes.LevelStart)
            {
                Debug.Log("OnMMEvent:" + corgiEngineEvent.EventType.ToString());
                _mainActor = _levelManager.Players[0].GetComponent<FmMainActor>();
                _mainCamera = _mainActor.GetComponent<Character>().SceneCamera;
            }
        }
        /// <summary>
        /// All on an empty list is true, so a stage with nothing to find counts as cleared on the
        /// first Update.
        /// </summary>
        public virtual bool CheckGameClear()
        {
            return GameSetting.ItemsToFind.All(m => m.FoundItemCount >= m.ItemCount);
        }
        /// <summary>
        /// While Playing, subtracts the frame's delta from the shared GameTimer. For example, 0.01
        /// left minus a 0.016 frame gives -0.006 and reports game over. In other states the timer
        /// is untouched and false is returned.
        /// </summary>
        public virtual bool CheckGameOver()
        {
            if (FmNetDataCenter.GameState == eGameState.Playing)
            {
                FmNetDataCenter.GameTimer -= Time.deltaTime;

                if (FmNetDataCenter.GameTimer < 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void OnPickupItem(string itemName)
        {
            Debug.Log("[FmStageGameLevel] OnPickupItem:" + itemName);
            // The first entry with this word that still needs it is counted, so the same word
            // listed under several enemy names fills each entry. Unknown words are ignored.
            NItemSetting item = GameSetting.ItemsToFind.FirstOrDefault(m => m.ItemName.CompareTo(itemName) == 0 && m.FoundItemCount < m.ItemCount);
            if (null == item)
                return;
            // The count is raised before the window refresh, so the redrawn list shows the new
            // value.
            item.FoundItemCount++;
            FmWindow_MainGame.Instance.RefreshWindow();
        }

        /// <summary>
        /// Caches loaded prefabs by path. A lookup that yields null triggers Resources.Load and
        /// stores whatever it returns.
        /// </summary>
        public GameObject LoadPrefab(string resourcePath)
        {
            GameObject go = _prefabs.GetValue(resourcePath);
            if (null == go)
            {
                go = Resources.Load(resourcePath) as GameObject;
                _prefabs[resourcePath] = go;
            }
            return go;
        }
        public GameObject InstantiatePrefab(string resourcePath, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            // Returns null instead of instantiating when the path is empty or nothing loads, so
            // callers must check the result.
            if (resourcePath.IsEmpty())
            {
                return null;
            }
            GameObject go = LoadPrefab(resourcePath);
            if (null == go)
            {
                return null;
            }

            return Object.Instantiate(go, position, rotation, parent);
        }
        public void ClearPrefabs()
        {
            // The actor and camera are set by the LevelStart event, which may not have come yet.
            if (null != _mainCamera)
                Destroy(_mainCamera.gameObject);
            if (null != _mainActor)
                Destroy(_mainActor.gameObject);
            // Clearing checkpoints relies on Awake having found a LevelManager in the common
            // prefab.
            _levelManager.Checkpoints.Clear();
            _prefabs.Clear();
            // Entries already destroyed elsewhere compare equal to null under Unity's overloaded
            // check and are skipped.
            foreach (var item in StageObj)
            {
                if (null != item)
                {
                    Destroy(item);
                }
            }
            StageObj.Clear();
        }
    }

}
