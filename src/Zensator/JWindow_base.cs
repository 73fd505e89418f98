/*
 * Base UI window that opens, closes and toggles, reports pointer presses as focus through a static
 * callback, and temporarily locks its child buttons. ButtonLock starts a coroutine that disables
 * every active child Button, re-enables them after a wait and then runs an optional callback;
 * ButtonUnlock cancels it early by id. Button groups are keyed by the parent GameObject's name, so
 * only the group holding the currently selected object is disabled. Static helpers instantiate,
 * enumerate and destroy list items under a parent transform.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Zensator
{
    public class JWindow_base : JObject
        , IPointerDownHandler
    {        
        // 포커스 중인 윈도우 리스폰
        public static System.Action<JWindow_base> OnFocusWindow = null;
        public static string GuiPath { get; set; }

        /// <summary>
        /// Looks the component up on every access, whereas _rectTransform is cached once in Awake.
        /// </summary>
        public RectTransform RectTransform { get { return base.GetComponent<RectTransform>(); } }

        public bool BringToFront = true;
        public bool UsingFocusWindow = true;

        protected RectTransform _rectTransform;
        private Dictionary<long, Coroutine> _overlap_coroutine = new Dictionary<long, Coroutine>();
        private Dictionary<string, List<Button>> _button_groups = new Dictionary<string, List<Button>>();
        private string _disable_group_name;

        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            // When the manager's Instance is null, nothing happens and the window stays open.
            JSingleton<JWindowManager>.Instance?.CloseWindow(this, false);
        }

        public virtual bool ToggleOpenClose()
        {
            var current = gameObject.activeSelf;
            gameObject.SetActive(!current);
            // Returns the new active state, while the overload below returns the previous one.
            return !current;
        }
        public virtual bool ToggleOpenClose(GameObject go)
        {
            var current = go.activeSelf;
            go.SetActive(!current);
            // Returns the state before the toggle; for a shown object it returns true and hides
            // it.
            return current;
        }

        public override void Awake()
        {
            base.Awake();

            _rectTransform = GetComponent<RectTransform>();
        }

        public virtual void SetPosition(Vector3 pos)
        {
            // Depends on Awake having cached _rectTransform first.
            _rectTransform.anchoredPosition = pos;
        }

        public virtual void FadeEnd()
        {
        }

        public long ButtonLock(System.Action error_action = null)
        {
            // Default lock lasts 10 seconds.
            return ButtonLock(10f, error_action);
        }

        public virtual long ButtonLock(float wait_time, System.Action error_action = null)
        {
            var coroutine_info = new OverlapInfo { _wait_time = wait_time, _error_action = error_action, _coroutine_id = JUtil.CreateUniqueId() };
            // The coroutine handle is stored under the id so ButtonUnlock can stop that particular
            // lock.
            _overlap_coroutine.Add(coroutine_info._coroutine_id, StartCoroutine(OverlapButtonCoroutine(coroutine_info)));
            return coroutine_info._coroutine_id;
        }

        public virtual bool ButtonUnlock(long coroutine_id, bool enable_button = true)
        {
            if (_overlap_coroutine.ContainsKey(coroutine_id))
            {
                StopCoroutine(_overlap_coroutine[coroutine_id]);
                if (enable_button)
                {
                    EnableButton();
                }
                _overlap_coroutine.Remove(coroutine_id);
                // Returns false when a running lock was found and stopped, and true when the id is
                // unknown, for example because the lock already timed out.
                return false;
            }
            return true;
        }

        class OverlapInfo
        {
            public float _wait_time;
            public System.Action _error_action; // 후처리
            public long _coroutine_id;
        }

        /// <summary>
        /// The callback runs only when the wait runs out; a lock stopped by ButtonUnlock never
        /// reaches it.
        /// </summary>
        System.Collections.IEnumerator OverlapButtonCoroutine(OverlapInfo overlap_info)
        {
            DisableButton();
            yield return new WaitForSeconds(overlap_info._wait_time);
            // All locks act on the same buttons, so the first lock to time out re-enables them
            // even while other locks are still running.
            EnableButton();

            overlap_info._error_action?.Invoke();
            _overlap_coroutine.Remove(overlap_info._coroutine_id);
        }

        public void DisableButton()
        {
            // GetComponentsInChildren skips inactive objects, so buttons under hidden objects keep
            // their current state.
            foreach (Button button in gameObject.GetComponentsInChildren<Button>())
            {
                button.interactable = false;
            }
        }

        public void EnableButton()
        {
            foreach (Button button in gameObject.GetComponentsInChildren<Button>())
            {
                button.interactable = true;
            }
        }

        // feat : 이벤트 시스템에 멀티터치가 되서 그룹 누른것만 뺀다.
        public void DisableGroupButton()
        {
            // Nothing is selected, so there is no group to disable.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                return;
            }

            var button_group_root = EventSystem.current.currentSelectedGameObject.transform.parent;
            if (_button_groups.ContainsKey(button_group_root.name) == false)
            {
                // The whole group cache is rebuilt only when the selected object's parent name is
                // missing from it.
                SetGroupButton();
            }

            foreach (Button button in _button_groups[button_group_root.name])
            {
                button.interactable = false;
            }

            // Only the latest group is remembered; a second call replaces it, and
            // EnableGroupButton then restores only that one.
            _disable_group_name = button_group_root.name;
        }

        // 누른거 상관없이 그룹으로 enable
        public void EnableGroupButton()
        {
            // Does nothing but clear the name when no group is disabled.
            if (_disable_group_name != null)
            foreach (Button button in _button_groups[_disable_group_name])
            {
                button.interactable = true;
            }

            _disable_group_name = null;
        }

        public void SetGroupButton()
        {
            // Groups are keyed by parent name, so buttons under two different parents both named
            // "Row" fall into one group.
            _button_groups.Clear();
            foreach (Button button in gameObject.GetComponentsInChildren<Button>())
            {
                if(button.transform.parent == null)
                {
                    continue;
                }
                var button_group_root = button.transform.parent.gameObject;
                if (_button_groups.ContainsKey(button_group_root.name) == false)
                {
                    _button_groups.Add(button_group_root.name, new List<Button>());
                }
                _button_groups[button_group_root.name].Add(button);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (UsingFocusWindow)
            {
                // Presses on windows with UsingFocusWindow off are not reported as focus.
                OnFocusWindow?.Invoke(this);
            }
        }

        public static void ClearListItem(Transform parentTM)
        {
            JUtil.DestroyAllChildren(parentTM, false);
        }

        public static T AddListItem<T>(GameObject prefab, Transform parentTM, bool resetTM = true) where T : JListItem_base
        {
            // Instantiated at the origin and then parented; SetParent keeps the world pose by
            // default, which is why resetTM zeroes the local position and resets the scale.
            var go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            // Null when the prefab has no T component.
            var item = go.GetComponent<T>();

            go.transform.SetParent(parentTM);
            if (resetTM)
            {
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }

            return item;
        }

        public static IEnumerable<T> GetListItems<T>(Transform parentTM) where T : JListItem_base
        {
            // Lazy iterator over direct children only, skipping children without a T.
            for (var i = 0; i < parentTM.childCount; ++i)
            {
                var item = parentTM.GetChild(i).GetComponent<T>();
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        // feat 조건에 해당하는 것들만 리스트에서 페기. queue 형식으로 앞에서 부터 지우게 역순으로 지운다.
        public static void RemoveListItem<T>(Transform parentTM, System.Func<T, bool> pred) where T : JListItem_base
        {
            for (var i = parentTM.childCount - 1; i >= 0; --i)
            {
                var item = parentTM.GetChild(i).GetComponent<T>();
                if (item != null && pred(item))
                {
                    // Destroy takes effect at the end of the frame, so removed items still count
                    // in childCount and GetListItems until then.
                    GameObject.Destroy(item.gameObject);
                }
            }
        }
    } //class
} //namespace
