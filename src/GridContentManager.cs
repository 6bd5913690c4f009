/*
 * Sets the column count of both the folder grid and the file grid to fit the content width
 * whenever its rect changes size.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridContentManager : MonoBehaviour
{
    private const int GRID_ELEMENT_WIDTH = 185;
    private const int GRID_ELEMENT_HEIGHT = 150;
    private const int OFFSET = 20;

    [SerializeField] private GridLayoutGroup foldersGridLayout;
    [SerializeField] private GridLayoutGroup filesGaridLayout;
    [SerializeField] private RectTransform contentTransform;

    public void OnRectTransformDimensionsChange()
    {
        int columnCount = 1;
        // One column always fits, plus one for each further cell and gap; width 600 gives
        // (415/205)=2, so 3 columns, and widths under 185 truncate to 1.
        columnCount += (int) ((contentTransform.rect.width - GRID_ELEMENT_WIDTH) / (GRID_ELEMENT_WIDTH + OFFSET));

        foldersGridLayout.constraintCount = columnCount;
        filesGaridLayout.constraintCount = columnCount;
    }
}
