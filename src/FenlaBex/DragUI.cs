/*
 * Makes a UI element draggable inside its parent's rectangle. A press records an undo point and
 * the grip offset, then raises the static and per-instance down events. Each drag converts the
 * pointer into the parent's local space and moves the anchored position, unless that position
 * leaves the content bounds. A release raises the up events and clears the offset. An attached
 * Button is made non-interactable while dragging and restored a frame after release, and Undo
 * moves the element back to the recorded point after a delay.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

namespace FenlaBex 
{
	[AddComponentMenu("FenlaBex/Toolset/UI/DragUI")]
	public class DragUI : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler 
	{
		/// <summary>
		/// Distance from the pointer to the element in the parent's local space, captured at press
		/// and added to every drag position so the element keeps its grip point instead of snapping
		/// its pivot to the pointer; zeroed on release and on drag end.
		/// </summary>
		private Vector2                         offset            = new Vector3();
	
		[HideInInspector]
		public RectTransform                    imgRect;

		private Vector3                         imgReduceScale    = new Vector3(1f,1f,1f);
		private Vector3                         imgNormalScale    = new Vector3(1f,1f,1f);
		public  bool                            canDrag           = true;
		/// <summary>
		/// Half-extents of the allowed area for the anchored position, centred on the parent's
		/// origin; zero turns the limit off.
		/// </summary>
		public  Vector2                         content;

		public  DragEvent                       DownPointerEvent;
		public  DragEvent                       UpPointerEvent;

		/// <summary>
		/// Static, so a subscriber hears presses from every DragUI instance, with the instance as
		/// sender.
		/// </summary>
		public static event EventHandler        DownPointTrigger;
		public static event EventHandler        UpPointTrigger;
		
		/// <summary>
		/// Position Undo returns to; set at Start, on each accepted press, or by FixUndoPosotion.
		/// </summary>
		private Vector2                         undoPoint;

		[System.Serializable]
		public class DragEvent : UnityEngine.Events.UnityEvent<RectTransform>{}
		
		private void                            Start()
		{
			imgRect   = this.GetComponent<RectTransform>();
			undoPoint = imgRect.anchoredPosition;
		}

		public void                             OnPointerDown(PointerEventData eventData)
		{
			// A right-button press is ignored, so it neither records an undo point nor fires
			// events.
			if(Input.GetMouseButtonDown(1)) return;

			if(!canDrag)return;		

			undoPoint = imgRect.anchoredPosition;

			if(DownPointTrigger != null)
			{
				DownPointTrigger(this, EventArgs.Empty);
			}

			DownPointerEvent.Invoke(imgRect);

			Vector2 PointerPosition = eventData.position;
			Vector2 localPointerPosition;

			// The offset is only updated when the conversion succeeds; otherwise the previous
			// value stays.
			if(RectTransformUtility.ScreenPointToLocalPointInRectangle( this.transform.parent.GetComponent<RectTransform>(), PointerPosition, eventData.enterEventCamera, out localPointerPosition))
			{		
				offset = imgRect.anchoredPosition - localPointerPosition;
			}
		}

		public void                             OnDrag(PointerEventData eventData)
		{
			// Disabling the Button during a drag keeps the release from counting as a click;
			// OnPointerUp turns it back on one frame later.
			if(canDrag && !Input.GetMouseButton(1) && this.GetComponent<UnityEngine.UI.Button>() != null)
			{
				this.GetComponent<UnityEngine.UI.Button>().interactable = false;
			}
		
			Vector2 PointerPosition = eventData.position;
			Vector2 localPointerPosition = Vector2.zero;

			var canvas = this.GetComponentInParent<Canvas>();

			if(canvas.renderMode == RenderMode.WorldSpace)
			{
				// World-space canvases are projected through Camera.main, with depth taken as the
				// negated local z of that camera.
				Vector3 screenPoint=new Vector3(PointerPosition.x,PointerPosition.y,-Camera.main.transform.localPosition.z);
				Vector3 worldPoint=Camera.main.ScreenToWorldPoint(screenPoint);
				localPointerPosition = this.transform.parent.GetComponent<RectTransform>().InverseTransformPoint(worldPoint);
			}
			else
			{
				// Overlay canvases need a null camera here; camera-space canvases use their
				// assigned world camera.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform.parent.GetComponent<RectTransform>(), PointerPosition, canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera, out localPointerPosition);
			}

			// A position outside the bounds is dropped, not clamped, so the element stays at its
			// last accepted position.
			if(canDrag && !CHeckoutContent(offset + localPointerPosition))
			{
				imgRect.anchoredPosition = offset + localPointerPosition;
				Debug.Log(imgRect.anchoredPosition);
			}
		}

		public bool                             CHeckoutContent(Vector2 pos)
		{
			// With content (100, 50), pos (120, 0) makes xToRight true and returns true, which
			// blocks the move; pos (80, -40) returns false.
			if(content == Vector2.zero)return false;

			bool xToLeft    = pos.x < -content.x;
			bool xToRight   = pos.x > content.x;
			bool yToUp      = pos.y > content.y;
			bool yToDown    = pos.y < -content.y;

			return xToLeft || xToRight ||  yToUp || yToDown;
		}

		public void                             OnPointerUp(PointerEventData eventData)
		{		
			if(Input.GetMouseButtonUp(1)) return;
			
			if(!canDrag)return;

			if(UpPointTrigger != null)
			{
				UpPointTrigger(this, EventArgs.Empty);
			}

			UpPointerEvent.Invoke(imgRect);

			offset = Vector2.zero;

			if(this.GetComponent<UnityEngine.UI.Button>() != null)
			{
				StartCoroutine(FrameEndRestoreButton());
			}
		}

		IEnumerator                             FrameEndRestoreButton()
		{
			yield return null;
			GetComponent<UnityEngine.UI.Button>().interactable = true;
		}


		public void                             OnEndDrag(PointerEventData eventData)
        {
			offset = Vector2.zero;
		}

		public void                             OnPointerEnter(PointerEventData eventData)
		{
			imgRect.localScale = imgReduceScale;
		}		

		public void                             OnPointerExit(PointerEventData eventData)
		{
			imgRect.localScale = imgNormalScale;
		}


		
		public void                             FixUndoPosotion(Vector2 position)
		{
			undoPoint = position;
		}
						
		/// <summary>
		/// undoPos gets the stored point at once, but the element only moves after time seconds;
		/// the coroutine keeps the value passed now, so a later press does not change this pending
		/// move.
		/// </summary>
		public void                             Undo(float time, out Vector2 undoPos)
		{
			undoPos            = undoPoint;
			StartCoroutine(AimDelay(undoPoint, time));
		}

		IEnumerator                             AimDelay(Vector2 pos, float delay)
		{
			yield return new WaitForSeconds(delay);
			imgRect.anchoredPosition = pos;
		}
	}
}
