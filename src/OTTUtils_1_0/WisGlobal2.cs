/*
 * Provides static WisSet, WisGet and WisDo entry points that forward to the IWisGlobal2 held by a
 * single WisGlobal2 instance. The first instance to Awake becomes the singleton. It takes the
 * IWisGlobal2 from its first child, or instantiates `_prefab_global` as a child. Later instances
 * remove their own component. Any exception while forwarding, including a missing instance or
 * implementation, is logged and returned as null.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace OTTUtils_1_0 {
    /// WisGlobal2 的接口，一般由脚本语言实现。
    public interface IWisGlobal2 {
        /// 参考 WisSet().
        object WisSet(string key, object value);
        /// 参考 WisGet().
        object WisGet(string key);
        /// 参考 WisDo().
        object WisDo(string key, object arg, Action<object> cb);
    }

    /// WisGlobal2 的实现。
    /// 
    /// 脚本可以通过设置变量和执行操作，来实现页面跳转、触发动画表情动作、输入文字等等功能。
    public class WisGlobal2 : MonoBehaviour {
        /// IWisGlobal2 的预制。若对象树中已经添加了一个 IWisGlobal2 脚本，则该选项无用。
        public GameObject _prefab_global;

        /// 设置变量。被设置的对象视具体情况而定。
        public static object WisSet(string key, object value = null) {
            try {
                return GetInstance()._global.WisSet(key, value);
            } catch (Exception e) {
                Debug.LogError(e);
                return null;
            }
        }
        /// 获取变量。返回的对象视具体情况而定。
        public static object WisGet(string key) {
            try {
                return GetInstance()._global.WisGet(key);
            } catch (Exception e) {
                Debug.LogError(e);
                return null;
            }
        }
        /// 执行操作。返回的对象视具体情况而定。当操作执行完成或失败后，调用 cb.
        public static object WisDo(string key, object arg = null, Action<object> cb = null) {
            try {
                return GetInstance()._global.WisDo(key, arg, cb);
            } catch (Exception e) {
                Debug.LogError(e);
                // Even on failure the callback runs with null, so callers waiting on `cb`
                // continue.
                if (cb != null) {
                    cb.Invoke(null);
                }
                return null;
            }
        }

        static bool s_first_create = true;
        static WisGlobal2 s_instance = null;

        /// 单例对象。
        /// 
        /// 若对象不存在，产生一个警告，并自动创建（适用于测试时在任意场景）
        /// 
        /// 若先前的对象已经销毁，产生一个警告，并返回 null
        public static WisGlobal2 GetInstance() {
            // AddComponent runs Awake immediately on the new active GameObject, which assigns
            // `s_instance`, so the return below yields the new instance.
            if (s_instance == null) {
                if (s_first_create) {
                    Debug.LogWarning($"{nameof(WisGlobal2)} is recommended to be added manually in the scene.");
                    var go = new GameObject(nameof(WisGlobal2));
                    go.AddComponent<WisGlobal2>();
                } else {
                    Debug.LogWarning($"{nameof(WisGlobal2)} is used after a predecessor has been destroyed.");
                }
            }
            return s_instance;
        }

        IWisGlobal2 _global;

        /// <summary>
        /// Both flags are checked, so only the first component to wake claims the singleton and
        /// looks up `_global`.
        /// </summary>
        void Awake() {
            if (s_instance == null && s_first_create) {
                s_first_create = false;
                s_instance = this;

                try {
                    // GetChild(0) throws when there are no children; the exception is swallowed
                    // and the prefab is tried next.
                    _global = transform.GetChild(0).GetComponent<IWisGlobal2>();
                } catch (Exception) {
                }

                if (_global == null && _prefab_global != null) {
                    _global = GameObject.Instantiate(_prefab_global, transform, false)
                            .GetComponent<IWisGlobal2>();
                }
            }

            // Only this component is destroyed, not its GameObject.
            if (s_instance != this) {
                Debug.LogWarning($"An instance of {nameof(WisGlobal2)} exists, this one will be destroyed.");
                UnityEngine.Object.Destroy(this);
            }
        }

        /// <summary>
        /// Resetting both fields lets the next GetInstance call create a fresh instance.
        /// </summary>
        void OnDestroy() {
            if (s_instance == this) {
                s_instance = null;
                s_first_create = true;
            }
        }
    }
}
