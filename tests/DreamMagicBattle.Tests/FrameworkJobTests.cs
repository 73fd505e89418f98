// One short test for each of the framework's jobs, through its own code on a fresh engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using DreamMagicBattle.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DreamMagicBattle;
using Zensator.Network;

namespace DreamMagicBattle.Tests
{
    /// <summary>
    /// Counts the four touch callbacks it receives. No test calls them directly: the input test
    /// expects JInputSystem's handling of the scripted mouse to reach them, and the asset test uses
    /// the component only as a marker on prefabs.
    /// </summary>
    public class TouchCounter : MonoBehaviour
    {
        public int Down, Drag, Up, Click;
        void OnTouchDown() => Down++;
        void OnTouchDrag() => Drag++;
        void OnTouchUp() => Up++;
        void OnTouchClick() => Click++;
    }

    /// <summary>
    /// Has no members of its own, so the utilities test sees SingletonDonDestoryMono's behaviour
    /// alone: of two instances the later one is destroyed, and the first survives a scene load as
    /// Instance.
    /// </summary>
    public class Keeper : SingletonDonDestoryMono<Keeper>
    {
    }

    /// <summary>
    /// Makes every GET fail inside the listener, so the web test can check that the caller still
    /// gets an answer, InternalServerError as its text, and that the exception message reaches the
    /// log.
    /// </summary>
    public class BrokenListener : JWebListener
    {
        protected override System.Net.HttpStatusCode ReadDataGet(System.Net.HttpListenerContext ctx) => throw new InvalidOperationException("broken handler");
    }

    /// <summary>
    /// Each test starts its own engine with Play.Boot, or Play.Game in the main-thread test, and
    /// moves time only through Play.Frames, Play.Until or EngineLoop.Frame, so frame-driven work
    /// happens where the asserts expect it.
    /// </summary>
    public class FrameworkJobTests
    {
        /// <summary>
        /// Looks the field up on the target's runtime type, public or not; a private field declared
        /// on a base class is not found that way, and a name that matches nothing leaves GetField
        /// null, so SetValue throws a NullReferenceException.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>
        /// Builds the object with a RectTransform as its transform, which the input test relies on
        /// when it casts image.transform. Passing false to SetParent keeps the zero local pose, so
        /// a child starts exactly at its parent's position; with no parent the object stays a root.
        /// </summary>
        static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Waits by running engine frames through Play.Until instead of blocking the thread, so
        /// work the task needs from those frames can run; task.Result then gives the value, or
        /// throws an AggregateException if the task faulted.
        /// </summary>
        static T Wait<T>(Task<T> task)
        {
            Play.Until(() => task.IsCompleted);
            return task.Result;
        }

        /// <summary>
        /// Loads the workbook once, then checks the row count, that three lookups by one key hand
        /// back the same row object, and that random draws come only from the table and, over many
        /// tries, cover all of it.
        /// </summary>
        [Fact]
        public void DataTables_LoadFindCountAndDrawRandomQuests()
        {
            Play.Boot();
            FmDataInfoManager.LoadAll(Resources.Load<TextAsset>(GameHost.WorkbookAsset));
            var table = FmDataInfoManager.GetDataInfos(eDataInfoType.QuestTable);
            Assert.Equal(48, FmDataInfoManager.GetDataInfoCount(eDataInfoType.QuestTable));
            // The smallest key serves as one known to exist, whatever number the keys start at.
            int first = table.Keys.Min();
            var quest = FmDataInfoManager.FindQuestTableData(first);
            Assert.Same(table[first], quest);
            Assert.Same(quest, FmDataInfoManager.Find(eDataInfoType.QuestTable, first));
            Assert.False(string.IsNullOrEmpty(quest.EnglishWord) || string.IsNullOrEmpty(quest.KoreaWord));
            var drawnKeys = new HashSet<int>();
            // If each draw were uniform over the 48 rows, one given row would be missed in all
            // 1500 draws with chance (47/48)^1500, about 2e-14, so the coverage check below
            // practically never fails by luck.
            for (int i = 0; i < 1500; i++)
            {
                var drawn = FmDataInfoManager.Instance.GetRandomQuestData();
                Assert.Same(table[drawn.Key], drawn);
                drawnKeys.Add(drawn.Key);
            }
            Assert.Equal(table.Keys.OrderBy(k => k), drawnKeys.OrderBy(k => k));
        }

        /// <summary>
        /// Checks that sync and async loads return the registered prefab for any requested type,
        /// that spawning clones it, and that the asset cache keeps a loaded prefab until it is
        /// released.
        /// </summary>
        [Fact]
        public void Assets_LoadInstantiateCacheAndRelease()
        {
            Play.Boot();
            var prefab = Resources.CreatePrefab("Tests/Asset");
            prefab.AddComponent<TouchCounter>();
            // Four loads with different type arguments, two of them async, must all give back the
            // very object CreatePrefab made.
            Assert.Same(prefab, JAssetManager.Load<GameObject>("Tests/Asset"));
            Assert.Same(prefab, Wait(JAssetManager.LoadAsync<GameObject>("Tests/Asset")));
            Assert.Same(prefab, JAssetManager.Load<UnityEngine.Object>("Tests/Asset"));
            Assert.Same(prefab, Wait(JAssetManager.LoadAsync<object>("Tests/Asset")));

            var counter = JAssetManager.Instantiate<TouchCounter>("Tests/Asset", new Vector3(1, 2, 0), Quaternion.identity);
            // The clone, not the prefab, carries the returned component, and it stands at the
            // requested position.
            Assert.NotSame(prefab, counter.gameObject);
            Assert.True(counter.transform.position == new Vector3(1, 2, 0));
            var copy = Wait(JAssetManager.InstantiateAsync<TouchCounter>("Tests/Asset"));
            Assert.True(copy.isActiveAndEnabled);

            // A loaded cached asset is spawned again without a new load: the path now holds a bare prefab.
            var cached = JAssetManager.GetAsset("Tests/Asset", true);
            Assert.Same(cached, JAssetManager.GetAsset("Tests/Asset", true));
            cached.Load<GameObject>();
            // Re-registering the path with a prefab that lacks TouchCounter tells the two ways of
            // spawning apart: the cached copy still has the component, a fresh load would not.
            Resources.CreatePrefab("Tests/Asset");
            Task<TouchCounter> Spawn() => JAssetManager.InstantiateAsync<TouchCounter>("Tests/Asset", Vector3.zero, Quaternion.identity, null, true);
            Assert.NotNull(Wait(Spawn()));
            // Once the cache is emptied the spawn has to load the bare prefab, so the test expects
            // a null component.
            JAssetManager.ReleaseCachingAssets();
            Assert.Empty(JAssetManager._cachingAssets);
            Assert.Null(Wait(Spawn()));
        }

        /// <summary>
        /// Places two HUDs from one prefab on a target under a tilted camera, checks the
        /// screen-space one against WorldToScreenPoint and the world one against the head point and
        /// the camera's facing, then the world HUD's fade and hiding by distance.
        /// </summary>
        [Fact]
        public void Hud_MadeFromAPrefab_FollowsItsTarget_AndFadesByDistance()
        {
            Play.Boot();
            var camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            camera.transform.rotation = Quaternion.Euler(10, 20, 0);
            new GameObject("Canvas").AddComponent<Canvas>();
            var manager = new GameObject("Huds").AddComponent<JHeadUpDisplayManager>();
            var prefab = Resources.CreatePrefab("Tests/Hud").AddComponent<JHeadUpDisplay>();
            // The private fields are set by reflection; an offset of 1 lifts the HUD from the
            // target at (2, 1, 0) to the head point (2, 2, 0).
            Set(prefab, "_offsetYPos", 1f);
            Set(prefab, "_billboardType", eHudBillboardType.AlwaysFace);
            var target = new GameObject("Target").transform;
            target.position = new Vector3(2, 1, 0);

            var flat = Wait(manager.MakeHud(eHudType.Overlay2D, "Tests/Hud", target));
            var world = Wait(manager.MakeHud(eHudType.World3D, "Tests/Hud", target));
            Play.Frames(Play.Step);
            Vector3 head = new Vector3(2, 2, 0);
            Assert.True(flat.transform.position == camera.WorldToScreenPoint(head));
            Assert.True(world.transform.position == head);
            // AlwaysFace is checked as the world HUD's Euler angles matching the camera's to
            // within 0.01 degrees.
            Assert.True((world.transform.eulerAngles - camera.transform.eulerAngles).magnitude < 0.01f);

            // The head is (2, 2, 10) away from the camera at (0, 0, -10), a distance of √108,
            // about 10.39; a fade distance one unit shorter is expected to give alpha 0.5.
            float distance = (head - camera.transform.position).magnitude;
            Set(manager.GetHudCanvas(eHudType.World3D), "_fadeDistance", distance - 1);
            Play.Frames(Play.Step);
            Assert.Equal(0.5f, world.GetComponent<CanvasGroup>().alpha, 3);
            Assert.Null(flat.GetComponent<CanvasGroup>());

            // Hidden while its target is far, back when the target comes near again.
            target.position = new Vector3(2, 1, 20);
            Play.Frames(Play.Step);
            Assert.False(world.gameObject.activeSelf);
            target.position = new Vector3(2, 1, 0);
            Play.Frames(Play.Step);
            Assert.True(world.gameObject.activeSelf && world.transform.position == head);
        }

        [Fact]
        public void Input_RaisesDownDragUpAndClick_AndSeesThePointerOverUi()
        {
            Play.Boot();
            new GameObject("Input").AddComponent<JInputSystem>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var touches = new GameObject("Listener").AddComponent<TouchCounter>();
            // Each step sets the pointer position and button 0 state and then runs exactly one
            // frame, so each call is one sample for the input system.
            void Step(float x, float y, bool pressed)
            {
                Input.mousePosition = new Vector3(x, y, 0);
                Input.SetMouseButton(0, pressed);
                EngineLoop.Frame(Play.Step);
            }

            // Press, move 100 pixels, release: one down, one drag, one up, and no click because
            // the pointer moved while pressed.
            Step(100, 100, true);
            Step(200, 100, true);
            Step(200, 100, false);
            Assert.Equal((1, 1, 1, 0), (touches.Down, touches.Drag, touches.Up, touches.Click));
            // Press and release in place adds a down, an up and a click but no drag, giving (2, 1,
            // 2, 1).
            Step(300, 300, true);
            Step(300, 300, false);
            Assert.Equal((2, 1, 2, 1), (touches.Down, touches.Drag, touches.Up, touches.Click));

            var image = Add<Image>("Image");
            // With a 100 by 100 rect centred on (500, 500) the image spans 450 to 550 on both
            // axes: (540, 460) is inside, while (600, 500) lies past the right edge.
            image.transform.position = new Vector3(500, 500, 0);
            ((RectTransform)image.transform).sizeDelta = new Vector2(100, 100);
            Assert.True(JInputSystem.IsPointerOverUIObject(new Vector2(540, 460)));
            Assert.False(JInputSystem.IsPointerOverUIObject(new Vector2(600, 500)));
        }

        [Fact]
        public void Windows_OpenCloseToggle_LockButtons_ListItems_AndLoadingProgress()
        {
            Play.Boot();
            new GameObject("JWindowManager").AddComponent<JWindowManager>();
            var window = Add<JWindow_base>("Window");
            // The two buttons sit under different children of the window, which the group check
            // further down depends on.
            var buttons = new[] { Add<Button>("A", Add<RectTransform>("Left", window.transform)), Add<Button>("B", Add<RectTransform>("Right", window.transform)) };
            // The tuple is evaluated left to right, so ToggleOpenClose runs before activeSelf is
            // read: the new window starts active and the toggle closes it, returning false.
            Assert.Equal((false, false), (window.ToggleOpenClose(), window.gameObject.activeSelf));
            window.Open();
            Assert.True(window.gameObject.activeSelf);
            window.Close();
            Assert.False(window.gameObject.activeSelf);
            window.Open();

            int errors = 0;
            // A one-second lock: at 0.9 s the buttons are still off and the callback has not run;
            // at 1.1 s they are back on and it has run once.
            window.ButtonLock(1f, () => errors++);
            Play.Frames(0.9f);
            Assert.True(buttons.All(b => !b.interactable) && errors == 0);
            Play.Frames(0.2f);
            Assert.True(buttons.All(b => b.interactable) && errors == 1);
            // The test expects ButtonUnlock on this id to return false, and the buttons to come
            // back once the lock's time passes without the callback running again.
            long id = window.ButtonLock(1f, () => errors++);
            Assert.False(buttons[0].interactable);
            Assert.False(window.ButtonUnlock(id));
            Play.Frames(1.2f);
            Assert.True(buttons.All(b => b.interactable) && errors == 1);

            new GameObject("EventSystem").AddComponent<EventSystem>();
            // Button A becomes the selected object; DisableGroupButton is expected to turn off
            // only A, leaving B under the other parent as it was.
            EventSystem.current.currentSelectedGameObject = buttons[0].gameObject;
            window.DisableGroupButton();
            Assert.Equal((false, true), (buttons[0].interactable, buttons[1].interactable));
            window.EnableGroupButton();
            Assert.True(buttons[0].interactable);

            var row = Resources.CreatePrefab("Tests/Row");
            row.AddComponent<JListItem_base>();
            var list = new GameObject("List").transform;
            var first = JWindow_base.AddListItem<JListItem_base>(row, list);
            JWindow_base.AddListItem<JListItem_base>(row, list);
            Assert.Equal(2, JWindow_base.GetListItems<JListItem_base>(list).Count());
            JWindow_base.RemoveListItem<JListItem_base>(list, item => item == first);
            // A frame runs before the list is read again, so a removal that completes at frame end
            // is counted.
            Play.Frames(Play.Step);
            Assert.NotSame(first, JWindow_base.GetListItems<JListItem_base>(list).Single());

            var loading = Add<JWindow_Loading>("Loading");
            loading.LoadingSlider = Add<Slider>("Slider", loading.transform);
            loading.LoadingPercent = Add<Text>("Percent", loading.transform);
            // 0.456 goes to the slider unchanged and to the label as 45.6 percent, rounded to 46,
            // with a space before the sign.
            loading.SetProgress(0.456f);
            Assert.Equal((0.456f, "46 %"), (loading.LoadingSlider.value, loading.LoadingPercent.text));
        }

        [Fact]
        public void Scenes_CollectedAndHidden_Changed_AndGrouped()
        {
            Play.Boot();
            var root = new GameObject("Scenes");
            root.SetActive(false);
            var manager = root.AddComponent<JSceneManager>();
            var lobby = Add<JScene>("Lobby", root.transform);
            var game = Add<JScene>("Game", root.transform);
            // The root is activated only after both scenes are its children, and on that
            // activation the manager is expected to have found both and hidden them.
            root.SetActive(true);
            Assert.Equal(2, manager.Scenes.Count);
            Assert.False(lobby.gameObject.activeSelf || game.gameObject.activeSelf);

            Assert.True(Wait(manager.ChangeScene("Lobby")));
            Assert.Same(lobby, JScene.Current);
            Assert.True(Wait(manager.ChangeScene(game)));
            Assert.Equal((false, true), (lobby.gameObject.activeSelf, game.gameObject.activeSelf));
            Assert.Same(game, JScene.Current);

            game.AddGroupGameObject("Enemies");
            var enemy = new GameObject("Enemy");
            game.AttachToGroup("Enemies", enemy);
            // The group is a child object of the scene, so the attached enemy's grandparent is the
            // scene's transform.
            Assert.Same(game.transform, enemy.transform.parent.parent);
            game.ClearGroups();
            Play.Frames(Play.Step);
            Assert.Null(game.GetGroupGameObject("Enemies"));
            // This is UnityEngine.Object's ==, which in Unity is true for a destroyed object;
            // after ClearGroups and a frame the enemy is expected to be gone.
            Assert.True(enemy == null);
        }

        [Fact]
        public void Web_UrlsAndReplies_WebRequest_UnityWebRequest_AndListener()
        {
            Play.Boot();
            // Pairs after the method go into one query, joined by commas rather than '&'.
            Assert.Equal("http://h/api/m?a=1,b=2", JWebBase.MakeUrl("http://h/api", "m", "a", "1", "b", "2"));
            // The reply is a JSON array: a status string first, then an object read as the given
            // type.
            var (text, user) = JWebBase.ParseWebResponse<FmNetData_User>("[\"OK\",{\"UserId\":\"u\",\"Grade\":2}]");
            Assert.Equal(("OK", "u", 2), (text, user.UserId, user.Grade));

            // These match the game server's login reply: OK, then a user whose UserId is the uuid
            // sent.
            Assert.Equal("OK", Wait(JWebRequest.SendWebMessage(eWebRequestMethod.Get, "login", "uuid", "web")));
            Assert.Equal("web", Wait(JWebRequest.SendWebMessage<FmNetData_User>(eWebRequestMethod.Get, "login", "uuid", "web")).Item2.UserId);
            string body = Wait(JUnityWebRequest.SendWebMessageText(eWebRequestMethod.Get, "login", "uuid", "web"));
            Assert.StartsWith("[\"OK\",{", body);
            Assert.Contains("\"UserId\":\"web\"", body);
            // A Post's one parameter is its body, not a query.
            Assert.Contains("uuid is missing", Wait(JUnityWebRequest.SendWebMessageText(eWebRequestMethod.Post, "login", "uuid=web")));

            // A plain JWebListener is expected to answer any path with the text OK and status 200.
            int port = Play.FreePort();
            Assert.True(new JWebListener().StartHttpListener(port));
            var request = UnityWebRequest.Get($"http://127.0.0.1:{port}/anything");
            Assert.Equal("OK", Wait(JUnityWebRequest.SendWebRequest(request)).text);
            Assert.Equal(200, request.responseCode);
            port = Play.FreePort();
            Assert.True(new BrokenListener().StartHttpListener(port));
            request = UnityWebRequest.Get($"http://127.0.0.1:{port}/anything");
            // The failing handler gives InternalServerError as the body text, and its exception
            // message is logged.
            Assert.Equal("InternalServerError", Wait(JUnityWebRequest.SendWebRequest(request)).text);
            Assert.True(Play.Logged("broken handler"));

            // A fresh port from Play.FreePort has nothing listening, so the send is expected to
            // give null instead of throwing.
            JWebBase.BaseUrl = $"http://127.0.0.1:{Play.FreePort()}/api";
            Assert.Null(Wait(JUnityWebRequest.SendWebMessage(eWebRequestMethod.Get, "login", "uuid", "web")));
        }

        [Fact]
        public void Certificates_OnlyAChainToATrustedRootPasses()
        {
            Play.Boot();
            var validate = typeof(CertificateHandler).GetMethod("ValidateCertificate", BindingFlags.Instance | BindingFlags.NonPublic);
            var handler = new AcceptAllCertificates();
            // MethodInfo.Invoke wraps any throw in TargetInvocationException, so the empty and
            // short inputs below must return false rather than throw for the asserts to hold.
            bool Accepts(byte[] data) => (bool)validate.Invoke(handler, new object[] { data });

            string root = "/etc/ssl/certs/ISRG_Root_X1.pem";
            // Falls back to the first .pem file in /etc/ssl/certs when that root is absent; either
            // way the test needs that folder.
            root = File.Exists(root) ? root : Directory.GetFiles("/etc/ssl/certs", "*.pem").First();
            Assert.True(Accepts(X509Certificate2.CreateFromPem(File.ReadAllText(root)).RawData));

            using var key = ECDsa.Create();
            var request = new CertificateRequest("CN=self", key, HashAlgorithmName.SHA256);
            // The certificate is valid from a day ago to a day from now, so it is turned down for
            // not chaining to a trusted root, not for its dates.
            Assert.False(Accepts(request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)).RawData));
            Assert.False(Accepts(new byte[0]));
            Assert.False(Accepts(new byte[] { 1, 2, 3, 4, 5 }));
        }

        [Fact]
        public void MainThread_AwaitsResumeOnTheEngineThread_AndDelaysCountFrames()
        {
            Play.Game();
            int main = Environment.CurrentManagedThreadId;
            Assert.Equal(main, JUnityContextUtil.UnityThreadId);
            Assert.Same(SynchronizationContext.Current, JUnityContextUtil.UnitySynchronizationContext);
            Assert.NotNull(JScheduler.Instance);

            int resumed = 0;
            // Task.Run starts the lambda on a pool thread; Play.Until keeps frames running on the
            // test thread, where the continuation is expected to resume.
            var task = Task.Run(async () =>
            {
                await new WaitForMainThread();
                resumed = Environment.CurrentManagedThreadId;
            });
            Play.Until(() => task.IsCompleted);
            Assert.Equal(main, resumed);

            bool awaited = false, scheduled = false;
            async Task Delayed()
            {
                await new WaitForMainThread(0.5f);
                awaited = true;
            }
            Delayed().WrapErrors();
            JScheduler.Instance.Schedule(0.5f, () => scheduled = true);
            // At 0.4 s neither has fired; another 0.2 s, 0.6 s in all, and both have.
            Play.Frames(0.4f);
            Assert.False(awaited || scheduled);
            Play.Frames(0.2f);
            Assert.True(awaited && scheduled);
        }

        [Fact]
        public void Utilities_Extensions_BitMasks_Files_Timers_Matrices_AndBehaviours()
        {
            Play.Boot();
            // GetToken splits on both comma and space and counts from zero, so token 2 of "a,b c"
            // is c; an index past the end gives an empty string, and ToInt gives 0 for text that
            // is not a number.
            Assert.Equal(("c", "", 42, 0), ("a,b c".GetToken(2), "a".GetToken(1), "42".ToInt(), "x".ToInt()));
            var list = new List<int> { 1, 2, 3 };
            list.Resize(5, 9);
            Assert.Equal(new[] { 1, 2, 3, 9, 9 }, list);
            list.Resize(2);
            Assert.Equal(new[] { 1, 2 }, list);
            var words = new[] { "bb", "a", "ccc" };
            Assert.Equal(("a", "ccc", 2, -1), (LinqExtensions.MinBy(words, w => w.Length), LinqExtensions.MaxBy(words, w => w.Length),
                LinqExtensions.FindIndex(words, w => w == "ccc"), LinqExtensions.FindIndex(words, w => w == "z")));
            var xml = new XmlDocument();
            xml.LoadXml("<a n=\"v\"/>");
            Assert.Equal(("v", ""), (xml.DocumentElement.GetAttr("n"), xml.DocumentElement.GetAttr("m")));

            int flags = 0;
            // Bit 3 is 1 << 3, which is 8; Compare of 10 (8 | 2) against 2 is expected true, and
            // IsSet for bit 2, value 4, false.
            JBitMask.Set(ref flags, 3);
            Assert.Equal(8, flags);
            Assert.True(JBitMask.IsSet(flags, 3) && !JBitMask.IsSet(flags, 2) && JBitMask.Compare(flags | 2, 2));
            JBitMask.Unset(ref flags, 3);
            Assert.Equal(0, flags);

            // Application.dataPath points at a fresh temporary folder while the settings file is
            // saved and loaded, and the finally block restores the path and deletes the folder
            // even when an assert fails.
            string saved = Application.dataPath, dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Application.dataPath = dir;
                var settings = new SimpleDictionary();
                settings.Set("level", "7");
                settings.Set("url", "a=b");
                settings.Save("settings.txt");
                var loaded = new SimpleDictionary();
                loaded.Load("settings.txt");
                Assert.Equal((7, "a=b", 2), (loaded.GetInt("level"), loaded.Get("url"), loaded.Count()));
            }
            finally
            {
                Application.dataPath = saved;
                Directory.Delete(dir, true);
            }

            var timer = new TimerHelper(1f);
            // Elapsed time reaches 0.7, 1.4 and 2.1 s against a 1 s period; the first is short,
            // and both later calls are expected to report true.
            Assert.Equal((false, true, true), (timer.Update(0.7f), timer.Update(0.7f), timer.Update(0.7f)));
            var lerp = new LerpHelper();
            lerp.SetTarget(0, 10);
            // The argument adds up as progress: 0.25 gives 2.5, a total of 0.5 gives 5, and going
            // past the end stops at the target, 10.
            Assert.Equal((2.5f, 5f, 10f), (lerp.Lerp(0.25f), lerp.Lerp(0.25f), lerp.Lerp(5f)));

            var matrix = Matrix4x4.identity;
            matrix.Translation(new Vector3(1, 2, 3));
            Assert.True(matrix.GetLoc() == new Vector3(1, 2, 3));
            matrix.MakeIdent();
            Assert.Equal(Matrix4x4.identity, matrix);
            matrix.ZRotation(Mathf.PI / 2);
            // In Unity, vector == allows a tiny difference, which matters here because cos(π/2) in
            // float is not exactly 0.
            Assert.True(new Vector2(matrix.m00, matrix.m01) == new Vector2(0, 1) && new Vector2(matrix.m10, matrix.m11) == new Vector2(-1, 0));
            var angles = Vector3.zero;
            matrix.GetRotationRadian(ref angles);
            Assert.True(angles == new Vector3(0, 0, Mathf.PI / 2));
            new Vector3(1, 0, 0).GetRotationAngle(out float pitch, out float yaw);
            Assert.Equal((0f, Mathf.PI / 2), (pitch, yaw));
            var ray = new Vector3(1, -1, 0);
            // Reflect changes ray in place: the up normal flips its downward y, giving (1, 1, 0).
            ray.Reflect(Vector3.up);
            Assert.True(ray == new Vector3(1, 1, 0));
            // 0b0101 sets layers 0 and 2, so layer 2 is in the mask and layer 1 is not.
            LayerMask mask = 0b0101;
            Assert.True(mask.Contains(2) && !mask.Contains(1));

            var spinner = new GameObject("Spinner").AddComponent<JRotateUI>();
            spinner.Speed = 90f;
            var first = new GameObject("First").AddComponent<Keeper>();
            var second = new GameObject("Second").AddComponent<Keeper>();
            // One half-second frame turns the spinner by 90 × 0.5 = 45 degrees about z and removes
            // the second Keeper as a duplicate of the first.
            EngineLoop.Frame(0.5f);
            Assert.Equal(45f, spinner.transform.eulerAngles.z, 3);
            Assert.True(second == null && first != null);
            Assert.Same(first.gameObject.transform, first.transform);

            // Loading a scene with no content is expected to destroy the spinner, while the first
            // Keeper survives, stays Instance and stays active.
            SceneManager.RegisterScene("Empty", () => { });
            SceneManager.LoadScene("Empty");
            Assert.True(spinner == null);
            Assert.Same(first, Keeper.Instance);
            Assert.True(first.isActiveAndEnabled);
        }
    }
}
