/*
 * Creates an empty child object under a parent that destroys itself as soon as it is disabled.
 */
using UnityEngine;

public class DestroyOnDisable : MonoBehaviour
{
	public static GameObject Create(Transform parent)
	{
		GameObject go = new GameObject();
		go.transform.SetParent(parent, false);
		go.AddComponent<DestroyOnDisable>();
		return go;
	}

	void OnDisable()
	{
		Destroy(this.gameObject);
	}

}
