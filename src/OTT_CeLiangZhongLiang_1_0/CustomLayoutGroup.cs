/*
 * Lays out the children of this object in up to four centred rows of fixed-size cells, choosing
 * how many cells go in each row from the child count. Arrange runs each time the object is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OTT_CeLiangZhongLiang_1_0
{
public class CustomLayoutGroup : MonoBehaviour
{
    public Vector2 _cellSize;
    public Vector2 _spacing;
    public bool _center = true;

    public void Arrange()
    {
        var count = transform.childCount;
        int[] layout;
        // Row counts: up to 3 children fill one row; 5 children give rows of 3 and 2; 7 give 3, 3,
        // 1; nine or more give 3, 3, 2, 1, so only the first nine children are placed.
        if (count <= 3)
        {
            layout = new int[] {count};
        }
        else if (count <= 6)
        {
            layout = new int[] {(count + 1) / 2, count / 2};
        }
        else if (count <= 8)
        {
            layout = new int[] {3, 3, count - 6};
        }
        else
        {
            layout = new int[] {3, 3, 2, 1};
        }

        int index = 0;
        for (int i = 0; i < layout.Length; i++)
        {
            // Rows are spread symmetrically around zero: with two rows, cell height 100 and
            // spacing 20, row 0 sits at y = -60 and row 1 at +60.
            float y = (i - (layout.Length - 1) * 0.5f) * (_cellSize.y + _spacing.y);
            if (!_center)
            {
                y = i * (_cellSize.y + _spacing.y);
            }

            for (int j = 0; j < layout[i]; j++)
            {
                // Cells are centred in their row: three cells of width 100 with spacing 10 get x =
                // -110, 0 and 110.
                float x = (j - (layout[i] - 1) * 0.5f) * (_cellSize.x + _spacing.x);
                var rt = transform.GetChild(index) as RectTransform;
                rt.offsetMin = Vector2.one / 2;
                rt.offsetMax = Vector2.one / 2;
                rt.anchorMin = Vector2.one / 2;
                rt.anchorMax = Vector2.one / 2;
                rt.pivot = Vector2.one / 2;

                rt.sizeDelta = _cellSize;
                rt.localPosition = new Vector3(x, y, 0);
                index++;
            }
        }
    }

    private void OnEnable()
    {
        Arrange();
    }
}
}
