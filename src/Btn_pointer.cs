/*
 * Holds two empty pointer enter and exit handlers with no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Btn_pointer : MonoBehaviour {

    public void PointerEnter() {
    }
    public void PointerExit() {
    }
}
