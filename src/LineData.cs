using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All motion lines of a project, in the order the mesh vertices follow (line i is vertex 4 + i).
/// </summary>
[Serializable]
public class LineData
{
    public List<Line> lines = new List<Line>();

    /// <summary>
    /// Deep copy: new Line objects with their own path lists, so edits to one copy never reach the
    /// other.
    /// </summary>
    public LineData Clone()
    {
        return new LineData()
        {
            lines = this.lines.Select(line => new Line()
            {
                ID = line.ID,
                customPath = new List<Vector2>(line.customPath),
                StartPosition = line.StartPosition,
                EndPosition = line.EndPosition,
                from = line.from,
                to = line.to
            }).ToList()
        };
    }
}
