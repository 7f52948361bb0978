/*
 * Turns a set of buttons into a radio group. Each click reports its button's index through
 * `_radioEventHandler`, and SetValue marks the chosen index by making only that button
 * non-interactable.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace OTTUtils_1_0
{
	public class RadioButtons : MonoBehaviour
	{
		[Serializable]
		public class RadioEvent : UnityEvent<int>
		{
		}

		public RadioEvent _radioEventHandler;

		public Button[] _buttons;

		public void SetValue(int i0)
		{
			for (var i = 0; i < _buttons.Length; i++)
			{
				_buttons[i].interactable = i != i0;
			}
		}

		public void Init()
		{
			_radioEventHandler.RemoveAllListeners();

			for (var i = 0; i < _buttons.Length; i++)
			{
				// A per-iteration copy, so each closure reports its own index rather than the
				// final loop value.
				var i0 = i;
				_buttons[i].onClick.RemoveAllListeners();
				_buttons[i].onClick.AddListener(() =>
					{
						if (_radioEventHandler != null)
						{
							_radioEventHandler.Invoke(i0);
						}
					});
			}
		}

		void Start()
		{
			Init();
		}
	}
}
