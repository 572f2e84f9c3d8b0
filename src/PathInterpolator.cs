/*
 * Moves along a path of waypoints over time, starting from a fixed location. Each waypoint's
 * interpolation carries the path from the previous location to its own over its segment.
 * GetLocation walks the segments, subtracting each duration until the requested time falls inside
 * one.
 */
using System.Collections.Generic;

public class PathInterpolator
{
  public PathInterpolator(TransformSet startingLocation)
  {
    Waypoints = new List<Waypoint>();
    StartingLocation = startingLocation;
  }

  public List<Waypoint> Waypoints { get; set; }
  public TransformSet StartingLocation { get; private set; }

  public float TotalTime
  {
    get
    {
      float result = 0;
      foreach (Waypoint waypoint in Waypoints)
      {
        result += waypoint.Interpolation.TotalTime;
      }
      return result;
    }
  }

  public TransformSet GetLocation(float seconds)
  {
    if (Waypoints.Count == 0)
    {
      return StartingLocation;
    }
    if (seconds >= TotalTime)
    {
      return Waypoints[Waypoints.Count - 1].Location;
    }

    float time = seconds;
    TransformSet prevWaypoint = StartingLocation;

    foreach (Waypoint waypoint in Waypoints)
    {
      // Example: with durations 2 and 3 and seconds 3.5, the first segment is skipped (3.5 ≥ 2)
      // and time becomes 1.5. The second segment then evaluates at 1.5, between waypoint one's
      // location and waypoint two's.
      if (time < waypoint.Interpolation.DurationSeconds)
      {
        return waypoint.Interpolation.Evaluate(prevWaypoint, waypoint.Location, time);
      }
      prevWaypoint = waypoint.Location;
      time -= waypoint.Interpolation.DurationSeconds;
    }

    return Waypoints[Waypoints.Count - 1].Location;
  }

  public class Waypoint
  {
    public TransformSet Location;
    public Interpolation Interpolation;

    public Waypoint(TransformSet location, Interpolation interpolation)
    {
      Location = location;
      Interpolation = interpolation;
    }
  }
}
