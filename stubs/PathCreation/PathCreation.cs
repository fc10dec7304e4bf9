// Replacement of the Path Creator asset (namespace PathCreation; own code, written from the game's calls):
// a path is a polyline of points in world space, walked by distance.
using System;
using UnityEngine;

namespace PathCreation;

/// <summary>
/// The Path Creator asset's enum also has Reverse, which this stub lacks.
/// </summary>
public enum EndOfPathInstruction { Loop, Stop }

public class PathCreator : MonoBehaviour
{
    public VertexPath path;
    public event Action pathUpdated;
}

public class VertexPath
{
    readonly Vector3[] points;
    readonly float[] distances;
    public readonly float length;

    /// <summary>
    /// Builds a polyline straight from points, where the asset's VertexPath samples a Bezier path
    /// with a transform.
    /// </summary>
    public VertexPath(params Vector3[] points)
    {
        this.points = points;
        distances = new float[points.Length];
        for (int i = 1; i < points.Length; i++)
            distances[i] = distances[i - 1] + (points[i] - points[i - 1]).magnitude;
        length = distances[points.Length - 1];
    }

    public Vector3 GetPointAtDistance(float distance, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
    {
        int i = Segment(ref distance, endOfPathInstruction);
        float t = (distance - distances[i]) / (distances[i + 1] - distances[i]);
        return Vector3.Lerp(points[i], points[i + 1], t);
    }

    public Quaternion GetRotationAtDistance(float distance, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
    {
        int i = Segment(ref distance, endOfPathInstruction);
        return Quaternion.LookRotation(points[i + 1] - points[i]);
    }

    public float GetClosestDistanceAlongPath(Vector3 point)
    {
        float closest = float.MaxValue, result = 0;
        for (int i = 0; i + 1 < points.Length; i++)
        {
            Vector3 segment = points[i + 1] - points[i];
            float t = Math.Clamp(Vector3.Dot(point - points[i], segment) / Vector3.Dot(segment, segment), 0, 1);
            float gap = (points[i] + segment * t - point).magnitude;
            if (gap < closest)
            {
                closest = gap;
                result = distances[i] + t * (distances[i + 1] - distances[i]);
            }
        }
        return result;
    }

    // Brings the distance onto the path as the end instruction says, and finds its segment.
    int Segment(ref float distance, EndOfPathInstruction endOfPathInstruction)
    {
        if (endOfPathInstruction == EndOfPathInstruction.Loop)
            distance = (distance % length + length) % length;
        else
            distance = Math.Clamp(distance, 0, length);
        int i = 0;
        while (i < points.Length - 2 && distance > distances[i + 1])
            i++;
        return i;
    }
}
