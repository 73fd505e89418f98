// The rules and branches that the game's jobs rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DreamMagicBattle.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DreamMagicBattle;
using Zensator.Network;

namespace DreamMagicBattle.Tests
{
    /// <summary>
    /// Each test sets up one rule or branch directly, often by writing static game state or calling
    /// a method without its button, and then checks the result.
    /// </summary>
    public class GameRuleTests
    {
        static Text ResultText(string path)
        {
            return FmWindow_MainGame.Instance.Popup_Result.Root.transform.Find(path).GetComponent<Text>();
        }

        /// <summary>
        /// Whether the result popup's bg/Top child with the given name, "Success" or "Fail", is
        /// active.
        /// </summary>
        static bool ResultShows(string outcome)
        {
            return FmWindow_MainGame.Instance.Popup_Result.Root.transform.Find("bg/Top/" + outcome).gameObject.activeSelf;
        }

        [Fact]
        public void CheckString_RejectsLength_Spaces_SpecialCharacters_Digits_AndHangul_OnlyWhenNotAllowed()
        {
            // The flags are, in order: digits, spaces, special characters and Hangul allowed; then
            // come the text and the minimum and maximum length.
            var panel = new GameObject("panel").AddComponent<LogInPanel>();
            Assert.False(panel.CheckString(true, true, true, true, "abc", 4, 20));
            Assert.False(panel.CheckString(true, true, true, true, new string('a', 21), 4, 20));
            // Both length bounds are inclusive: a text of 4 characters passes when min and max are
            // both 4, while 3 and 21 characters fail against 4..20.
            Assert.True(panel.CheckString(true, true, true, true, "abcd", 4, 4));
            Assert.False(panel.CheckString(true, false, true, true, "ab cd", 4, 20));
            Assert.True(panel.CheckString(true, true, true, true, "ab cd", 4, 20));
            // An underscore counts as a special character.
            Assert.False(panel.CheckString(true, true, false, true, "ab_cd", 4, 20));
            Assert.True(panel.CheckString(true, true, true, true, "ab_cd!", 4, 20));
            Assert.False(panel.CheckString(false, true, true, true, "abcd9", 4, 20));
            // A non-ASCII digit passes where ASCII "9" fails, so only ASCII digits are treated as
            // digits.
            Assert.True(panel.CheckString(false, true, true, true, "abcd٣", 4, 20));
            Assert.False(panel.CheckString(true, true, true, false, "abcd가", 4, 20));
            Assert.True(panel.CheckString(true, true, true, true, "abcd가", 4, 20));
        }

        [Fact]
        public void QuestImport_KeepsTheFirstOfARepeatedKey_AndDropsRowsWithoutBothWords()
        {
            Play.Boot();
            // The workbook is read from the Data folder next to the test binaries.
            FmDataInfoManager.LoadAll(new TextAsset(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Data", "QuestRules.xlsx"))));
            // Only keys 1, 2 and 5 are left: key 3 has no English word and key 4 has no Korean
            // meaning, and each dropped row is logged with its key; for a repeated key, the row
            // read first is the one kept.
            Assert.Equal(new[] { 1, 2, 5 }, FmDataInfoManager.GetDataInfos(eDataInfoType.QuestTable).Keys.OrderBy(k => k));
            Assert.Equal("apple", FmDataInfoManager.FindQuestTableData(1).EnglishWord);
            Assert.Equal(1, FmDataInfoManager.FindQuestTableData(1).Grade);
            Assert.Equal("해", FmDataInfoManager.FindQuestTableData(5).KoreaWord);
            Assert.True(Play.Logged("DataKey  :  3  -  [ 영어단어 없음 ]"));
            Assert.True(Play.Logged("DataKey  :  4  -  [ 한국 뜻 없음 ]"));
        }

        [Fact]
        public void ParseData_MergesOneWordOnOneEnemyType_IntoOneEntry_AndAGradeWithoutQuestsGetsNoWords()
        {
            // Runs in the lobby before the level opens, and replaces the quest table with three
            // grade-1 rows that all use the same word.
            void OnlyApples()
            {
                var table = FmDataInfoManager.GetDataInfos(eDataInfoType.QuestTable);
                table.Clear();
                for (int key = 1; key <= 3; key++)
                {
                    table.Add(key, new FmDataInfo_QuestTable { Key = key, Grade = 1, EnglishWord = "apple", KoreaWord = "사과" });
                }
            }
            var level = Play.OpenLevel(grade: 1, inLobby: OnlyApples);
            var item = Assert.Single(level.GameSetting.ItemsToFind);
            // Because every enemy gets the same word, the entries merge into one whose count
            // equals the number of enemies.
            Assert.Equal(("apple", "사과", GameHost.EnemiesPerLevel), (item.ItemName, item.ItemName_Korean, item.ItemCount));

            level = Play.OpenLevel(grade: 2, inLobby: OnlyApples);
            // For a grade with no quest rows, the level has nothing to find and a message naming
            // the grade is logged.
            Assert.Empty(level.GameSetting.ItemsToFind);
            Assert.True(Play.Logged("No quest for grade 2"));
        }

        [Fact]
        public void OnPickupItem_FillsEachEntryOfAWordInTurn_AndIgnoresUnknownWords()
        {
            var level = Play.PlayLevel();
            level.GameSetting.ItemsToFind = new List<FmStageGameLevel.NItemSetting>
            {
                new FmStageGameLevel.NItemSetting { ItemName = "apple", ItemName_Korean = "사과", EnemyName = "Rabbit" },
                new FmStageGameLevel.NItemSetting { ItemName = "apple", ItemName_Korean = "사과", EnemyName = "Bear" },
            };
            // The first "apple" goes to the first entry, and "pear" matches no entry and changes
            // nothing.
            level.OnPickupItem("apple");
            level.OnPickupItem("pear");
            Assert.Equal(new[] { 1, 0 }, level.GameSetting.ItemsToFind.Select(i => i.FoundItemCount));
            Assert.False(level.CheckGameClear());
            // The second "apple" goes to the second entry; only then does CheckGameClear report a
            // clear.
            level.OnPickupItem("apple");
            Assert.Equal(new[] { 1, 1 }, level.GameSetting.ItemsToFind.Select(i => i.FoundItemCount));
            Assert.True(level.CheckGameClear());
        }

        [Fact]
        public void RoundEnd_ClearWinsOverTimeOutOnTheSameFrame_ATimeOutFailsUnreported()
        {
            var level = Play.PlayLevel();
            // Every item is found and the timer is about to run out, so the clear and the time-out
            // fall in the same frame, and Success wins.
            level.GameSetting.ItemsToFind.ForEach(i => i.FoundItemCount = i.ItemCount);
            FmNetDataCenter.GameTimer = 0.001f;
            Play.Frames(2.2f);
            Assert.True(ResultShows("Success"));
            Assert.False(ResultShows("Fail"));

            Play.PlayLevel();
            NetworkManager.uuid = "timedout";
            FmNetDataCenter.GameTimer = 0.001f;
            Play.Frames(2.2f);
            Assert.True(ResultShows("Fail"));
            // A time-out sets the timer to exactly 0, and the result shows the full 90 s as play
            // time.
            Assert.Equal(0f, FmNetDataCenter.GameTimer);
            Assert.Equal("1 : 30", ResultText("bg/Mid/TextGroup/Playtime/Value_Time").text);
            // The server answers in turn, so a report sent at the time-out would be seen before the quit.
            NetworkManager.QuitGame(true);
            Play.Until(() => Server.Shared.Saw("/api/quit?uuid=timedout 200"));
            Assert.False(Server.Shared.Saw("stageclear?uuid=timedout"));
        }

        [Fact]
        public void ResultPopup_RunsOncePerLevel()
        {
            Play.PlayLevel();
            var window = FmWindow_MainGame.Instance;
            window.OpenResultPopup();
            FmNetDataCenter.Score = 999;
            window.OpenResultPopup();
            // The second call is ignored, so the score shown is still the 0 read by the first
            // call, not 999.
            Assert.Equal("0", ResultText("bg/Mid/TextGroup/ScoreBox/Value_Score").text);
            Assert.Equal(eGameState.Result, FmNetDataCenter.GameState);
        }

        [Fact]
        public void ResultPopup_NextLevelPastTheLastGoesToTheStageBoard_ReturnGoesToTheLevelBoard_CloseLeavesNoPopup()
        {
            // Opens the result popup, clicks one of its buttons and waits out the fade to the lobby.
            void ResultToLobby(string button)
            {
                FmWindow_MainGame.Instance.OpenResultPopup();
                Play.Frames(2.1f);
                Play.Click("FmWindow_MainGame." + button);
                Play.Frames(1.2f);
                Assert.Same(FmRoot.Instance.Scene_Lobby, JScene.Current);
            }

            // On the last level of a stage, Next Level goes to the lobby's stage board, leaving
            // GameLevel one past LevelsPerStage.
            Play.PlayLevel(stage: 2, level: GameHost.LevelsPerStage);
            ResultToLobby("OnClickResult_NextLevel");
            Assert.True(FmWindow_Lobby.Instance.StagePopup.Root.activeSelf);
            Assert.Equal(GameHost.LevelsPerStage + 1, FmNetDataCenter.GameLevel);

            Play.PlayLevel(stage: 2, level: 1);
            // Return goes to the level board of the same stage, and the stage stays at 2.
            ResultToLobby("OnClickResult_Return");
            Assert.True(FmWindow_Lobby.Instance.LevelPopup.Root.activeSelf);
            Assert.Equal(2, FmNetDataCenter.Stage);

            Play.Click("FmWindow_Lobby.OnClickLevel_Select 2");
            Play.Frames(2.2f);
            // Close goes back to the lobby without opening any board, so the stage and level are
            // chosen again; the result popup is then hidden in the new level.
            ResultToLobby("OnClickResult_Close");
            Play.Click("FmWindow_Lobby.OnClickStage_Select 2");
            Play.Click("FmWindow_Lobby.OnClickLevel_Select 1");
            Play.Frames(2.2f);
            Assert.Equal("GameLevel02-01(Clone)", FmStageGameLevel.Instance.name);
            Assert.False(FmWindow_MainGame.Instance.Popup_Result.Root.activeSelf);
        }

        [Fact]
        public void RetryPopup_PausesPlay_CloseResumes_RetryRestartsTheLevel()
        {
            var level = Play.PlayLevel();
            var window = FmWindow_MainGame.Instance;
            window.OpenRetryPopup();
            Assert.True(window.Popup_Retry.Root.activeSelf);
            // The retry popup pauses the game through both GameState and Time.timeScale = 0;
            // closing it restores both.
            Assert.Equal((eGameState.Pause, 0f), (FmNetDataCenter.GameState, Time.timeScale));
            Play.Click("FmWindow_MainGame.OnClickRetry_Close");
            Assert.Equal((eGameState.Playing, 1f), (FmNetDataCenter.GameState, Time.timeScale));
            Assert.False(window.Popup_Retry.Root.activeSelf);

            // Retry destroys the running level and loads a new copy with the same name.
            Play.Click("FmWindow_MainGame.OnClick_Retry");
            Play.Frames(1.2f);
            Assert.True(level == null);
            Assert.Equal("GameLevel01-01(Clone)", FmStageGameLevel.Instance.name);
        }

        [Fact]
        public void Lobby_ReadsTheGradeFromItsLabel_AndTakesUrlStagesOneToSixOnly()
        {
            Play.Game();
            var lobby = FmWindow_Lobby.Instance;
            // The grade is parsed from the label string, so "6" gives 6.
            lobby.OnClickGeust_GradeSelect("6");
            Assert.Equal(6, FmNetDataCenter.Grade);
            FmNetDataCenter.Stage = 2;
            // An empty URL, a URL with no query, a stage outside 1..6 and a non-numeric stage are
            // all refused and leave Stage unchanged at 2.
            foreach (var url in new[] { "", "https://a/game", "https://a/game?stage=0", "https://a/game?stage=7", "https://a/game?stage=x" })
            {
                Application.absoluteURL = url;
                Assert.False(lobby.InitStageUrl());
            }
            Assert.Equal(2, FmNetDataCenter.Stage);
            // Other query parameters such as grade are ignored, and stage=6, the upper bound, is
            // accepted.
            Application.absoluteURL = "https://a/game?grade=1&stage=6";
            Assert.True(lobby.InitStageUrl());
            Assert.Equal(6, FmNetDataCenter.Stage);
            Application.absoluteURL = "https://a/game?stage=1";
            // SkipStage takes the stage from the URL and opens the level board.
            Play.Click("FmWindow_Lobby.OnClick_SkipStage");
            Assert.Equal(1, FmNetDataCenter.Stage);
            Assert.True(lobby.LevelPopup.Root.activeSelf);
        }

        [Fact]
        public void Network_FailuresShowThePopup_AndChangeNothing()
        {
            Play.Boot();
            SceneManager.LoadScene(GameHost.SplashScene);
            Play.Frames(Play.Step);
            var popup = Play.Find<PopupManager>();
            // The splash opens the login popup because no uuid argument is given; it is closed so
            // the failures below can reopen it.
            popup.ClosePopup();
            var box = popup.transform.Find("PopupBox").gameObject;
            var message = box.transform.Find("Message").GetComponent<Text>();

            NetworkManager.uuid = "";
            NetworkManager.Login();
            Play.Until(() => box.activeSelf);
            Assert.Equal("uuid is missing", message.text);
            Assert.False(NetworkManager.isLogin);

            Play.Click("PopupManager.ConfirmButton");
            Assert.False(box.activeSelf);
            // Nothing listens on a free local port, so the login fails to connect and the popup
            // shows the error text.
            JWebBase.BaseUrl = $"http://127.0.0.1:{Play.FreePort()}/api";
            NetworkManager.uuid = "someone";
            NetworkManager.Login();
            Play.Until(() => box.activeSelf);
            Assert.Contains("refused", message.text);
            Assert.False(NetworkManager.isLogin);
        }

        [Fact]
        public void Stars_FollowThePlayTime_AndTheRecordKeepsTheBest()
        {
            // Up to 60 s gives 3 stars, 61 to 120 s gives 2, and above 120 s gives 1.
            Assert.Equal(new[] { 3, 3, 2, 2, 1 }, new[] { 0, 60, 61, 120, 121 }.Select(StarDataManager.CheckStarCount));
            Play.Boot();
            var stars = StarDataManager.Instance;
            // A result is a new record only if it beats the best stored for the same three keys; 2
            // then 3 are records, and repeating either is not, while third argument 1 keeps its
            // own separate record.
            Assert.True(stars.CheckNewRecord(3, 1, 0, 2));
            Assert.True(stars.CheckNewRecord(3, 1, 0, 3));
            Assert.False(stars.CheckNewRecord(3, 1, 0, 2));
            Assert.False(stars.CheckNewRecord(3, 1, 0, 3));
            Assert.True(stars.CheckNewRecord(3, 1, 1, 1));
        }

        [Fact]
        public void WebBase_ParseErrorsComeBackAsTheResultText_AndWrongUseIsReported()
        {
            // Text that is not JSON comes back as a non-empty result string with null data instead
            // of throwing.
            var (result, data) = JWebBase.ParseWebResponse<FmNetData_User>("not json");
            Assert.NotEmpty(result);
            Assert.Null(data);
            // A one-element array gives its string as the result and the type's default, 0, as the
            // data; an empty array throws IndexOutOfRangeException.
            Assert.Equal(("OK", 0), JWebBase.ParseWebResponse<int>("[\"OK\"]"));
            Assert.Throws<System.IndexOutOfRangeException>(() => JWebBase.ParseWebResponse("[]"));
            // The method is joined to the base with a slash, and name/value pairs follow a "?",
            // joined by commas rather than "&".
            Assert.Equal("http://h/api/m?a=1,b=2", JWebBase.MakeUrl("http://h/api", "m", "a", "1", "b", "2"));

            // A Post given query parameters and a Get given a body both return "WrongUse", while
            // SendWebMessageText with Delete returns an empty string.
            Assert.Equal("WrongUse", JWebRequest.SendWebMessage(eWebRequestMethod.Post, "login", "uuid", "x").Result);
            Assert.Equal(("WrongUse", null), JWebRequest.SendWebMessage<string>(eWebRequestMethod.Get, "login", (object)"body").Result);
            Assert.Equal("", JUnityWebRequest.SendWebMessageText(eWebRequestMethod.Delete, "login").Result);
        }

        [Fact]
        public void SceneManager_ReselectingTheCurrentSceneKeepsItAndReportsNoChange()
        {
            Play.Game();
            var lobbyScene = FmRoot.Instance.Scene_Lobby;
            // Changing to the scene that is already current returns false and leaves it active; an
            // unknown name returns false and logs "NULL scene", and so does the generic form when
            // given the current scene's type.
            Assert.False(JSceneManager.Instance.ChangeScene(lobbyScene).Result);
            Assert.True(lobbyScene.gameObject.activeSelf);
            Assert.False(JSceneManager.Instance.ChangeScene("Nowhere").Result);
            Assert.True(Play.Logged("NULL scene"));
            Assert.True(JSceneManager.Instance.ChangeScene<FmScene_Lobby>().Result == false);
        }
    }
}
