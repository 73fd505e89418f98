// The host's part of Unity: registers the scene builders, the prefabs and placeholder assets under the paths
// that the scripts load, and delivers typed button clicks.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using TMPro;
using Zensator;
using Zensator.DreamMagicBattle;
using Object = UnityEngine.Object;

namespace DreamMagicBattle.Host
{
    public static partial class GameHost
    {
        public const string LinkScheme = "dreammagicbattle";
        public const string SplashScene = "Splash";
        public const string GameScene = "Game";
        public const string WorkbookAsset = "00. DataInfo/DreamMagicBattleExcel";
        public const string CommonLevelPrefab = "03. Common/GameLevelCommon";
        public const string ListItemPrefab = "03. Common/ListItem_Item";
        public const string HitSound = "Hit";
        public const int Stages = 6;
        public const int LevelsPerStage = 5;
        public const int EnemiesPerLevel = 3;
        public static readonly string[] EnemyNames = { "Rabbit", "Bear", "Fox", "Cat", "Dog" };

        /// <summary>
        /// Boots the engine stand-in and registers the scenes and assets; the caller loads the first scene.
        /// </summary>
        public static void Setup()
        {
            EngineLoop.Boot(typeof(FmRoot).Assembly);
            SceneManager.RegisterScene(SplashScene, BuildSplash);
            SceneManager.RegisterScene(GameScene, BuildGame);
            RegisterAssets();
        }

        static void RegisterAssets()
        {
            string workbookPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "00. DataInfo", "DreamMagicBattleExcel.xlsx");
            var workbook = new TextAsset(System.IO.File.ReadAllBytes(workbookPath));
            Resources.Register(WorkbookAsset, workbook);

            // A blank clip for the hit sound and for each word's English and Korean sound.
            Resources.Register(HitSound, new AudioClip());
            FmDataInfoManager.LoadAll(workbook);
            foreach (FmDataInfo_QuestTable quest in FmDataInfoManager.GetDataInfos(eDataInfoType.QuestTable).Values)
            {
                RegisterOnce(quest.EnglishWord, new AudioClip());
                RegisterOnce(quest.KoreaWord, new AudioClip());
            }
            for (int i = 0; i < EnemyNames.Length; i++)
            {
                Resources.Register($"01. Gui/animal_{i + 1}/{EnemyNames[i]}", new Sprite());
            }

            var common = Resources.CreatePrefab(CommonLevelPrefab);
            common.AddComponent<LevelManager>();
            var player = Child(common.transform, "Player");
            player.AddComponent<Character>();
            player.AddComponent<CorgiController>();
            player.AddComponent<CharacterPause>();
            player.AddComponent<CharacterHorizontalMovement>();
            player.AddComponent<FmMainActor>();
            player.AddComponent<BoxCollider2D>().size = new Vector2(4f, 4f);
            var levelCamera = Child(common.transform, "LevelCamera");
            levelCamera.AddComponent<Camera>();
            levelCamera.AddComponent<CameraController>();

            for (int stage = 1; stage <= Stages; stage++)
            {
                for (int level = 1; level <= LevelsPerStage; level++)
                {
                    RegisterLevel(stage, level);
                }
            }

            var item = Resources.CreatePrefab("04. Item/Item");
            item.AddComponent<BoxCollider2D>().size = Vector2.one;
            item.AddComponent<Rigidbody2D>();
            item.AddComponent<FmStageItem>().Setting = new FmStageItem.NSetting { ItemText = Child(item.transform, "Text").AddComponent<TextMeshPro>() };

            var hudText = Resources.CreatePrefab("05. Effect/HitHudText");
            hudText.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
            Child(hudText.transform, "Text").AddComponent<TextMeshPro>();
            Child(hudText.transform, "Back").AddComponent<SpriteRenderer>();

            var row = Resources.CreatePrefab(ListItemPrefab);
            var listItem = row.AddComponent<FmListItem_Item>();
            listItem.Setting.Word = Text(row.transform, "Word");
            listItem.Setting.Word_Korean = Text(row.transform, "Word_Korean");
            listItem.Setting.Count = Text(row.transform, "Count");
            listItem.Setting.Icon = Ui(row.transform, "Icon").AddComponent<UnityEngine.UI.Image>();
        }

        static void RegisterLevel(int stage, int level)
        {
            var root = Resources.CreatePrefab($"02. Levels/GameLevel{stage:00}-{level:00}");
            var gameLevel = root.AddComponent<FmStageGameLevel>();
            gameLevel.GameSetting.ItemsToFind = new System.Collections.Generic.List<FmStageGameLevel.NItemSetting>();
            var enemies = Child(Child(root.transform, "Level").transform, "Enemies");
            // One enemy type a level: a word drawn twice then merges into one entry that needs two pickups.
            string enemyName = EnemyNames[(stage + level) % EnemyNames.Length];
            for (int i = 0; i < EnemiesPerLevel; i++)
            {
                var enemy = Child(enemies.transform, enemyName);
                // Enemies stand by the player, so a dropped word lands where the player picks it up.
                enemy.transform.localPosition = new Vector3(1f + i * 0.5f, 0f, 0f);
                enemy.AddComponent<Health>().InitialHealth = 2;
                var actor = enemy.AddComponent<FmStageActor>();
                actor.Setting = new FmStageActor.NSetting { EnemyName = enemyName, MaxHP = 2, HitSound = HitSound, HitHudText = "05. Effect/HitHudText" };
                actor.Score = 100;
            }
        }

        static void RegisterOnce(string path, Object asset)
        {
            if (!string.IsNullOrEmpty(path) && Resources.Load(path) == null)
            {
                Resources.Register(path, asset);
            }
        }

        /// <summary>
        /// Calls `Type.Method [argument]` on the active component of that type, as a button's onClick would,
        /// or types into its `Type.field`, queued through JScheduler. Returns an error text, or null when queued.
        /// </summary>
        public static string Dispatch(string line)
        {
            string[] parts = line.Trim().Split(' ', 2);
            string[] names = parts[0].Split('.');
            if (names.Length != 2)
            {
                return $"expected Type.Method [argument]: {line}";
            }
            Type type = typeof(FmRoot).Assembly.GetTypes().FirstOrDefault(t => t.Name == names[0] && typeof(Component).IsAssignableFrom(t));
            if (type == null)
            {
                return $"unknown type {names[0]}";
            }
            var find = typeof(Object).GetMethods().First(m => m.Name == "FindObjectOfType" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0);
            object target = find.MakeGenericMethod(type).Invoke(null, null);
            if (target as Object == null)
            {
                return $"no active {names[0]}";
            }
            // `Type.field text` types the text into a public InputField of the component.
            if (type.GetField(names[1])?.GetValue(target) is InputField input)
            {
                return Post(() => input.text = parts.Length > 1 ? parts[1] : "");
            }
            int count = parts.Length > 1 ? 1 : 0;
            // A button's onClick passes a string, int, float or bool, so those overloads come first.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == names[1] && m.GetParameters().Length == count)
                .OrderBy(m => count == 0 || m.GetParameters()[0].ParameterType.IsPrimitive || m.GetParameters()[0].ParameterType == typeof(string) ? 0 : 1)
                .FirstOrDefault();
            if (method == null)
            {
                return $"{names[0]} has no {names[1]} with {count} argument(s)";
            }
            object[] args = count == 0 ? new object[0] : new[] { Argument(parts[1], method.GetParameters()[0].ParameterType) };
            return Post(() =>
            {
                try
                {
                    method.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException.ToString());
                }
            });
        }

        static string Post(Action call)
        {
            if (JScheduler.Instance != null)
            {
                JScheduler.Instance.AddMainThreadCommand(call);
            }
            else
            {
                call();
            }
            return null;
        }

        static object Argument(string text, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
