// One short test for each of the game's jobs, through the joined game as the host builds it.
using System;
using System.Linq;
using System.Reflection;
using DreamMagicBattle.Host;
using MoreMountains.CorgiEngine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DreamMagicBattle;
using Object = UnityEngine.Object;

namespace DreamMagicBattle.Tests
{
    /// <summary>
    /// Every test starts the game through Play, either at the splash scene or at the lobby, drives
    /// it with Play.Click strings of the form "Type.Method" plus an optional argument, advances
    /// simulated time with Play.Frames, and then checks scene objects and the static game state.
    /// </summary>
    public class GameJobTests
    {
        /// <summary>
        /// A private static field of Environment, reached by reflection, that Splash overwrites so
        /// the splash scene reads the arguments the test chooses instead of the process's own.
        /// </summary>
        static readonly FieldInfo CommandLine = typeof(Environment).GetField("s_commandLineArgs", BindingFlags.Static | BindingFlags.NonPublic);

        /// <summary>
        /// The splash scene started with these command-line arguments, up to its first frame.
        /// </summary>
        static PopupManager Splash(params string[] args)
        {
            // Boot runs before the arguments are swapped, so it sees the process's real arguments.
            Play.Boot();
            // The old value is kept so the finally block can put it back even if loading or
            // stepping throws; later tests then see unchanged arguments.
            var saved = CommandLine.GetValue(null);
            // A program-name entry goes first and the given args follow it, so Splash("--server",
            // "x") yields three entries and Splash() yields one.
            CommandLine.SetValue(null, new[] { "DreamMagicBattle.Host" }.Concat(args).ToArray());
            try
            {
                SceneManager.LoadScene(GameHost.SplashScene);
                // One Play.Step lets the splash scene run its first frame while the swapped
                // arguments are still in place.
                Play.Frames(Play.Step);
            }
            finally
            {
                CommandLine.SetValue(null, saved);
            }
            return Play.Find<PopupManager>();
        }

        /// <summary>
        /// The path is relative to parent's transform and may use slashes; if nothing is found,
        /// Find returns null and reading gameObject throws, so the test fails at that lookup.
        /// </summary>
        static GameObject Child(Component parent, string path)
        {
            return parent.transform.Find(path).gameObject;
        }

        [Fact]
        public void Splash_FadesInHoldsFadesOut_ThenLoadsTheGameScene()
        {
            Splash("dreammagicbattle://open?uuid=a");
            // The fades are read from the CanvasGroup alpha, and the times below add up: 0.5 s is
            // mid fade-in, 1.5 s is fully shown, 2.5 s is mid fade-out, and at 3.5 s the splash is
            // gone.
            var group = Play.Find<FadeInOutManager>().GetComponent<CanvasGroup>();
            Play.Frames(0.5f);
            Assert.InRange(group.alpha, 0.3f, 0.7f);
            Play.Frames(1f);
            Assert.Equal(1f, group.alpha);
            Play.Frames(1f);
            Assert.InRange(group.alpha, 0.3f, 0.7f);
            Play.Frames(1f);
            // Once the fade has finished, the splash manager is destroyed and the game scene's
            // FmRoot exists, while a PopupManager can still be found.
            Assert.Null(Play.Find<FadeInOutManager>());
            Assert.NotNull(Play.Find<FmRoot>());
            Assert.NotNull(Play.Find<PopupManager>());
        }

        [Fact]
        public void DeepLink_SetsTheUuid_WithoutOneTheLoginPopupQuits()
        {
            // A deep-link argument sets the uuid from its query and the login popup stays hidden;
            // the extra --server pair does not prevent this.
            var popup = Splash("--server", "x", "dreammagicbattle://open?uuid=someone");
            Assert.Equal("someone", NetworkManager.uuid);
            Assert.False(Child(popup, "PopupBox").activeSelf);

            // With no arguments the login popup opens, and confirming it asks the engine to quit
            // rather than going on.
            popup = Splash();
            Assert.True(Child(popup, "PopupBox").activeSelf);
            Assert.StartsWith("로그인이 필요한 서비스입니다", Child(popup, "PopupBox/Message").GetComponent<Text>().text);
            Play.Click("PopupManager.ConfirmButton");
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void Popup_ShowsItsMessage_RunsCallbacks_IgnoresASecondOpen_AndCloses()
        {
            var popup = Splash("dreammagicbattle://open?uuid=a");
            int confirmed = 0, cancelled = 0;
            popup.PopupOpen(true, "hello", () => confirmed++, () => cancelled++);
            // A second open while the box is showing is ignored: the message stays "hello", and
            // its callback, which adds 10, never runs, so confirmed ends at 1, not 11.
            popup.PopupOpen(false, "second", () => confirmed += 10);
            Assert.Equal("hello", Child(popup, "PopupBox/Message").GetComponent<Text>().text);
            Assert.True(Child(popup, "PopupBox/CancelButton").activeSelf);
            Play.Click("PopupManager.ConfirmButton");
            Play.Click("PopupManager.CancelButton");
            Assert.Equal((1, 1), (confirmed, cancelled));

            Play.Click("PopupManager.ClosePopup");
            Assert.False(Child(popup, "PopupBox").activeSelf);
            // When an open has no callbacks the cancel button is hidden, and confirm runs nothing,
            // not even the earlier confirm lambda, so confirmed stays at 1.
            popup.PopupOpen(false, "no callbacks");
            Assert.False(Child(popup, "PopupBox/CancelButton").activeSelf);
            Play.Click("PopupManager.ConfirmButton");
            Assert.Equal(1, confirmed);
        }

        [Fact]
        public void LogInPanel_IsTheLobbysLoginPopup_ClearsOnOpen_ShowsErrors_TogglesPassword_Exits()
        {
            // Play.Game builds the whole game up to the lobby.
            Play.Game();
            var login = FmWindow_Lobby.Instance.LoginPopup;
            var panel = login.Root.GetComponent<LogInPanel>();
            Assert.False(panel.gameObject.activeSelf);
            // The lobby's login popup and the LogInPanel share one password InputField, so text
            // typed through the panel shows up in login.UserPassword.
            Assert.Same(panel.passwordInput, login.UserPassword);
            // The ID field is given text before the popup opens, to show that opening clears it.
            login.UserID.text = "old";
            Play.Click("FmWindow_Lobby.OnClickLogin_Open");
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("", panel.idInput.text);

            // The click's argument becomes the error message shown in Error/ErrorText.
            Play.Click("LogInPanel.ErrorPopup wrong id");
            Assert.True(Child(panel, "Error").activeSelf);
            Assert.Equal("wrong id", Child(panel, "Error/ErrorText").GetComponent<Text>().text);

            // With the content type set to Password by hand, the first ViewPassWord(false) leaves
            // it as Password and the second switches it to Standard, so the result depends on more
            // than the argument; ViewPassWord(true) then sets Password again.
            panel.passwordInput.contentType = InputField.ContentType.Password;
            Play.Click("LogInPanel.ViewPassWord false");
            Assert.Equal(InputField.ContentType.Password, panel.passwordInput.contentType);
            Play.Click("LogInPanel.passwordInput secret12!");
            Assert.Equal("secret12!", login.UserPassword.text);
            Play.Click("LogInPanel.ViewPassWord false");
            Assert.Equal(InputField.ContentType.Standard, panel.passwordInput.contentType);
            panel.ViewPassWord(true);
            Assert.Equal(InputField.ContentType.Password, panel.passwordInput.contentType);

            // The flags allow digits but not spaces, special characters or Hangul; "pupil01" has 7
            // characters, which is within 4..20, so it passes.
            Assert.True(panel.CheckString(true, false, false, false, "pupil01", 4, 20));
            // Quitting is observed through EngineLoop.QuitRequested, so the test process keeps
            // running.
            Play.Click("LogInPanel.GameExit");
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void Boot_LoadsTheQuestTable_HidesTheCommonLevel_AndSwitchesInTheLobby()
        {
            Play.Game();
            // The count of 48 comes from the quest data loaded at boot; changing that data changes
            // this number.
            Assert.Equal(48, FmDataInfoManager.GetDataInfoCount(eDataInfoType.QuestTable));
            Assert.False(FmRoot.Instance.Manager.GameLevelCommonPrefab.activeSelf);
            Assert.Same(FmRoot.Instance.Scene_Lobby, JScene.Current);
            Assert.True(FmWindow_Lobby.Instance.gameObject.activeInHierarchy);
            Assert.False(FmRoot.Instance.Scene_MainGame.gameObject.activeSelf);
            // The fade overlay must be clear and must not block raycasts, or the lobby's buttons
            // would not receive clicks.
            var fade = Play.Find<Canvas>().transform.Find("Fade").GetComponent<CanvasGroup>();
            Assert.Equal((0f, false), (fade.alpha, fade.blocksRaycasts));
        }

        [Fact]
        public void Lobby_LogsInByPopupName_ChoosesGradeStageAndLevel_AndFadesToTheGame()
        {
            Play.Game();
            var lobby = FmWindow_Lobby.Instance;
            // Asking for the Grade popup while logged out logs in first; the test waits for the
            // asynchronous login, after which the grade popup, not the login popup, is open.
            Play.Click("FmWindow_Lobby.OpenPopup Grade");
            Play.Until(() => NetworkManager.isLogin);
            Assert.Equal("tester", FmNetDataCenter.User.UserId);
            Assert.True(lobby.GradePopup.Root.activeSelf);
            Assert.False(lobby.LoginPopup.Root.activeSelf);

            Play.Click("FmWindow_Lobby.OnClickGeust_GradeScrollDown");
            Play.Click("FmWindow_Lobby.OnClickGeust_GradeSelect 4");
            Assert.Equal(4, FmNetDataCenter.Grade);
            Assert.Equal("4", lobby.GradePopup.CurrentGrade.text);
            // Only the fourth of the six grade markers is on after grade 4 is selected, and the
            // grade scroll list has closed.
            Assert.Equal(new[] { false, false, false, true, false, false }, lobby.GradePopup.Grades.Select(g => g.transform.GetChild(0).gameObject.activeSelf));
            Assert.False(lobby.GradePopup.GradeScroll.activeSelf);

            // With no stage in the page URL, the first click opens the stage board; with a page
            // URL whose query has stage=3, the second click goes straight to the level board with
            // Stage 3.
            Play.Click("FmWindow_Lobby.OnClick_StageSelection");
            Assert.True(lobby.StagePopup.Root.activeSelf);
            Application.absoluteURL = "https://school.example/game?stage=3";
            Play.Click("FmWindow_Lobby.OnClick_StageSelection");
            Assert.True(lobby.LevelPopup.Root.activeSelf);
            Assert.False(lobby.StagePopup.Root.activeSelf);
            Assert.Equal(3, FmNetDataCenter.Stage);

            Play.Click("FmWindow_Lobby.OnClickRank_Open");
            Play.Click("FmWindow_Lobby.OnClickInfo_Open");
            // After Rank and then Info are opened, Info is the only one of the eight lobby popups
            // still active, so opening one closes the others.
            Assert.Equal(new[] { lobby.InfoPopup.Root }, new FmWindow_Lobby.NPopupBase[] { lobby.LoginPopup, lobby.SignUpPopup, lobby.GradePopup, lobby.StagePopup, lobby.LevelPopup, lobby.CharacterSelectPopup, lobby.RankPopup, lobby.InfoPopup }.Select(p => p.Root).Where(r => r.activeSelf));

            // Level 2 of stage 3 is loaded after a fade of about 1.2 s; its prefab is named with a
            // two-digit stage and a two-digit level, as in "GameLevel03-02", and the lobby is
            // hidden.
            Play.Click("FmWindow_Lobby.OnClickLevel_Select 2");
            Play.Frames(1.2f);
            Assert.Same(FmRoot.Instance.Scene_MainGame, JScene.Current);
            Assert.Equal("GameLevel03-02(Clone)", FmStageGameLevel.Instance.name);
            Assert.False(lobby.gameObject.activeSelf);
        }

        [Fact]
        public void Lobby_Exit_TellsTheServer_ThenQuits()
        {
            Play.Game();
            NetworkManager.uuid = "leaving";
            Play.Click("FmWindow_Lobby.OnClick_Exit");
            // Server.Shared records each request path with its status, so this shows the quit
            // report with the uuid went out before the quit flag was set.
            Assert.True(Server.Shared.Saw("/api/quit?uuid=leaving 200"));
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void LevelStart_GivesEachEnemyAWordOfTheGrade_ListsTheWords_AndWaitsForTheTutorial()
        {
            // OpenLevel stops before play begins, with the help and tutorial still up.
            var level = Play.OpenLevel(grade: 2, stage: 1, level: 1);
            Assert.Equal("GameLevel01-01(Clone)", level.name);
            var grade2 = FmDataInfoManager.GetDataInfos(eDataInfoType.QuestTable).Values.Cast<FmDataInfo_QuestTable>().Where(q => q.Grade == 2).ToList();
            var enemies = level.GetComponentsInChildren<FmStageActor>();
            Assert.Equal(GameHost.EnemiesPerLevel, enemies.Length);
            // Each enemy's DropItem and KoreanWordSound come from one grade-2 quest row.
            Assert.All(enemies, e => Assert.Contains(grade2, q => q.EnglishWord == e.Setting.DropItem && q.KoreaWord == e.Setting.KoreanWordSound));

            var items = level.GameSetting.ItemsToFind;
            // The item counts add up to the number of enemies, so each enemy accounts for one item
            // to find.
            Assert.Equal(enemies.Length, items.Sum(i => i.ItemCount));
            var window = FmWindow_MainGame.Instance;
            var rows = JWindow_base.GetListItems<FmListItem_Item>(window.ItemWindow.ListItemRoot).ToList();
            Assert.Equal(items.Select(i => i.ItemName), rows.Select(r => r.Setting.Word.text));
            Assert.Equal(items.Select(i => $"0/{i.ItemCount}"), rows.Select(r => r.Setting.Count.text));
            // All rows use the icon sprite named after the first enemy's EnemyName.
            Assert.All(rows, r => Assert.Equal(enemies[0].Setting.EnemyName, r.Setting.Icon.sprite.name));

            Assert.Equal("1-1", window.Information.Level.text);
            // The timer starts at 90 s; after 1.1 s of play it shows "1 : 28", not "1 : 29", so
            // remaining seconds are truncated rather than rounded.
            Assert.Equal("1 : 30", window.Information.Timer.text);
            Assert.Equal(0f, Play.Find<Canvas>().transform.Find("Fade").GetComponent<CanvasGroup>().alpha);
            Assert.True(window.Popup_Help.Root.activeSelf);
            Assert.True(window.TutorialWindow.WindowRoot.activeSelf);
            // The game stays in Pause until the help is closed and the tutorial is clicked away.
            Assert.Equal(eGameState.Pause, FmNetDataCenter.GameState);

            Play.Click("FmWindow_MainGame.OnClick_CloseHelpPopup");
            Play.Click("FmWindow_MainGame.OnClick_TutorialPopup");
            Assert.Equal(eGameState.Playing, FmNetDataCenter.GameState);
            Play.Frames(1.1f);
            Assert.Equal("1 : 28", window.Information.Timer.text);
        }

        [Fact]
        public void Fight_AHitSoundsAndShowsTheWord_ADeathScoresAndDropsIt_APickupCountsIt()
        {
            var level = Play.PlayLevel();
            // The target is the enemy with the lowest x position.
            var target = level.GetComponentsInChildren<FmStageActor>().OrderBy(e => e.transform.position.x).First();
            string word = target.Setting.DropItem;
            var audio = FmRoot.Instance.Manager.SoundManager.GetComponent<AudioSource>();

            Play.Click("FmWindow_MainGame.OnClick_Attack");
            // The first hit plays the hit sound at once and shows the word in a TextMeshPro within
            // a stage object; 0.6 s later the clip changes to the Korean word sound.
            Assert.Equal(GameHost.HitSound, audio.clip.name);
            Assert.Contains(level.StageObj, o => o != null && o.GetComponentInChildren<TextMeshPro>().text == word);
            Play.Frames(0.6f);
            Assert.Equal(target.Setting.KoreanWordSound, audio.clip.name);

            // The second hit kills the enemy, adds 100 to the score, shows the GainScore HUD and
            // drops one item carrying the word.
            Play.Click("FmWindow_MainGame.OnClick_Attack");
            Assert.Equal(100, FmNetDataCenter.Score);
            Assert.True(FmWindow_MainGame.Instance.transform.Find("GainScore").gameObject.activeSelf);
            FmWindow_MainGame.Instance.ShowHUD_GainScore(false);
            Assert.False(FmWindow_MainGame.Instance.transform.Find("GainScore").gameObject.activeSelf);
            var drop = Object.FindObjectsOfType<FmStageItem>().Single();
            Assert.Equal(word, drop.Setting.ItemText.text);
            // Unity's overloaded == reports a destroyed object as null, which is why this uses
            // Assert.True(target == null) and not Assert.Null.
            Assert.True(target == null);

            // The drop is collected within 0.6 s without any input; that counts one found item and
            // updates the row to "1/n".
            Play.Frames(0.6f);
            Assert.True(drop == null);
            var item = level.GameSetting.ItemsToFind.First(i => i.ItemName == word);
            Assert.Equal(1, item.FoundItemCount);
            var row = JWindow_base.GetListItems<FmListItem_Item>(FmWindow_MainGame.Instance.ItemWindow.ListItemRoot).First(r => r.Setting.Word.text == word);
            Assert.Equal($"1/{item.ItemCount}", row.Setting.Count.text);
        }

        [Fact]
        public void RoundEnd_ClearShowsTheResult_ReportsIt_RecordsStars_AndOpensTheNextLevel()
        {
            var level = Play.PlayLevel(grade: 2, stage: 1, level: 1);
            // The result popup does not open on the clear itself; it appears within the next 2 s.
            Play.ClearLevel();
            var window = FmWindow_MainGame.Instance;
            var result = window.Popup_Result.Root;
            Assert.False(result.activeSelf);
            Play.Frames(2f);
            Assert.True(result.activeSelf);
            Assert.True(Child(result.transform, "bg/Top/Success").activeSelf);
            Assert.False(Child(result.transform, "bg/Top/Fail").activeSelf);
            Assert.Equal("300", Child(result.transform, "bg/Mid/TextGroup/ScoreBox/Value_Score").GetComponent<Text>().text);
            Assert.Equal("1-1", Child(result.transform, "bg/Mid/TextGroup/NowStage/Value_Stage").GetComponent<Text>().text);
            // A play time under ten seconds is shown as "0 : 0" followed by one digit.
            Assert.Matches(@"^0 : 0\d$", Child(result.transform, "bg/Mid/TextGroup/Playtime/Value_Time").GetComponent<Text>().text);
            Play.Until(() => Server.Shared.Saw("/api/stageclear?uuid=tester,grade=2,stage=1,level=1 200"));
            // Three stars are now on record for grade 2, stage 1 and third argument 0 (the test
            // played level 1), so another three-star result is not a new record.
            Assert.False(StarDataManager.Instance.CheckNewRecord(2, 1, 0, 3));

            Play.Click("FmWindow_MainGame.OnClickResult_NextLevel");
            Play.Frames(1.2f);
            // Next Level loads level 2 of the same stage after a fade of about 1.2 s and hides the
            // result popup.
            Assert.Equal("GameLevel01-02(Clone)", FmStageGameLevel.Instance.name);
            Assert.False(result.activeSelf);
        }

        [Fact]
        public void HelpPages_PageForwardAndBack_CloseAtTheEnd_ThenTheTutorialStartsPlay()
        {
            Play.OpenLevel();
            var window = FmWindow_MainGame.Instance;
            var help = window.Popup_Help;
            // The current page is the index of the first active help image, or -1 if none is
            // active.
            Func<int> page = () => Array.FindIndex(help.Img_Help, i => i.gameObject.activeSelf);
            Assert.Equal(0, page());
            Play.Click("FmWindow_MainGame.OnClickHelp_NextPage");
            Assert.Equal(1, page());
            Assert.True(help.Text_Help[1].gameObject.activeSelf);
            Play.Click("FmWindow_MainGame.OnClickHelp_PreviousPage");
            // Previous on page 0 stays on page 0, so two clicks from page 1 end at 0 and the popup
            // stays open.
            Play.Click("FmWindow_MainGame.OnClickHelp_PreviousPage");
            Assert.Equal(0, page());
            Assert.True(help.Root.activeSelf);
            Play.Click("FmWindow_MainGame.OnClickHelp_NextPage");
            Play.Click("FmWindow_MainGame.OnClickHelp_NextPage");
            Assert.Equal(2, page());
            // Next on the last page (index 2) closes the help, and time runs at normal speed
            // again.
            Play.Click("FmWindow_MainGame.OnClickHelp_NextPage");
            Assert.False(help.Root.activeSelf);
            Assert.Equal(1f, Time.timeScale);

            Play.Click("FmWindow_MainGame.OnClick_TutorialPopup");
            Assert.False(window.TutorialWindow.WindowRoot.activeSelf);
            Assert.Equal(eGameState.Playing, FmNetDataCenter.GameState);
            // Reopening the help during play returns to page 0 and pauses; closing it resumes
            // play.
            Play.Click("FmWindow_MainGame.OnClickHelp_PopupOpen");
            Assert.True(help.Root.activeSelf);
            Assert.Equal(0, page());
            Assert.Equal(eGameState.Pause, FmNetDataCenter.GameState);
            Play.Click("FmWindow_MainGame.OnClickHelp_PopupClose");
            Assert.Equal(eGameState.Playing, FmNetDataCenter.GameState);
        }

        [Fact]
        public void JumpAndAttack_DriveCorgisInput_AndAttackIsIgnoredWhileJumping()
        {
            var level = Play.PlayLevel();
            // Enemies start with 2 health; the one with the lowest x is watched.
            var nearest = level.GetComponentsInChildren<Health>().OrderBy(h => h.transform.position.x).First();
            Play.Click("FmWindow_MainGame.OnClick_Jump");
            Assert.Equal(CharacterStates.MovementStates.Jumping, LevelManager.Instance.Players[0].MovementState.CurrentState);
            // An attack while the player is jumping is ignored, so health stays at 2; after 0.6 s
            // the next attack lowers it to 1.
            Play.Click("FmWindow_MainGame.OnClick_Attack");
            Assert.Equal(2, nearest.CurrentHealth);
            Play.Frames(0.6f);
            Play.Click("FmWindow_MainGame.OnClick_Attack");
            Assert.Equal(1, nearest.CurrentHealth);
        }
    }
}
