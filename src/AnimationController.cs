/*
 * Plays back the drawn animation lines by moving one extra mesh vertex per line along its path
 * over time. PlayAnimationHandler toggles playback. On start it builds the cumulative path lengths
 * in magnitudeMap, changes the frame rate and layer toggles, and remembers the earlier toggle
 * states; on stop it restores them. While playing, Update advances a clock each frame and passes
 * it to GetFrameByTime, which computes each line's vertex from the shared animation properties and
 * writes the vertex array back to the animated mesh. The reverse and ping-pong settings choose
 * whether a path is walked from its first or its last point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AnimationController, animation  
/// </summary>
public class AnimationController : MonoBehaviour
{
    // * Serialized Fields
    [SerializeField] private UnityEngine.UI.Toggle playAnimationToggle;

    // * Private members
    static AnimationController instance;
    /// <summary>
    /// Playback flag. Update advances the clock only while it is true, and PlayAnimationHandler
    /// decides between start and stop from it.
    /// </summary>
    [SerializeField] private bool IsplayAnimation;
    /// <summary>
    /// Stays unset until Initialization reads it at the end of the first frame; the stop branch of
    /// PlayAnimationHandler writes its color.
    /// </summary>
    private Material material;
    /// <summary>
    /// Despite its name, this is the running playback clock in seconds. It is reset to zero on each
    /// start or stop and on each wrap in Update.
    /// </summary>
    private float startOfAnimation;
    /// <summary>
    /// Holds one list per line, at the same index as LineData.lines. Entry j is the summed length
    /// of path segments 0..j, so the last entry is the whole path length.
    /// </summary>
    private List<float>[] magnitudeMap;
    private float lastElapsedTime;
    /// <summary>
    /// Layer toggle states taken when playback starts, so that stopping can put those layers back.
    /// </summary>
    private bool NeedToShowMask;
    private bool NeedToShowLines;
    private bool NeedToShowImage;

    // * Cached Getters
    public static AnimationController Instance { get => instance; }
    public float LastElapsedTime { get => lastElapsedTime; }
    public bool IsAnimationPlaying { get => IsplayAnimation; }

    // * Getters & Setters
    public bool PlayAnimation
    {
        // Write-only. It keeps the UI toggle and the flag in step, but does not run the start or
        // stop steps of PlayAnimationHandler.
        set
        {
            playAnimationToggle.isOn = value;
            IsplayAnimation = value;
        }
    }

    // * EventHandlers
    void Awake()
    {
        // Static accessor used by other controllers; OnDestroy clears it again.
        instance = this;
        StartCoroutine(Initialization());
    }

    // * BuiltIn functions
    private IEnumerator Initialization()
    {
        yield return new WaitForEndOfFrame();
        this.material = LayersController.Instance.BGMaterial;
    }

    // * CustomFunctions
    public void PlayAnimationHandler()
    {
        // Both branches restart the clock from zero.
        this.startOfAnimation = 0f;
        // Runs before the flag changes, so it passes true when playback is starting and false when
        // it is stopping.
        MeshController.Instance.NeedMeshForAnimation(!this.IsplayAnimation, MeshController.Instance.RedLines.mesh);
        // * Animation is plaing
        if (IsplayAnimation == false)
        {
            this.IsplayAnimation = true;
            // Must run before the next Update, since GetFrameByTime indexes magnitudeMap by line.
            this.CalculateCustomPath();
            Application.targetFrameRate = Torsatra.WorkingRegion.AnimationProperties.Instance.FPS;
            NeedToShowMask = LayersPanel.Instance.MaskLayerToggle.isOn;
            NeedToShowLines = LayersPanel.Instance.LinesLayerToggle.isOn;
            NeedToShowImage = LayersPanel.Instance.ImageLayerToggle.isOn;
            // Mask and lines are hidden for playback and the image layer is forced on. The saved
            // values decide what stopping restores.
            if (NeedToShowMask)
            {
                LayersPanel.Instance.MaskLayerToggle.isOn = false;
            }
            if (NeedToShowLines)
            {
                LayersPanel.Instance.LinesLayerToggle.isOn = false;
            }
            if (NeedToShowImage == false)
            {
                LayersPanel.Instance.ImageLayerToggle.isOn = true;
            }
            LayersController.Instance.OriginGameObject.SetActive(false);
        }
        // * Editing state of animation
        else
        {
            if (NeedToShowMask)
            {
                LayersPanel.Instance.MaskLayerToggle.isOn = true;
            }
            if (NeedToShowLines)
            {
                LayersPanel.Instance.LinesLayerToggle.isOn = true;
            }
            LayersPanel.Instance.ImageLayerToggle.isOn = NeedToShowImage;
            Application.targetFrameRate = Constants.FRAME_RATE;
            // Restores full opacity of the background material; alpha is the only channel changed.
            this.material.color = new Color(this.material.color.r, this.material.color.g, this.material.color.b, 1f);
            // Origin object visibility follows the restored image toggle.
            LayersController.Instance.OriginGameObject.SetActive(LayersPanel.Instance.ImageLayerToggle.isOn);
            this.IsplayAnimation = false;
        }
    }

    private void Update()
    {
        // Selecting any UI object other than the one tagged PlayToggle ends playback by clearing
        // the flag and unticking the toggle.
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.tag != "PlayToggle")
        {
            this.PlayAnimation = false;
        }
        if (IsplayAnimation)
        {

            this.startOfAnimation += Time.deltaTime;
            float elapsedTime;
            // When the clock passes the duration, this frame shows seconds minus 0.001 and the
            // clock restarts. Keeping the value below the duration stops the modulo in
            // GetFrameByTime from wrapping it to 0, so the final pose is drawn. Example: with
            // duration 2 and clock 2.01 the frame uses 1.999, and the next frame counts from 0.
            if (this.startOfAnimation > Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds)
            {
                elapsedTime = (float)Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds - 0.001f;
                this.startOfAnimation = 0f;
            }
            else
            {
                elapsedTime = this.startOfAnimation;
            }
            this.lastElapsedTime = elapsedTime;
            this.GetFrameByTime(elapsedTime);
        }
    }

    /// <summary>
    /// Wraps the time into one duration. Then, for each line with at least two customPath points,
    /// it computes a vertex position: along the path when custom paths are on, or on the straight
    /// line between start and end otherwise. The vertex for line i sits at index
    /// DEFAULT_VERTICES_COUNT + i and is written only when the array is that long.
    /// </summary>
    public void GetFrameByTime(float elapsedTime)
    {
        elapsedTime %= (float)Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds;
        for (int i = 0; i < AnimationLinesController.Instance.LineData.lines.Count; i++)
        {
            Line line = AnimationLinesController.Instance.LineData.lines[i];
            // This check applies in both modes, so a line with fewer than two path points keeps
            // whatever vertex it had.
            if (line.customPath.Count < 2)
            {
                continue;
            }
            if (Torsatra.WorkingRegion.AnimationPoints.Instance.IsCustomPaths)
            {
                List<float> mgMap = magnitudeMap[i];
                // Maps time to a distance along the path. Example: duration 2, time 0.5 and path
                // segments of 3 and 4 (map [3, 7]) give pathTime 0.5 / 2 * 7 = 1.75.
                float pathTime = elapsedTime / (float)Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds * mgMap[mgMap.Count - 1];
                Vector3 newposition;
                // Fallback position when no segment matches below, for instance when pathTime
                // equals the whole path length in the forward walk.
                if (Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation)
                {
                    newposition = VectorHelper.ConvertVector(VectorHelper.GetPosition(line.EndPosition), this.transform);
                }
                else
                {
                    newposition = VectorHelper.ConvertVector(VectorHelper.GetPosition(line.StartPosition), this.transform);
                }
                // Backward walks are used for reverse mode, for the second half of ping-pong and
                // for the first half of reversed ping-pong.
                if (Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation && Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.mode != (int)Torsatra.WorkingRegion.AnimationModeEnum.PingPong ||
                    Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.mode == (int)Torsatra.WorkingRegion.AnimationModeEnum.PingPong && !Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation && pathTime >= mgMap[mgMap.Count - 1] * Constants.HALF_OF_ANIMATION_PATH ||
                    Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation && Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.mode == (int)Torsatra.WorkingRegion.AnimationModeEnum.PingPong && pathTime <= mgMap[mgMap.Count - 1] * Constants.HALF_OF_ANIMATION_PATH)
                {
                    if (Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.mode == (int)Torsatra.WorkingRegion.AnimationModeEnum.PingPong && !Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation)
                    {
                        pathTime = pathTime - mgMap[mgMap.Count - 1] * Constants.HALF_OF_ANIMATION_PATH;
                    }

                    // Ping-pong covers the path in half the time, so the distance within that half
                    // is doubled.
                    pathTime *= Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.mode == (int)Torsatra.WorkingRegion.AnimationModeEnum.PingPong ? 2f : 1f;
                    // Walks segments from the end. curMg is the path length from point j + 1 to
                    // the last point, and j = -1 stands for the whole path. Example: with map [3,
                    // 7] and pathTime 2, j = 0 gives curMg 4, subSegmentMg 4 and t 0.5, which is
                    // the midpoint between point 2 and point 1.
                    for (int j = (mgMap.Count - 2); j >= -1; j--)
                    {
                        float curMg = mgMap[mgMap.Count - 1] - (j == -1 ? 0f : mgMap[j]);
                        if (curMg >= pathTime)
                        {
                            float subSegmentMg = mgMap[j + 1] - (j == -1 ? 0f : mgMap[j]);
                            float t = (pathTime - (curMg - subSegmentMg)) / subSegmentMg;

                            Vector2 endSubSegment = AnimationLinesController.Instance.LineData.lines[i].customPath[j + 2];
                            Vector2 startSubSegment = AnimationLinesController.Instance.LineData.lines[i].customPath[j + 1];

                            // Interpolation starts at the later point j + 2 and moves toward point
                            // j + 1, which is what makes this walk go backward.
                            Vector2 startpos = VectorHelper.ConvertVector(VectorHelper.GetPosition(endSubSegment), this.transform);
                            Vector2 endpos = VectorHelper.ConvertVector(VectorHelper.GetPosition(startSubSegment), this.transform);
                            Vector2 dir = endpos - startpos;
                            newposition = new Vector3(startpos.x + dir.x * t, startpos.y + dir.y * t, Constants.VECTOR_Z_ZERO);
                            break;
                        }
                    }
                }
                else
                {
                    // Reversed ping-pong in its second half is handled here and shifted so that it
                    // plays forward from the start.
                    if (Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.mode == (int)Torsatra.WorkingRegion.AnimationModeEnum.PingPong && Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation)
                    {
                        pathTime = pathTime - mgMap[mgMap.Count - 1] * Constants.HALF_OF_ANIMATION_PATH;
                    }

                    pathTime *= Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.mode == (int)Torsatra.WorkingRegion.AnimationModeEnum.PingPong ? 2f : 1f;
                    // Forward walk. The first cumulative length above pathTime marks segment j,
                    // between points j and j + 1, and t is the fraction of that segment already
                    // covered. Example: map [3, 7] with pathTime 1.75 gives j = 0 and t = 1.75 /
                    // 3, about 0.58.
                    for (int j = 0; j < mgMap.Count; j++)
                    {
                        float curMg = mgMap[j];
                        if (curMg > pathTime)
                        {
                            float subSegmentMg = mgMap[j] - (j == 0 ? 0f : mgMap[j - 1]);
                            float t = (pathTime - (curMg - subSegmentMg)) / subSegmentMg;
                            Vector2 startSubSegment = AnimationLinesController.Instance.LineData.lines[i].customPath[j];
                            Vector2 endSubSegment = AnimationLinesController.Instance.LineData.lines[i].customPath[j + 1];

                            Vector2 startpos = VectorHelper.ConvertVector(VectorHelper.GetPosition(startSubSegment), this.transform);
                            Vector2 endpos = VectorHelper.ConvertVector(VectorHelper.GetPosition(endSubSegment), this.transform);
                            Vector2 dir = endpos - startpos;
                            newposition = new Vector3(startpos.x + dir.x * t, startpos.y + dir.y * t, Constants.VECTOR_Z_ZERO);
                            break;
                        }
                    }
                }
                if (MeshController.Instance.Vertex3D.Length > Constants.DEFAULT_VERTICES_COUNT + i)
                {
                    MeshController.Instance.Vertex3D[Constants.DEFAULT_VERTICES_COUNT + i] = newposition;
                }
            }
            else
            {
                if (Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.isReverseAnimation)
                {
                    line.from = VectorHelper.ConvertVector(VectorHelper.GetPosition(line.EndPosition), this.transform);
                    line.to = VectorHelper.ConvertVector(VectorHelper.GetPosition(line.StartPosition), this.transform);
                }
                else
                {
                    line.from = VectorHelper.ConvertVector(VectorHelper.GetPosition(line.StartPosition), this.transform);
                    line.to = VectorHelper.ConvertVector(VectorHelper.GetPosition(line.EndPosition), this.transform);
                }
                // Straight-line mode stores the endpoints on the line itself, swapped for reverse,
                // and then interpolates in Animation.
                Animation(i, elapsedTime, line);
            }
        }
        // Assigning the array again is what makes the edited vertices reach the mesh, because
        // Unity copies vertex arrays on assignment.
        MeshController.Instance.AnimatedMesh.mesh.vertices = MeshController.Instance.Vertex3D;
    }

    /// <summary>
    /// Linearly interpolates from line.from to line.to by the time's fraction of the duration. In
    /// ping-pong mode, Mathf.PingPong first folds the time so it rises to the
    /// HALF_OF_ANIMATION_PATH share of the duration and falls back, and the result is doubled.
    /// Example without ping-pong: duration 2 and time 0.5 give evalTime 0.25, a quarter of the way.
    /// </summary>
    private void Animation(int ind, float time, Line line)
    {
        float evalTime = 0f;
        if (Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.mode == (int)Torsatra.WorkingRegion.AnimationModeEnum.PingPong)
        {
            time = Mathf.PingPong(time, (float)Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds * Constants.HALF_OF_ANIMATION_PATH) * 2f;
        }
        evalTime = time / (float)Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds;
        float x = line.from.x + (line.to.x - line.from.x) * evalTime;
        float y = line.from.y + (line.to.y - line.from.y) * evalTime;
        Vector3 newposition = new Vector3(x, y, Constants.VECTOR_Z_ZERO);
        if (MeshController.Instance.Vertex3D.Length > Constants.DEFAULT_VERTICES_COUNT + ind)
        {
            MeshController.Instance.Vertex3D[Constants.DEFAULT_VERTICES_COUNT + ind] = newposition;
        }
    }

    /// <summary>
    /// Wraps the value into one duration, normalizes it to 0..1 and returns a weight chosen by the
    /// easing setting; unknown settings return 0. Cosine, Sine and Linear all give 1 at 0 and 0 at
    /// the midpoint. At 0.25 they give 0.5, about 0.29 and 0.5.
    /// </summary>
    internal float Easing(float value)
    {
        value = (float)(value % Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds);
        value = (float)(value / Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds);
        var easeVal = 0f;
        switch (Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.easing)
        {
            case (int)AnimationEasing.Cosine:
                easeVal = (Mathf.Cos(2f * value * Mathf.PI) + 1f) / 2f;
                break;
            case (int)AnimationEasing.Sine:
                easeVal = (1f - Mathf.Sin(value * Mathf.PI));
                break;
            case (int)AnimationEasing.Linear:
                easeVal = 2f * Mathf.Abs(0.5f - value);
                break;
            default:
                easeVal = 0f;
                break;
        }
        return easeVal;
    }

    public void SetSecondImage(float frameTime)
    {
        // Shows the frame offset by the HALF_OF_ANIMATION_PATH share of the duration;
        // GetFrameByTime wraps any result that passes the duration.
        GetFrameByTime(frameTime + (float)Torsatra.WorkingRegion.AnimationProperties.Instance.AnimationPropertiesData.seconds * Constants.HALF_OF_ANIMATION_PATH);
    }

    /// <summary>
    /// Rebuilds magnitudeMap from scratch. Example: path points (0,0), (3,0) and (3,4) give segment
    /// lengths 3 and 4 and the list [3, 7]; a path with one point or none gives [0].
    /// </summary>
    internal void CalculateCustomPath()
    {
        this.magnitudeMap = new List<float>[AnimationLinesController.Instance.LineData.lines.Count];
        for (int i = 0; i < AnimationLinesController.Instance.LineData.lines.Count; i++)
        {

            Line line = AnimationLinesController.Instance.LineData.lines[i];
            this.magnitudeMap[i] = new List<float>();
            float mg = 0f;
            if (line.customPath.Count > 1)
            {
                for (int j = 0; j < line.customPath.Count - 1; j++)
                {
                    Vector3 subSegment = line.customPath[j + 1] - line.customPath[j];
                    mg += subSegment.magnitude;
                    this.magnitudeMap[i].Add(mg);
                }
            }
            else { this.magnitudeMap[i].Add(mg); }
        }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
