/*
 * Grid layout that stretches its cells to fill the rect: a fixed column or row count is set, the
 * other count comes from the child count, and the cell size is the remaining space after spacing
 * and padding, split evenly.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[AddComponentMenu("Layout/Auto Grid Layout Group", 152)]
public class AutoGridLayout : GridLayoutGroup
{
    [SerializeField]
    private bool m_IsColumn = false;
    [SerializeField]
    private int m_Column = 1;
    [SerializeField]
    private int m_Row = 1;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();

        float column = -1;
        float row = -1;

        if (m_IsColumn)
        {
            column = m_Column;
            if (column <= 0)
                column = 1;
            // Float division before rounding up, for example seven children in three columns give
            // ceil(2.33) = 3 rows.
            row = Mathf.CeilToInt(transform.childCount / column);
        }
        else
        {
            row = m_Row;
            if (row <= 0)
                row = 1;
            column = Mathf.CeilToInt(transform.childCount / row);
        }

        // Space left for cells, for example height 300 with three rows, spacing 10 and padding 0
        // leaves 280, so each cell is 93.3 high.
        float height = rectTransform.rect.height - (row - 1) * spacing.y - (padding.top + padding.bottom);
        float width = rectTransform.rect.width - (column - 1) * spacing.x - (padding.right + padding.left);

        Vector2 cellSize = new Vector2(width / column, height / row);
        this.cellSize = cellSize;
    }
}
