using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Also runs in the editor, so the grid resizes while laying it out.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class MotifyGridCellSize : MonoBehaviour
{
    RectTransform root;
    GridLayoutGroup grid;
    public bool isX;
    public bool isY;

    public int fixX;
    public int fixY;

    // Use this for initialization
    public void Start()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        if (!grid)
        {
            grid = GetComponent<GridLayoutGroup>();
            root = (RectTransform)transform;
        }
        var count = 0;
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            // Only active children are counted, so hidden cells leave no empty slot.
            if (grid.transform.GetChild(i).gameObject.activeInHierarchy)
                count++;
        }
        if (isY)
        {
            if (fixY != 0)
            {
                // Fits fixY rows, or the active-child count when fixY is 0 (the size is kept while none
                // is active), into the height:
                // height 500, spacing 10, no padding, 4 rows gives (500 - 30) / 4 = 117.5.
                grid.cellSize = new Vector2(grid.cellSize.x, 
                    (root.rect.height - grid.spacing.y * (fixY - 1) - grid.padding.bottom - grid.padding.top) / fixY);
            }
            else if (count != 0)
                grid.cellSize = new Vector2(grid.cellSize.x, 
                    (root.rect.height - grid.spacing.y * (count - 1) - grid.padding.bottom - grid.padding.top) / count);
        }
        if (isX)
        {
            if (fixX != 0)
            {
                // Same fit for columns across the width.
                grid.cellSize = new Vector2(
                    (root.rect.width - grid.spacing.x * (fixX - 1) - grid.padding.left - grid.padding.right) / fixX,
                    grid.cellSize.y);
            }
            else if (count != 0)
                grid.cellSize = new Vector2(
                    (root.rect.width - grid.spacing.x * (count - 1) - grid.padding.left - grid.padding.right) / count,
                    grid.cellSize.y);
        }
    }
}
