/*
 * Keeps one scene-surviving instance and forwards string-keyed set, get and do calls to an
 * IWisGlobal3 component on its first child. The static wrappers log any exception and return null
 * rather than throwing. Awake lets only the first instance claim the slot and destroys later ones;
 * OnDestroy frees the slot for a successor.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using UnityEngine.Video;

namespace OTTUtils_1_0 {
	public class WisGlobal3 : MonoBehaviour {
		private IWisGlobal3 _impl;


		public static object WisSet(string key, object value) {
			try {
				return GetInstance()._impl.WisSet(key, value);
			} catch (Exception e) {
				Debug.LogError(e);
				return null;
			}
		}
		public static object WisGet(string key) {
			try {
				return GetInstance()._impl.WisGet(key);
			} catch (Exception e) {
				Debug.LogError(e);
				return null;
			}
		}
		public static object WisDo(string key, object arg = null, Action<object> cb = null) {
			try {
				return GetInstance()._impl.WisDo(key, arg, cb);
			} catch (Exception e) {
				Debug.LogError(e);
				// Failures still fire the callback, with null, so code waiting on it continues.
				if (cb != null) {
					cb(null);
				}
				return null;
			}
		}


		#region LazyInit

		static private bool s_first_create = true;
		static private WisGlobal3 s_instance = null;

		static public WisGlobal3 GetInstance() {
			if (s_instance == null) {
				if (s_first_create) {
					throw new Exception("WisGlobal3 is required to be added manually to the scene.");
				} else {
					Debug.LogWarning("WisGlobal3 is used after a predecessor has been destroyed.");
				}
			}

			return s_instance;
		}

		void Awake() {
			if (s_instance == null && s_first_create) {
				s_first_create = false;
				s_instance = this;
				DontDestroyOnLoad(this);

				try {
					// Without a first child or a matching component, _impl stays null and each
					// wrapper call logs the resulting exception.
					_impl = transform.GetChild(0).GetComponent<IWisGlobal3>();
				} catch (Exception) {
				}
			}
			if (s_instance != this) {
				Debug.LogWarning("An instance of WisGlobal3 exists, this one will be destroyed.");
				Destroy(gameObject);
			}
		}

		void OnDestroy() {
			if (s_instance == this) {
				s_instance = null;
				s_first_create = true;
			}
		}
		#endregion
	}
}
