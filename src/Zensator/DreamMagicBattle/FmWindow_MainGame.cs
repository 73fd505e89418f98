/*
 * Drives the in-game HUD and popups for the level that FmScene_MainGame opened. The scene calls
 * Initialize after each level load; it sizes the item list, fades in, pauses Corgi and shows the
 * tutorial, and dismissing the tutorial sets the game state to Playing. Update rewrites the level,
 * timer and score each frame, and opens the result popup once the HP text reaches zero. Popups
 * pause through both the Corgi GameManager and FmNetDataCenter.GameState. Scene changes run inside
 * the window manager's fade callbacks.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static MoreMountains.Tools.MMSingleton<MoreMountains.CorgiEngine.LevelManager>;
using static MoreMountains.Tools.MMSingleton<MoreMountains.CorgiEngine.SoundManager>;
using static MoreMountains.Tools.MMSingleton<MoreMountains.CorgiEngine.UIManager>;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Zensator.DreamMagicBattle
{
    public class FmWindow_MainGame : JWindow_base
    {
        public static FmWindow_MainGame Instance;

        public FmRoot Root => FmRoot.Instance;
        public FmStageGameLevel StageGameLevel => FmStageGameLevel.Instance;

        public GameObject VirtualJoystick;

        /// <summary>
        /// The last enemy hit; ShowHUD_GainScore positions its score counter from this actor and
        /// fills it from this actor's Score.
        /// </summary>
        FmStageActor _currentTarget { get; set; } = null;
        public FmStageActor CurrentTarget
        {
            get => _currentTarget;
            set => _currentTarget = value;
        }

        [System.Serializable]
        public class NTutorialWindow
        {
            public GameObject WindowRoot;
            public Text TutorialText;
            public bool IsTutorial = true;
        }
        public NTutorialWindow TutorialWindow = new NTutorialWindow();

        [System.Serializable]
        public class NItemWindow
        {
            public GameObject ScrollItemRoot;
            public GameObject
                ListItemPrefab;
            public Transform ListItemRoot;

            /// <summary>
            /// The height of one list row; the scroll area grows to at most 4 rows.
            /// </summary>
            internal float _defaultHeight = 135f;
            internal int _maxScrollHeightCount = 4;
        }
        public NItemWindow ItemWindow = new NItemWindow();

        [System.Serializable]
        public class NInformation
        {
            public Text Level;
            public Text Timer;
            public Text Score;
            public Text Hp;
        }
        public NInformation Information = new NInformation();

        [System.Serializable]
        public class NPopup_Retry
        {
            public GameObject Root;
        }
        public NPopup_Retry Popup_Retry = new NPopup_Retry();

        [System.Serializable]
        public class NPopup_Result
        {
            public GameObject Root;
            public Text Score;
            public Text Level;
        }
        public NPopup_Result Popup_Result = new NPopup_Result();

        [System.Serializable]
        public class NPopup_Help
        {
            public GameObject Root;
            public GameObject ImageAreaRoot;
            public GameObject TextAreaRoot;
            public Image[] Img_Help;
            public Text[] Text_Help;
            /// <summary>
            /// The current help page. It indexes both Img_Help and Text_Help, so Text_Help needs at
            /// least as many entries as Img_Help.
            /// </summary>
            public uint index;
        }
        public NPopup_Help Popup_Help = new NPopup_Help();


        //-----------------------------------------------------------------------
        public override void Awake()
        {
            base.Awake();

            Instance = this;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            VirtualJoystick.SetActive(true);
            RefreshWindow();
        }

        public void Initialize(FmStageGameLevel gameLevel)
        {
            float offset = 315f;
            // Sizes between 1 and 4 rows, counted from the children under ListItemRoot at this
            // moment, before RefreshWindow below rebuilds the list.
            int visibleRowCount = Mathf.Clamp(ItemWindow.ListItemRoot.childCount, 1, ItemWindow._maxScrollHeightCount);
            var rt = ItemWindow.ScrollItemRoot.GetComponent<RectTransform>();
            // The panel moves up half a row (67.5) for each row while it grows a full row (135).
            // With 6 items, 4 rows give y = 585 and height 540. With none, 1 row gives y = 382.5
            // and height 135.
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, (67.5f * visibleRowCount) + offset);
            rt.sizeDelta = new Vector2(rt.rect.width, ItemWindow._defaultHeight * visibleRowCount);
       
            // The Corgi pause and the tutorial come only when the fade-in finishes, while the game
            // state is set to Pause right away below.
            JSingleton<JWindowManager>.Instance.FadeIn(() =>
            {
                GameManager.Instance.Pause(MoreMountains.CorgiEngine.PauseMethods.NoPauseMenu);
                InitTutorialWindow();
            }, 1f);
            FmNetDataCenter.GameState = eGameState.Pause;
            RefreshWindow();
        }

        public void RefreshWindow()
        {
            reloadItemList();
        }

        public void InitTutorialWindow()
        {
            if (TutorialWindow.IsTutorial)
            {
                OnClick_OpenHelpPopup();
                // The flag is cleared here, so the help popup opens by itself only on the first
                // call. The tutorial window still shows every time.
                TutorialWindow.IsTutorial = false;
            }
            TutorialWindow.WindowRoot.SetActive(true);
        }

        public void Update()
        {
            updateBaseInformation();
        }

        public void updateBaseInformation()
        {
            Information.Level.text = $"{FmNetDataCenter.Stage}-{FmNetDataCenter.GameLevel}";

            // A GameTimer of 125 seconds shows as 2 : 05; the minutes have no padding and the
            // seconds always have two digits.
            int timerMinute = (int)(FmNetDataCenter.GameTimer / 60);
            int timerSecond = (int)(FmNetDataCenter.GameTimer % 60);

            Information.Timer.text = string.Format("{0:0} : {1:00}", timerMinute, timerSecond);

            Information.Score.text = $"{FmNetDataCenter.Score}";

            // This check runs every frame. After the first call, OpenResultPopup returns at once
            // because the state is Result.
            if (GetHpFromString() <= 0)
            {
                OpenResultPopup();
            }
        }

        // Hp string to Int
        public int GetHpFromString()
        {
            // Expects the HP text as current/max, so 3/5 gives 3. Text without a slash, or with
            // non-numbers, makes the array index or int.Parse throw, and here that would happen
            // inside Update.
            char separator = '/';
            string[] arr = Information.Hp.text.Split(separator);
            int currentHP = int.Parse(arr[0]);
            int maxHp = int.Parse(arr[1]);
            return currentHP;
        }

        public void ShowHUD_GainScore(bool isActive)
        {
            // Looks up a child named GainScore on this window; each kill reuses the same object.
            Transform hud = Instance.transform.Find("GainScore");
            if (!isActive)
            {
                hud.gameObject.SetActive(isActive);
                return;
            }
            hud.gameObject.SetActive(isActive);

            Vector3 offset = new Vector3(0, 3f, 0);
            Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, CurrentTarget.transform.position + offset);
            
            Vector3 worldPosition = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_currentTarget.gameObject.GetRectTransform(), screenPosition, Camera.main, out worldPosition);
            worldPosition.z = 0;
            // The HUD goes to the screen point 3 units above the target and is moved up one unit.
            // It then counts from 0 to the target's Score over 0.5 s, rises one more unit over 1 s
            // and hides itself.
            hud.transform.position = screenPosition;

            Text score = hud.GetComponent<Text>();
            int to = CurrentTarget.Score;
            int from = 0;
            score.text = "";
            hud.Translate(Vector3.up);
            score.DOCounter(from, to, 0.5f);
            hud.transform.DOMove(new Vector2(hud.transform.position.x, hud.transform.position.y+1),1).OnComplete(() =>
            {
                hud.gameObject.SetActive(false);
            });
        }

        public void OnClick_ToLobby()
        {
            Root.ChangeToLobby();
        }

        public void OnClick_Retry()
        {
            OnClickRetry_Retry();
        }

        private void reloadItemList()
        {
            ClearListItem(ItemWindow.ListItemRoot);

            // Adds one list row for each word to find in the current level. Each row is filled
            // from the same entry twice, once through each reload method.
            foreach (var it in FmStageGameLevel.Instance.GameSetting.ItemsToFind)
            {
                FmListItem_Item item = JWindow_base.AddListItem<FmListItem_Item>(ItemWindow.ListItemPrefab, ItemWindow.ListItemRoot, true);
                item.ReloadItemList(it);
                item.ReloadItemList_Korean(it); 
            }
        }


        public void CloseAllPopups()
        {
            Popup_Retry.Root.SetActive(false);
            Popup_Result.Root.SetActive(false);
            // Closing popups also unpauses Corgi. Callers that keep the game stopped, such as
            // OpenRetryPopup, pause again afterwards.
            GameManager.Instance.UnPause(MoreMountains.CorgiEngine.PauseMethods.NoPauseMenu);
        }

        public void OpenRetryPopup()
        {
            CloseAllPopups();
            Popup_Retry.Root.SetActive(true);

            FmNetDataCenter.GameState = eGameState.Pause;

            GameManager.Instance.Pause(MoreMountains.CorgiEngine.PauseMethods.NoPauseMenu);
        }

        public void OnClickRetry_Close()
        {
            CloseAllPopups();
            // Closing the retry popup resumes play by setting the state back to Playing.
            FmNetDataCenter.GameState = eGameState.Playing;
        }

        public void OnClickRetry_Retry()
        {
            CloseAllPopups();
            JSingleton<JWindowManager>.Instance.FadeOutIn(1, () =>
            {
                FmScene_MainGame.Instance.RestartLevel();
                Popup_Retry.Root.SetActive(false);
            });
        }

        public void OnClickRetry_Return()
        {
            CloseAllPopups();
            JSingleton<JWindowManager>.Instance.FadeOutIn(1, () =>
            {
                OnClick_ToLobby();
                // After the switch to the lobby, the lobby window selects the stage that was just
                // played.
                FmWindow_Lobby.Instance.OnClickStage_Select(FmNetDataCenter.Stage);
            });
        }

        public void OpenResultPopup()
        {
            // This guard makes the method run once per level: the server report of a clear, the
            // star record and the scheduled popup all happen only one time.
            if(FmNetDataCenter.GameState == eGameState.Result)
            {
                return;
            }
            bool isSuccess = FmStageGameLevel.Instance.CheckGameClear();
            // Only a cleared level is reported to the server.
            if (!NetworkManager.isGuestLogin && isSuccess)
            {
                NetworkManager.StageClear(FmNetDataCenter.Grade, FmNetDataCenter.Stage, FmNetDataCenter.GameLevel);
            }

            Transform root = Popup_Result.Root.transform;

            // Top-SuccessOrFail 
            root.Find("bg/Top/Success").gameObject.SetActive(isSuccess);
            root.Find("bg/Top/Fail").gameObject.SetActive(!isSuccess);
            // Mid-Score
            root.Find("bg/Mid/TextGroup/ScoreBox/Value_Score").GetComponent<Text>().text = FmNetDataCenter.Score.ToString();

            // Elapsed time is the level's GameTime minus the remaining GameTimer. For example, 120
            // minus 45 gives 75, shown as 1 : 15.
            int elapsedTimer = (int)(FmStageGameLevel.Instance.GameSetting.GameTime - FmNetDataCenter.GameTimer);

            // Mid-PlayTime

            int timerMinute = elapsedTimer / 60;
            int timerSecond = elapsedTimer % 60;

            root.Find("bg/Mid/TextGroup/Playtime/Value_Time").GetComponent<Text>().text = string.Format("{0:0} : {1:00}", timerMinute , timerSecond);

            // Mid-NowStage
            root.Find("bg/Mid/TextGroup/NowStage/Value_Stage").GetComponent<Text>().text = $"{FmNetDataCenter.Stage}-{FmNetDataCenter.GameLevel}";

            // Mid-Star
            if (isSuccess && !NetworkManager.isGuestLogin)
            {
                int starCount = StarDataManager.CheckStarCount(elapsedTimer);
                // The star record receives GameLevel minus 1 as the level, while StageClear above
                // receives GameLevel unchanged.
                StarDataManager.Instance.CheckNewRecord(FmNetDataCenter.Grade, FmNetDataCenter.Stage, FmNetDataCenter.GameLevel - 1, starCount);
            }

            // Set
            FmNetDataCenter.GameState = eGameState.Result; // ★ Retry 전에 stop할 수 있으니까

            // The popup appears, and Corgi pauses, only after a 2 s delay; until then only the
            // game state is Result.
            JScheduler.Instance.Schedule(2f, () =>
            {
                Popup_Result.Root.SetActive(true);
                GameManager.Instance.Pause(MoreMountains.CorgiEngine.PauseMethods.NoPauseMenu);
            });
        }

        public void OnClickResult_Close()
        {
            CloseAllPopups();
            Root.ChangeToLobby();
            Close();
        }

        public void OnClickResult_NextLevel()
        {
            CloseAllPopups();
            JSingleton<JWindowManager>.Instance.FadeOutIn(1, () =>
            {
                // False means the stage's last level was passed, so the player goes to the lobby's
                // stage popup instead.
                if (!FmScene_MainGame.Instance.OpenNextLevel())
                {
                    OnClick_ToLobby();
                    FmWindow_Lobby.Instance.OpenPopup(FmWindow_Lobby.ePopupType.Stage);
                }
            });
            // This runs at once, before the fade callback, so the result popup hides as the fade
            // starts.
            Popup_Result.Root.SetActive(false);
        }

        public void OnClickResult_Return()
        {
            CloseAllPopups();
            JSingleton<JWindowManager>.Instance.FadeOutIn(1, () =>
            {
                OnClick_ToLobby();
                FmWindow_Lobby.Instance.OnClickStage_Select(FmNetDataCenter.Stage);
            });
        }

        public void OnClick_TutorialPopup()
        {
            TutorialWindow.WindowRoot.SetActive(false);
            GameManager.Instance.UnPause(MoreMountains.CorgiEngine.PauseMethods.NoPauseMenu);
            // Dismissing the tutorial is what starts play after Initialize.
            FmNetDataCenter.GameState = eGameState.Playing;
        }

        public void OnClick_OpenHelpPopup()
        {
            // This pair of methods pauses and unpauses only Corgi. OpenHelpPopup and
            // CloseHelpPopup below change only FmNetDataCenter.GameState, through the scene.
            GameManager.Instance.Pause(MoreMountains.CorgiEngine.PauseMethods.NoPauseMenu);
            Popup_Help.Root.SetActive(true);
            Popup_Help.index = 0;
            InactiveAll();
            ActivePage();
        }

        public void OnClick_CloseHelpPopup()
        {
            GameManager.Instance.UnPause(MoreMountains.CorgiEngine.PauseMethods.NoPauseMenu);
            Popup_Help.Root.SetActive(false);
            Popup_Help.index = 0;
            InactiveAll();
        }

        public void OpenHelpPopup()
        {
            FmScene_MainGame.Instance.PauseLevel();
            Popup_Help.Root.SetActive(true);
            Popup_Help.index = 0;
            InactiveAll();
            ActivePage();
        }
        public void OnClickHelp_PopupOpen()
        {
            OpenHelpPopup();
        }
        public void CloseHelpPopup()
        {
            FmScene_MainGame.Instance.PlayLevel();
            Popup_Help.Root.SetActive(false);
            Popup_Help.index = 0;
            InactiveAll();
        }
        public void OnClickHelp_PopupClose()
        {
            CloseHelpPopup();
        }
        public void PreviousPage()
        {
            // On the first page, going back does nothing.
            if (0 >= Popup_Help.index)
            {
                Popup_Help.index = 0;
                return;
            }
            Popup_Help.index--;
            InactiveAll();
            ActivePage();
        }
        public void OnClickHelp_PreviousPage()
        {
            PreviousPage();
        }
        public void NextPage()
        {
            // On the last page, the next button closes the help popup. With 3 images the index
            // runs 0, 1, 2, and the next click at 2 closes the popup, which also unpauses Corgi.
            if ((Popup_Help.Img_Help.Length - 1) <= Popup_Help.index)
            {
                OnClick_CloseHelpPopup();
                return;
            }
            Popup_Help.index++;
            InactiveAll();
            ActivePage();
        }
        public void OnClickHelp_NextPage()
        {
            NextPage();
        }
        public void InactiveAll()
        {
            foreach (var img in Popup_Help.Img_Help)
            {
                img.gameObject.SetActive(false);
            }
            foreach (var text in Popup_Help.Text_Help)
            {
                text.gameObject.SetActive(false);
            }
        }
        public void ActivePage()
        {
            Popup_Help.Img_Help[Popup_Help.index].gameObject.SetActive(true);
            Popup_Help.Text_Help[Popup_Help.index].gameObject.SetActive(true);
        }
        public void OnClick_Jump()
        {
            InputManager.Instance.JumpButtonDown();

        }
        public void OnClick_Attack()
        {
            // Attack input is ignored while the player is jumping; only the state of the first
            // entry in Players is checked.
            if (LevelManager.Instance.Players[0].MovementState.CurrentState == CharacterStates.MovementStates.Jumping)
            {
                return;
            }

            InputManager.Instance.ShootButtonDown();
            
        }
    }
}
