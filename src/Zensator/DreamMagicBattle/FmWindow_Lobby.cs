/*
 * Drives the lobby window as a set of popups, at most one shown at a time. Awake files each popup
 * under its ePopupType slot, and OpenPopup activates the chosen slot and hides the rest. The click
 * handlers chain the screens login, grade, stage and level, then the main game scene. Choices are
 * written to the shared FmNetDataCenter fields Grade, Stage and GameLevel before the scene change.
 * A stage number read from the page URL lets the stage board be skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamMagicBattle
{
    public class FmWindow_Lobby : JWindow_base
    {
        public static FmWindow_Lobby    Instance;
        protected NPopupBase[] _popups;
        protected int _selectedStage;
        public NLoginPopup LoginPopup = new NLoginPopup();
        public NSignUpPopup SignUpPopup = new NSignUpPopup();
        public NGradePopup GradePopup = new NGradePopup();
        public NStagePopup StagePopup = new NStagePopup();
        public NLevelPopup LevelPopup = new NLevelPopup();
        public NChracterSelectPopup CharacterSelectPopup = new NChracterSelectPopup();
        public NRankPopup RankPopup = new NRankPopup();
        public NInfoPopup InfoPopup = new NInfoPopup();
        /// <summary>
        /// Values double as indexes into _popups, so their order must match the slots filled in
        /// Awake and Max must stay last.
        /// </summary>
        public enum ePopupType
        {
            Login = 0,
            SignUp,  
            Grade,      // 학년 선택
            Stage,          // 스테이지 선택
            Level,          // 레벨 선텍
            CharacterSelect,// 캐릭터 선택.
            Rank,        // 랭킹
            Info,        // 나의 정보

            Max,
        }        
        public void OnClick_SkipStage()
        {
            SkipStageSelect();
        }
        public override void Awake()
        {
            base.Awake();
            Instance = this;
            // Slots are indexed by ePopupType, and Max gives the array length.
            _popups = new NPopupBase[(int)ePopupType.Max];
            _popups[(int)ePopupType.Login] = LoginPopup;
            _popups[(int)ePopupType.SignUp] = SignUpPopup;
            _popups[(int)ePopupType.Grade] = GradePopup;
            _popups[(int)ePopupType.Stage] = StagePopup;
            _popups[(int)ePopupType.Level] = LevelPopup;
            _popups[(int)ePopupType.CharacterSelect] = CharacterSelectPopup;
            _popups[(int)ePopupType.Rank] = RankPopup;
            _popups[(int)ePopupType.Info] = InfoPopup;
        }
      
        /// <summary>
        /// Unity runs Awake before OnEnable, so the array is filled by the time every popup is
        /// hidden here.
        /// </summary>
        public override void OnEnable()
        {
            CloseAllPopup();
        }
        /// <summary>
        /// Every slot is visited: the one matching popupType is activated and all others are
        /// deactivated. This relies on each slot having been filled in Awake.
        /// </summary>
        public void OpenPopup(ePopupType popupType)
        {
            for (int i = 0; i < _popups.Length; i++)
            {
                _popups[i].Root.SetActive(i == (int)popupType);
            }
        } 
        /// <summary>
        /// Starts a login first when none is active, then parses the name. Enum.Parse is
        /// case-sensitive and throws ArgumentException for a name that is not an ePopupType member;
        /// for example, "Rank" opens the ranking popup.
        /// </summary>
        public void OpenPopup(string popupString)
        {
            if (!NetworkManager.isLogin)
            {
                NetworkManager.Login();
            }
            

            ePopupType popupType = (ePopupType)System.Enum.Parse(typeof(ePopupType), popupString);
            for (int i = 0; i < _popups.Length; i++)
            {
                _popups[i].Root.SetActive(i == (int)popupType);
            }
        }
        public void ClosePopup(ePopupType popupType)
        {
            _popups[(int)popupType].Root.SetActive(false);
        }
        public void CloseAllPopup()
        {
            foreach (var popup in _popups)
            {
                popup.Root?.SetActive(false);
            }
        }
 
        // 스테이지 보드선택 클릭.
        public void OnClick_StageSelection()
        {
            // A valid stage in the URL skips the stage board and goes straight to level selection;
            // otherwise the stage board opens.
            if ( InitStageUrl() )
            {
                OpenPopup(ePopupType.Level);
                return;
            }
            
            OpenPopup(ePopupType.Stage);
        }
        // 각파업 클로스
        public void OnClick_ClosePopup()
        {
            CloseAllPopup();
        }
        /// <summary>
        /// Backing out of level, info or rank returns to the stage board, and backing out of the
        /// stage board returns to login.
        /// </summary>
        public void OnClickLevel_Close()
        {
            OpenPopup(ePopupType.Stage);
        }
        public void OnClickStage_Close()
        {
            OnClickLogin_Open();
        }
        public void OnClickInfo_Close()
        {
            OpenPopup(ePopupType.Stage);
        }
        public void OnClickRank_Close()
        {
            OpenPopup(ePopupType.Stage);
        }

        // LoginPopup
        public void OnClickLogin_Open()
        {
            CloseAllPopup();
            OpenPopup(ePopupType.Login);
        }
        public void OnClickLogin_Close()
        {
            _popups[(int)ePopupType.Login].Root.SetActive(false);
        }
        // 학년 누르기
        public void OnClickGeust_GradeScrollDown()
        {
            GradePopup.GradeScroll.SetActive(true);
        }
        // 학년 창로려 누르기
        public void OnClickGeust_GradeScrollUp()
        {
            GradePopup.GradeScroll.SetActive(false);
        }

        // 학년 선택
        public void OnClickGeust_GradeSelect(string grade)
        {
            // Marks the chosen grade by enabling the first child of the entry whose text equals
            // the chosen label, and disabling it on every other entry.
            foreach (var go in GradePopup.Grades)
            {
                Text txt = go.GetComponent<Text>();
                go.transform.GetChild(0).gameObject.SetActive(grade == txt.text);
            }
            GradePopup.CurrentGrade.text = grade;
            // Only the first character is read, and its character code minus 48 ('0') gives the
            // digit, e.g. "3" gives 51 - 48 = 3. Grades are therefore single digits.
            FmNetDataCenter.Grade = (int)grade[0] - 48;
            GradePopup.GradeScroll.SetActive(false);
        }

        // 스테이지 선택.
        public void OnClickStage_Select(int stage)
        {
            FmNetDataCenter.Stage = stage;
            OpenPopup(ePopupType.Level);
        }
        // 레벨 선택
        public void OnClickLevel_Select(int level)
        {
            // The level is stored first. After the window manager's 1.0 fade, the callback loads
            // FmScene_MainGame and closes this window.
            FmNetDataCenter.GameLevel = level;
            Debug.Log(string.Format("GameLevel {0}-{1} is Open", FmNetDataCenter.Stage, FmNetDataCenter.GameLevel));
            JSingleton<JWindowManager>.Instance.FadeOut(() =>
            {
                JSceneManager.Instance.ChangeScene("FmScene_MainGame").WrapErrors();
                Close();

            }, 1.0f);

        }
        /// <summary>
        /// Works like OnClick_StageSelection, but leaves the current popup as it is when the URL
        /// holds no valid stage.
        /// </summary>
        public void SkipStageSelect()
        {
            if (InitStageUrl())
            {
                OpenPopup(ePopupType.Level);
                return;
            }
        }
        /// <summary>
        /// Loads the main game with whatever Stage and GameLevel were last stored, without setting
        /// them here.
        /// </summary>
        public void OnClick_CharacterSelect()
        {
            JSingleton<JWindowManager>.Instance.FadeOut(() =>
            {
                JSceneManager.Instance.ChangeScene("FmScene_MainGame").WrapErrors();
                Close();

            }, 1.0f);
        }
        // 나의 정보 
        public void OnClickInfo_Open()
        {
            OpenPopup(ePopupType.Info);
        }
        // 랭킹 보드 열기
        public void OnClickRank_Open()
        {
            OpenPopup(ePopupType.Rank);
        }
        // 게임 종료하기
        public void OnClick_Exit()
        {
            // The network manager is told first. Application.Quit has no effect inside the Unity
            // editor.
            NetworkManager.QuitGame(true);
            Application.Quit();
        }        

        /// <summary>
        /// Accepts only stages 1 to 6. A URL stage of 4 sets Stage to 4 and returns true, while 0
        /// or 7 returns false and leaves Stage unchanged.
        /// </summary>
        public bool InitStageUrl()
        {
            int url_stage = JUtil.GetStageInUrl();
            // 페이지 오픈시 Stage 값이 있으면 현재단계로 정보를 설정한다.
            if (0 < url_stage && 6 >= url_stage)
            {
                FmNetDataCenter.Stage = url_stage;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Root is the object that OpenPopup, ClosePopup and CloseAllPopup switch on and off;
        /// derived classes add the widgets each popup needs.
        /// </summary>
        [System.Serializable]
        public class NPopupBase
        {
            public GameObject Root;
        };
        [System.Serializable]
        public class NLoginPopup : NPopupBase
        {
            public InputField UserID;
            public InputField UserPassword;
        };
        [System.Serializable]
        public class NSignUpPopup : NPopupBase
        {
            public GameObject SingupPanel;
            public InputField UserID;
            public InputField NickName;
            public InputField Password;
            public InputField CheckPassword;
            public InputField EMail;
        }
        [System.Serializable]
        public class NGradePopup : NPopupBase
        {
            public GameObject GradeScroll;
            public Text CurrentGrade;
            public GameObject[] Grades;
        }
        [System.Serializable]
        public class NStagePopup : NPopupBase
        {
        }
        [System.Serializable]
        public class NLevelPopup : NPopupBase
        {
        }
        [System.Serializable]
        public class NChracterSelectPopup : NPopupBase
        {
        }

        [System.Serializable]
        public class NRankPopup : NPopupBase
        {
            public Transform ListViewRoot;
            public GameObject ListViewPrefab;            
        }
        [System.Serializable]
        public class NInfoPopup : NPopupBase
        {
            public string School;
            public string Grade;
            public string Name;
            public string Number;
            public string Teacher;

            public string HighScore;
            public string HighestDifficulty;
        }

    }
}
