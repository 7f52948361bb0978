/*
 * Shows a set of thumbnails. Tapping one opens a popup that grows and fades in from that thumbnail
 * to the popup's rest position, shows the matching sprite at its aspect ratio and plays the
 * matching clip. The popup's button reverses the animation back to the thumbnail and returns the
 * cursor there. A `Busy` state blocks input during both animations, and `SyncRMN` switches the
 * navigation targets between the thumbnails and the popup button.
 */
using System.Collections;using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;

using static Navigator;

using FenlaBex;

using OTTUtils_1_0;

using Wis = OTTUtils_1_0.WisGlobal2;



namespace OTT_ZhengQueZuoZi_1_0

{
	public class GameLogic : MonoBehaviour {
	    public Transform _options;
	    public CanvasGroup _popup;
	    public AspectKeeper _aspect_keeper;
	    public Image _popup_content;
	    /// <summary>
	    /// `_sprites` and `_audios` are indexed by the option's child index.
	    /// </summary>
	    public Sprite[] _sprites;
	    public AudioSource _audio_source;
	    public AudioClip[] _audios;
	    public AudioClip _ae_click;
	    MultiInputHelper _mih;
	    RowMajorNavi _rmn;



	    enum State { Init, Thumbs, Busy, Popup } State _state;



	    /// <summary>
	    /// Thumbnail to return the cursor to when the popup closes.
	    /// </summary>
	    int _last_click;
	    /// <summary>
	    /// Rest position of the popup; `_last_thumb_pos` is where it grows from and shrinks back
	    /// to.
	    /// </summary>
	    Vector3 _popup_pos;
	    Vector3 _last_thumb_pos;



	    void Start() {
	        Wis.WisSet("Reset", null);
	        _mih = Wis.WisGet("MultiInputHelper") as MultiInputHelper;
	        _rmn = Wis.WisGet("RowMajorNavi") as RowMajorNavi;
	        
	        Wis.WisSet("Start", new System.Action(WisStart));
	        // Hidden until a thumbnail is tapped.
	        _popup.gameObject.SetActive(false);
	    }



	    void WisStart() {
	        for(int i = 0; i < _options.childCount; ++i) {
	            int i0 = i;

	            _options.GetChild(i).GetComponentInChildren<Button>().onClick.AddListener(
	                () => {
	                    _audio_source.PlayOneShot(_ae_click);

	                    Popup(i0);
	                }
	            );
	        }

	        _popup.GetComponentInChildren<Button>().onClick.AddListener(
	            () => {
	                _audio_source.PlayOneShot(_ae_click);

	                Close();
	            }
	        );



	        // Captured before any animation, because `Popup` moves the popup to a thumbnail each
	        // time it opens.
	        _popup_pos = _popup.transform.position;



	        // The state stays `Init` for one second, so thumbnail taps are ignored until the
	        // thumbnails become the targets.
	        DOTween.Sequence()
	            .AppendInterval(1)
	            .AppendCallback(
	                () => {
	                    _state = State.Thumbs;

	                    SyncRMN();

	                    _rmn.SetPos(1, 0);
	                }
	            );
	    }



	    void Popup(int index) {
	        if(_state != State.Thumbs) {
	            return;
	        }



	        // `Busy` clears the navigation targets while the popup animates.
	        _state = State.Busy;

	        SyncRMN();



	        _last_click = index;

	        Sprite sprite = _sprites[index];
	        _popup_content.sprite = sprite;

	        if(_aspect_keeper != null) {
	            // Width divided by height, with both floored at 1 to avoid dividing by zero; a
	            // 800×600 sprite gives 1.333.
	            _aspect_keeper.Fit(Mathf.Max(sprite.rect.width, 1) / Mathf.Max(sprite.rect.height, 1));
	        }



	        var seq = DOTween.Sequence();



	        _popup.gameObject.SetActive(true);

	        // The popup starts at the thumbnail with zero scale and alpha, then scales, fades and
	        // moves to its rest position together over half a second.
	        _popup.transform.localScale = Vector3.zero;
	        _popup.alpha = 0;

	        _last_thumb_pos = _options.GetChild(index).position;
	        _popup.transform.position = _last_thumb_pos;

	        seq.Append(_popup.transform.DOScale(1, 0.5f));
	        seq.Join(_popup.DOFade(1, 0.5f));
	        seq.Join(_popup.transform.DOMove(_popup_pos, 0.5f));

	        seq.AppendCallback(
	            () => {
	                _state = State.Popup;

	                SyncRMN();

	                _rmn.SetPos(0, 0);



	                // The clip starts only once the popup is fully open.
	                _audio_source.clip = _audios[index];
	                _audio_source.Play();
	            }
	        );
	    }



	    void Close() {
	        if(_state != State.Popup) {
	            return;
	        }



	        _state = State.Busy;

	        SyncRMN();



	        _audio_source.clip = null;

	        var seq = DOTween.Sequence();

	        seq.Append(_popup.transform.DOScale(0, 0.5f));
	        seq.Join(_popup.DOFade(0, 0.5f));
	        // Runs the opening animation in reverse, back to the thumbnail it came from.
	        seq.Join(_popup.transform.DOMove(_last_thumb_pos, 0.5f));

	        seq.AppendCallback(
	            () => {
	                // The popup is deactivated only after it has shrunk, and then the cursor
	                // returns to the thumbnail that opened it.
	                _popup.gameObject.SetActive(false);



	                _state = State.Thumbs;

	                SyncRMN();

	                _rmn.SetPos(_options.GetChild(_last_click));
	            }
	        );
	    }



	    void SyncRMN() {
	        _rmn._targets.Clear();

	        // Thumbnails are targeted through a "CursorPosition" child of each option's first
	        // child; in `Popup` the only target is the close button, and in `Init` or `Busy` the
	        // list is empty, so navigation is off.
	        if(_state == State.Thumbs) {
	            foreach(Transform option in _options) {
	                _rmn._targets.Add(option.GetChild(0).Find("CursorPosition"));
	            }
	        }
	        else if(_state == State.Popup) {
	            _rmn._targets.Add(_popup.GetComponentInChildren<Button>().transform);
	        }

	        _rmn.SuperAutoNavi();
	        _rmn.enabled = _rmn._targets.Count > 0;
	    }
	}
}
