/*
 * Draws a fixed world-space grid of LineRenderer lines that covers the camera's movement bounds
 * plus a two-cell margin on every side. All lines sit under one container object. Start builds the
 * lines once and hides them right away. After that, ShowGrid and HideGrid only switch the
 * container's active state and never rebuild the lines. If the container was never built, both
 * calls do nothing.
 */
using UnityEngine;

public class RuntimeGridRenderer : MonoBehaviour
{
    /// <summary>
    /// Awake keeps the first instance in this slot and destroys the whole GameObject of any later
    /// duplicate.
    /// </summary>
    public static RuntimeGridRenderer Instance { get; private set; }

    [Header("Настройки визуала сетки")]
    [SerializeField] private Color gridColor = new Color(1f, 1f, 1f, 0.15f);
    [SerializeField] private float lineWidth = 0.02f;
    [SerializeField] private Material lineMaterial;

    private GameObject gridLinesContainer;
    private bool isGridVisible = false;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        CreateGridLines();
        // Building and then hiding leaves the grid invisible until something calls ShowGrid.
        HideGrid();
    }

    private void CreateGridLines()
    {
        CameraController camController = FindAnyObjectByType<CameraController>();
        // If either dependency is missing, no container is created, so ShowGrid and HideGrid stay
        // no-ops for the rest of this object's life.
        if (camController == null || GridPlacementManager.Instance == null) return;

        float cellSize = GridPlacementManager.Instance.CellSize;

        Vector2 minB = camController.MinBounds;
        Vector2 maxB = camController.MaxBounds;

        // Example: with cellSize 1 and MinBounds.x = -10.5, floor gives -11 and the margin gives
        // -13, so the first vertical line sits at x = -13.
        int minCellX = Mathf.FloorToInt(minB.x / cellSize) - 2;
        int maxCellX = Mathf.CeilToInt(maxB.x / cellSize) + 2;
        int minCellY = Mathf.FloorToInt(minB.y / cellSize) - 2;
        int maxCellY = Mathf.CeilToInt(maxB.y / cellSize) + 2;

        gridLinesContainer = new GameObject("GridLinesContainer");
        gridLinesContainer.transform.SetParent(transform);
        gridLinesContainer.transform.position = new Vector3(0, 0, 0.1f);

        // Вертикальные линии
        for (int x = minCellX; x <= maxCellX; x++)
        {
            // The loop bounds are inclusive, so there are maxCellX - minCellX + 1 vertical lines.
            // Each one spans the full padded Y range, so lines meet exactly at cell corners.
            float posX = x * cellSize;
            float startY = minCellY * cellSize;
            float endY = maxCellY * cellSize;
            SpawnLine(new Vector3(posX, startY, 0f), new Vector3(posX, endY, 0f), gridLinesContainer.transform);
        }

        // Горизонтальные линии
        for (int y = minCellY; y <= maxCellY; y++)
        {
            float posY = y * cellSize;
            float startX = minCellX * cellSize;
            float endX = maxCellX * cellSize;
            SpawnLine(new Vector3(startX, posY, 0f), new Vector3(endX, posY, 0f), gridLinesContainer.transform);
        }
    }

    private void SpawnLine(Vector3 start, Vector3 end, Transform parent)
    {
        GameObject lineObj = new GameObject("GridLine");
        lineObj.transform.SetParent(parent);
        
        LineRenderer lr = lineObj.AddComponent<LineRenderer>();
        // Without an assigned material, every line gets its own new Material built from the
        // Sprites/Default shader.
        lr.material = lineMaterial != null ? lineMaterial : new Material(Shader.Find("Sprites/Default"));
        lr.useWorldSpace = true; // Отрисовка в мировых координатах
        lr.positionCount = 2;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        
        lr.startWidth = lineWidth;
        lr.endWidth = lineWidth;
        lr.startColor = gridColor;
        lr.endColor = gridColor;
        
        // Shadows are turned off both ways so the thin overlay lines neither cast shadows nor are
        // darkened by them.
        lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        lr.receiveShadows = false;
    }

    public void ShowGrid()
    {
        isGridVisible = true;
        if (gridLinesContainer != null) gridLinesContainer.SetActive(true);
    }

    public void HideGrid()
    {
        isGridVisible = false;
        if (gridLinesContainer != null) gridLinesContainer.SetActive(false);
    }
}
