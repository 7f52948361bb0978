/*
 * Scrolls a content RectTransform inside its container until the child at cur_sel is centred as
 * far as the content bounds allow. Setting cur_sel and moving starts a scroll. Update moves the
 * content only while the MultiInputHelper reports an idle mouse and clears moving on arrival.
 * Start expects the container as this object's first child and the content as the container's
 * first child.
 */
using UnityEngine;

public class ScrollToSelection : MonoBehaviour {
    public enum Direction {
        Horizontal,
        Vertical,
        Both
    }

    public Direction _direction;
    public float scrollSpeed = 20;
    internal bool moving = false;
    internal int cur_sel = -1;

    OTTUtils_1_0.MultiInputHelper _mih;
    RectTransform _container;
    RectTransform _content;

    // Start is called before the first frame update
    void Start() {
        _mih = OTTUtils_1_0.WisGlobal3.WisGet("MultiInputHelper") as OTTUtils_1_0.MultiInputHelper;
        _container = transform.GetChild(0) as RectTransform;
        _content = _container.GetChild(0) as RectTransform;
    }

    // Update is called once per frame
    void Update() {
        if (moving && cur_sel >= 0 && cur_sel < _content.childCount && _mih && _mih.IsMouseIdle()) {
            if (_direction == Direction.Horizontal) {
                float width = _container.rect.width;
                float content_width = _content.rect.width;
                float target = (_content.GetChild(cur_sel) as RectTransform).localPosition.x - width / 2;
                // Example: container width 400, content width 1000, child x 700 gives 700 - 200 =
                // 500, clamped into 0..600, so content x becomes -500.
                target = -Mathf.Max(Mathf.Min(target, content_width - width), 0);

                Vector3 v = _content.localPosition;
                // Each step is the larger of scrollSpeed per second and a quarter of the remaining
                // gap, so large gaps close fast and slow down near the end. Within one step the
                // content snaps to the target and stops.
                float speed1 = scrollSpeed * Time.deltaTime;
                if (Mathf.Abs(target - v.x) < speed1) {
                    v.x = target;
                    _content.localPosition = v;
                    moving = false;
                    return;
                } else {
                    float speed2 = Mathf.Abs(target - v.x) / 4;
                    speed1 = Mathf.Max(speed1, speed2);
                    v.x += Mathf.Sign(target - v.x) * speed1;
                    _content.localPosition = v;
                }
            } else if (_direction == Direction.Vertical) {
                float height = _container.rect.height;
                float content_height = _content.rect.height;
                float target = (_content.GetChild(cur_sel) as RectTransform).localPosition.y + height / 2;
                // The vertical offset is clamped into 0..(content_height - height) and stays
                // positive, unlike the negated horizontal one.
                target = Mathf.Max(Mathf.Min(-target, content_height - height), 0);

                Vector3 v = _content.localPosition;
                float speed1 = scrollSpeed * Time.deltaTime;
                if (Mathf.Abs(target - v.y) < speed1) {
                    v.y = target;
                    _content.localPosition = v;
                    moving = false;
                    return;
                } else {
                    float speed2 = Mathf.Abs(target - v.y) / 4;
                    speed1 = Mathf.Max(speed1, speed2);
                    v.y += Mathf.Sign(target - v.y) * speed1;
                    _content.localPosition = v;
                }
            }
        }
    }

}
