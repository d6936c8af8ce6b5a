/*
 * A road between two nodes, held as a polyline in coordinates relative to the from node's
 * position. BakePath builds that polyline, either straight or as a chain of cubic Bézier segments
 * through midpoints, and sums its length. Setting isVisible spawns or destroys evenly spaced dot
 * objects along the path, all sharing one opacity controller. Node.Awake creates straight roads
 * for connections that have none.
 */
using System.Collections.Generic;
using UnityEngine;

public class Road : MonoBehaviour
{
    public Node from;
    public Node to;
    public bool isBezier;

    /// <summary>
    /// Each midpoint is a point on the path. Its incoming control point is offset plus tangent, and
    /// its outgoing one is offset minus tangent.
    /// </summary>
    public RoadBezierMidpoint[] midpoints;
    /// <summary>
    /// Outgoing control point of the first segment, relative to the from node.
    /// </summary>
    public Vector2 a;
    /// <summary>
    /// Offset of the last segment's control point from the road's end.
    /// </summary>
    public Vector2 b;

    public Vector2[] bakedPath;
    public float bakedLength;

    public WorldMap scene { get; set; }

    private bool _isVisible;
    /// <summary>
    /// SetDots runs only on an actual change.
    /// </summary>
    public bool isVisible
    {
        get { return _isVisible; }
        set
        {
            if (_isVisible == value)
                return;
            _isVisible = value;
            SetDots(value);
        }
    }

    void Awake()
    {
    }

    private List<GameObject> _dots;

    void SetDots(bool show)
    {
        if (!show)
        {
            if (_dots == null || _dots.Count == 0)
                return;
            foreach (GameObject dot in _dots)
            {
                Destroy(dot);
            }
            _dots.Clear();

            if (_opacityController != null)
            {
                Destroy(_opacityController);
                _opacityController = null;
            }
        } else
        {
            // A path with fewer than two points gets no dots.
            if (bakedPath == null || bakedPath.Length < 2)
                return;

            // The controller starts at opacity 0 and is set to 1 once every dot has been placed.
            if (_opacityController == null)
            {
                _opacityController = gameObject.AddComponent<WorldMapOpacityController>();
                _opacityController.startOpacity = 0;
                _opacityController.Start();
            }
            
            const float DOT_SPACING = 16; // px
            float pathLength = bakedLength - DOT_SPACING;
            // Roads shorter than one spacing, 16 px, get no dots.
            if (pathLength < 0)
                return;
            // For bakedLength 100: pathLength is 84 and dotCount is 5 + 1 = 6. The offset is 0.5 *
            // (100 - 80) = 10, so dots sit at 10, 26 … 90, centred on the road.
            int dotCount = Mathf.FloorToInt(pathLength / DOT_SPACING) + 1;
            float offset = 0.5f * (bakedLength - (dotCount - 1) * DOT_SPACING);
            if (_dots == null)
                _dots = new  List<GameObject>(dotCount);
            else if (_dots.Capacity < dotCount)
                _dots.Capacity = dotCount;
            float t = 0;
            float nextEmitT = offset;

            Transform parent = transform;
            float z = transform.position.z;
            Vector3 p1 = from.transform.position;
            for (int i = 1; i < bakedPath.Length; ++i)
            {
                float length = (bakedPath[i] - bakedPath[i - 1]).magnitude;
                t += length;
                // t is the distance walked so far. Each dot distance that falls inside this
                // segment is placed by lerping back from its end point.
                for (; nextEmitT <= t; nextEmitT += DOT_SPACING)
                {
                    Vector2 p = Vector2.Lerp(bakedPath[i], bakedPath[i - 1], ((t - nextEmitT) / length));
                    // Path points are relative to the from node, so its position is added back. z
                    // is taken from the road.
                    GameObject dot = (GameObject)GameObject.Instantiate(scene.roadDotPrototype, new Vector3(p1.x + p.x, p1.y + p.y, z), Quaternion.identity);
                    dot.transform.parent = parent;
                    _dots.Add(dot);
                    PPSprite sprite = dot.GetComponent<PPSprite>();
                    if (sprite != null)
                    {
                        sprite.opacityController = _opacityController;
                    }

                    // The count check stops placement after dotCount dots, so floating-point drift
                    // cannot add an extra one.
                    --dotCount;
                    if (dotCount <= 0)
                        break;
                }
                if (dotCount <= 0)
                    break;
            }
            _opacityController.opacity = 1;
        }
    }

    public void BakePath()
    {
        // Recomputes both the path and its length, so this must be called again after from, to or
        // the curve settings change.
        bakedPath = MakePath().ToArray();

        bakedLength = 0;

        for (int i = 1; i < bakedPath.Length; ++i)
        {
            bakedLength += (bakedPath[i] - bakedPath[i - 1]).magnitude;
        }

    }

    private WorldMapOpacityController _opacityController;

    private class Curve
    {
        /// <summary>
        /// Subdivision ends once a half-chord is at most 10 px.
        /// </summary>
        public const float MinSplitSegment = 10; // px

        public Vector2 a;
        public Vector2 b;
        public Vector2 c;
        public Vector2 d;

        public Vector2 GetPoint(float t)
        {
            float t1 = 1 - t;
            float t2 = t * t;
            float t12 = t1 * t1;
            // Cubic Bézier in Bernstein form: (1-t)³a + 3(1-t)²t b + 3(1-t)t² c + t³d.
            return t12 * t1 * a + 3 * t12 * t * b + 3 * t1 * t2 * c + t2 * t * d;
        }

        /// <summary>
        /// Appends points in order up to and including the point at "to", never the one at "from",
        /// which the caller has already added. Any half whose chord exceeds 10 px is split again.
        /// </summary>
        public void Split(float from, float to, List<Vector2> points)
        {
            float halfT = 0.5f * (from + to);

            Vector2 p1 = GetPoint(from);
            Vector2 p2 = GetPoint(halfT);
            Vector2 p3 = GetPoint(to);

            if ((p2 - p1).sqrMagnitude <= (MinSplitSegment * MinSplitSegment))
            {
                points.Add(p2);
            } else
            {
                Split(from, halfT, points);
            }
            if ((p3 - p2).sqrMagnitude <= (MinSplitSegment * MinSplitSegment))
            {
                points.Add(p3);
            } else
            {
                Split(halfT, to, points);
            }
        }
    }

    public List<Vector2> MakePath()
    {
        Vector2 p1, p2;
        // Converting to Vector2 drops z.
        p1 = from.transform.position;
        p2 = (Vector2)to.transform.position - p1;
        // The path starts at the origin, and p2 is the end relative to from.
        p1 = Vector2.zero;
        List<Vector2> points = new List<Vector2>();

        points.Add(p1);
        if (!isBezier) 
        {
            points.Add(p2);
            return points;
        }
        // A null midpoints array is treated as empty, giving one segment from the origin to p2.
        if (midpoints == null)
            midpoints = new RoadBezierMidpoint[0];
        // With n midpoints there are n + 1 segments. Each one starts where the last one ended, so
        // the joins are continuous.
        for (int i = 0; i <= midpoints.Length; ++i)
        {
            Curve s = new Curve();
            if (i == 0)
            {
                s.a = Vector2.zero;
                s.b = a;
            } else
            {
                s.a = midpoints[i - 1].offset;
                s.b = s.a - midpoints[i - 1].tangent;
            }
            if (i < midpoints.Length)
            {
                s.d = midpoints[i].offset;
                s.c = s.d + midpoints[i].tangent;
            } else
            {
                s.d = p2 - p1;
                s.c = s.d + b;
            }
            s.Split(0, 1, points);
        }

        return points;
    }
}
/// <summary>
/// Serializable so midpoints can be stored and edited on the Road component.
/// </summary>
[System.Serializable]
public class RoadBezierMidpoint
{
    public Vector2 offset;
    public Vector2 tangent;
}
