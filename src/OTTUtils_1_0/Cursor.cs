using UnityEngine;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The virtual cursor's graphic; ShowClick plays its click animation.
	/// </summary>
	public class Cursor : MonoBehaviour
	{
		public void ShowClick()
		{
			var animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetTrigger("click");
			}
		}
	}
}
