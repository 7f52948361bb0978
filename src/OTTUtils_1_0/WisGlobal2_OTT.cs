/*
 * Implements IWisGlobal2 by handling a few keys itself and forwarding every other key, with its
 * arguments, to WisGlobal3. The set keys clear "Reset", pass "Start" to Navigator and empty a
 * PlayerModeSwitch's transforms. The get keys return the RowMajorNavi, or first activate and then
 * return the progress bar, wrapped in Navigator.BaseMObject, or the ask-again button. The do keys
 * map "help" and "finish" to Navigator actions.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace OTTUtils_1_0 {
    /// WisGlobal2 的实现。
    /// 
    /// 处理少数变量和操作，其余的转交给 WisGlobal3。
    /// 
    /// ## 设置变量：
    /// 
    /// * Reset
    /// * Start
    ///     * value: 传给 Navigator 的 dialog_ok
    /// * PlayerModeSwitch
    /// 
    /// ## 获取变量：
    /// 
    /// * MultiInputHelper
    /// * RowMajorNavi
    /// * ProgressBar
    /// * ButtonAskAgain
    /// 
    /// ## 执行操作
    /// 
    /// * speak
    /// * help
    /// * finish
    public class WisGlobal2_OTT : MonoBehaviour, IWisGlobal2 {
        /// 答错n次则自动跳过。
        public const int WRONG_COUNT = 4;

        /// 光标导航的对象。
        /// 
        /// 操作对象可用 WisGlobal2.WisGet("RowMajorNavi").
        public RowMajorNavi _rmn;

        /// 玩家模式选择组件。
        public RadioButtons _playerModeSwitch;

        /// 扬声器。
        public Transform _speaker;

        /// 用于播放语音。
        public AudioSource _audio_source;

        /// 玩家模式选择组件依赖的数据。包含若干回调。
        public class PlayerModeSwitch {
            /// <summary>
            /// Filled in by the caller; of these fields, only `_transforms` is touched here.
            /// </summary>
            public EmbeddedWebServer _ews;
            public Func<bool> CanSwitch;
            public Action OnCancel;
            public Action OnSingle, OnDouble, OnScan;
            public Transform[] _transforms;
        }

        /// 修改变量。
        /// 
        /// 被修改的对象视 key 而定，value 视具体情况而定。
        ///
        /// * Reset
        /// * Start
        /// * PlayerModeSwitch
        public object WisSet(string key, object value) {
            // Handled keys return null. "Reset" does nothing and is not forwarded.
            switch (key) {
                case "Reset":
                    return null;
                case "Start":
                    Navigator.Set("dialog_ok", value);
                    break;
                // The value must be a PlayerModeSwitch. Any other value makes `as` yield null, and
                // the resulting NullReferenceException is logged by WisGlobal2.WisSet.
                case "PlayerModeSwitch":
                    (value as PlayerModeSwitch)._transforms = new Transform[] { };
                    break;
                default:
                    return WisGlobal3.WisSet(key, value);
            }

            return null;
        }

        /// 获取变量。
        /// 
        /// 返回的对象视 key 而定。
        /// 
        /// ## objects:
        /// * MultiInputHelper
        ///     * 返回 null
        /// * RowMajorNavi
        ///     * Actually attaches RowMajorNavi.
        /// * ProgressBar
        /// * ButtonAskAgain
        public object WisGet(string key) {
            switch (key) {
                // Returns null without forwarding to WisGlobal3.
                case "MultiInputHelper":
                    return null;
                case "RowMajorNavi":
                    // Registers `_rmn` with WisGlobal3, then disables it and hides its cursor at
                    // once. Disabling also runs its OnDisable hide, so callers must re-enable it
                    // to use it.
                    WisGlobal3.WisDo("AttachCursorNavi", _rmn, null);
                    _rmn.enabled = false;
                    _rmn.HideCursor(0.0f);
                    return _rmn;
                case "ProgressBar":
                    // WisGlobal3's result must be a Component, which is activated before it is
                    // returned.
                    var pb = WisGlobal3.WisGet(key) as UnityEngine.Component;
                    pb.gameObject.SetActive(true);
                    return new Navigator.BaseMObject(pb);
                case "ButtonAskAgain":
                    var ba = WisGlobal3.WisGet(key) as UnityEngine.Component;
                    ba.gameObject.SetActive(true);
                    return ba;
                default:
                    return WisGlobal3.WisGet(key);
            }
        }

        /// 执行操作
        /// 
        /// 参数和返回值视 key 而定。
        /// 
        /// * speak
        ///     * cb: null
        /// * help
        ///     * 执行 Navigator 的 error，完成后 cb
        /// * finish
        ///     * 执行 Navigator 的 answer，完成后进入下一步
        public object WisDo(string key, object arg, Action<object> cb) {
            switch (key) {
                // "speak" calls `cb` at once and "help" calls it after Navigator's "error"
                // completes, so both need a non-null `cb`.
                case "speak":
                    {
                        Debug.LogError("FIXME: No Speak Action");
                        cb(null);
                        break;
                    }
                case "help":
                    Navigator.Do("error", () => cb(null));
                    break;
                case "finish":
                    // `cb` is ignored; Navigator advances once "answer" completes.
                    Navigator.Do("answer", () => Navigator.Next());
                    break;
                default:
                    return WisGlobal3.WisDo(key, arg, cb);
            }

            return null;
        }
    }
}
