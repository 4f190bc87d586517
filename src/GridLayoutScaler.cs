/*
 * Narrows grid cells once at Awake when a single row holding one cell per shown shop tab would be
 * wider than this rect. Horizontal spacing shrinks by the same factor, while cell height and
 * vertical spacing keep their set values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutScaler : MonoBehaviour
{
	private RectTransform rectTransform;

	public GridLayoutGroup layoutGroup;

	public ShopController shopCtrl;

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		if (layoutGroup == null)
		{
			layoutGroup = GetComponent<GridLayoutGroup>();
		}
		if (layoutGroup != null)
		{
			SetGridLayoutGroup();
		}
	}

	private void SetGridLayoutGroup()
	{
		if (shopCtrl == null)
		{
			// Falls back to the shared controller; if that is also missing, no scaling happens.
			shopCtrl = ShopController.Instance;
		}
		float width = rectTransform.rect.width;
		float gridLayoutWidth = layoutGroup.cellSize.x;
		float gridLayoutHeigth = layoutGroup.cellSize.y;
		float spacingRight = layoutGroup.spacing.x;
		float spacingBottom = layoutGroup.spacing.y;
		float rowWidth = 0f;
		if (shopCtrl)
		{
			// Spacing is counted only between cells, so three tabs of width 100 with spacing 10
			// give 3*110-10 = 320.
			rowWidth = shopCtrl.tabs.Where((ShopController.ShopTab o) => o.show).Count() * (gridLayoutWidth + spacingRight) - spacingRight;
			if (rowWidth > width)
			{
				// Scale factor width/rowWidth: width 160, rowWidth 320 halves cells to 50 and spacing to 5.
				float scaledCellWidth = width * gridLayoutWidth / rowWidth;
				if (spacingRight > 0f)
				{
					layoutGroup.spacing = new Vector2(spacingRight * (scaledCellWidth / gridLayoutWidth), spacingBottom);
				}
				layoutGroup.cellSize = new Vector2(scaledCellWidth, gridLayoutHeigth);
			}
		}
	}
}
