/*
 * Fills one row of the item checklist with a word, a "found/required" counter and an icon, and
 * turns the word and counter green once the required count is reached. The reload methods differ
 * only in where they take the word from and which text field they write. Each ends by looking up
 * an icon sprite by name among loaded GUI resources.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamMagicBattle
{
    public class FmListItem_Item : JListItem_base
    {
        [System.Serializable]
        public class NSetting
        {
            public Text Word;
            public Text Word_Korean;
            public Text Count;
            public Image Icon;
        };
        public NSetting Setting = new();
        public static FmListItem_Item Selected;

        /// <summary>
        /// Delegates to the string overload of ReloadItemList, so a row built this way looks up its
        /// icon by the word itself.
        /// </summary>
        public void Initialize(string itemName, int curItemCount, int maxItemCount)
        {
            ReloadItemList(itemName, curItemCount, maxItemCount);
        }
        /// <summary>
        /// The icon is looked up by the enemy name, not the word. An item found 2 of 3 times reads
        /// "2/3"; at 3/3 both texts go green.
        /// </summary>
        public void ReloadItemList(FmStageGameLevel.NItemSetting item)
        {
            Setting.Word.text = item.ItemName;
            Setting.Count.text = string.Format("{0}/{1}", item.FoundItemCount, item.ItemCount);
            if (item.FoundItemCount >= item.ItemCount)
            {
                Setting.Word.color = Color.green;
                Setting.Count.color = Color.green;
            }
            FindIconImage(item.EnemyName);
        }
        /// <summary>
        /// Writes the Korean word into its own text field. The counter field is shared with the
        /// English version.
        /// </summary>
        public void ReloadItemList_Korean(FmStageGameLevel.NItemSetting item)
        {
            Setting.Word_Korean.text = item.ItemName_Korean;
            Setting.Count.text = string.Format("{0}/{1}", item.FoundItemCount, item.ItemCount);
            if (item.FoundItemCount >= item.ItemCount)
            {
                Setting.Word_Korean.color = Color.green;
                Setting.Count.color = Color.green;
            }
            FindIconImage(item.EnemyName);
        }
        public void ReloadItemList(string itemName, int curItemCount, int maxItemCount)
        {
            Setting.Word.text = itemName;
            Setting.Count.text = string.Format("{0}/{1}", curItemCount, maxItemCount);
            if (curItemCount >= maxItemCount)
            {
                Setting.Word.color = Color.green;
                Setting.Count.color = Color.green;
            }
            FindIconImage(itemName);
        }

        /// <summary>
        /// Does nothing if a sprite is already set, so the first lookup sticks. Otherwise it loads
        /// every asset in animal_1 to animal_5 under "01. Gui" and assigns each one whose name
        /// matches. When several folders hold a match, the last one loaded wins.
        /// </summary>
        public void FindIconImage(string itemName)
        {
            if (null != Setting.Icon.sprite)
                return;

            for (int i = 1; i <= 5; ++i)
            {
                Object[] objs = Resources.LoadAll(string.Format("01. Gui/animal_{0}", i));
                for (int j = 0; j < objs.Length; ++j)
                {
                    if (objs[j].name == itemName)
                    {
                        Setting.Icon.sprite = (Sprite)objs[j];
                    }
                }
            }
        }

        public void OnClick_Item()
        {
            Debug.Log("OnClick_Item:");
        }
    }

}
