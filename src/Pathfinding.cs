using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid queries on the level LevelController has spawned. The floor grid is cached per level.
/// </summary>
public class Pathfinding {
    public static readonly Pathfinding Instance = new Pathfinding();

    private static readonly eDirection[] directions = { eDirection.North, eDirection.East, eDirection.South, eDirection.West };

    private Level level;
    private bool[] floor;

    /// <summary>
    /// The current level, rebuilding the floor grid whenever it changes; null when none is spawned.
    /// </summary>
    private Level Current {
        get {
            LevelController controller = LevelController.Instance;
            Level current = controller != null ? controller.CurrentLevel : null;
            if (current != level) {
                level = current;
                floor = null;
                if (current != null) {
                    floor = new bool[current.Width * current.Height];
                    foreach (int tile in current.Tiles) {
                        if (tile >= 0 && tile < floor.Length) {
                            floor[tile] = true;
                        }
                    }
                }
            }
            return level;
        }
    }

    /// <summary>
    /// The floor tile next to position in that direction, or -1 for a wall, the grid edge (rows do
    /// not wrap), None, an invalid position or no level.
    /// </summary>
    public int PositionInDirection(int position, eDirection direction) {
        Level current = Current;
        if (current == null || position < 0 || position >= floor.Length) {
            return -1;
        }
        int x = position % current.Width;
        int y = position / current.Width;
        switch (direction) {
            case eDirection.North: y--; break;
            case eDirection.East: x++; break;
            case eDirection.South: y++; break;
            case eDirection.West: x--; break;
            default: return -1;
        }
        if (x < 0 || x >= current.Width || y < 0 || y >= current.Height) {
            return -1;
        }
        int next = y * current.Width + x;
        return floor[next] ? next : -1;
    }

    /// <summary>
    /// Shortest 4-connected path over floor tiles by breadth-first search. Element 0 is from and the
    /// last is to; the array is empty when to cannot be reached.
    /// </summary>
    public int[] PathToPosition(int from, int to) {
        if (Current == null || from < 0 || from >= floor.Length || to < 0 || to >= floor.Length) {
            return new int[0];
        }
        int[] previous = new int[floor.Length];
        for (int i = 0; i < previous.Length; i++) {
            previous[i] = -1;
        }
        previous[from] = from;
        Queue<int> open = new Queue<int>();
        open.Enqueue(from);
        while (open.Count > 0 && previous[to] < 0) {
            int position = open.Dequeue();
            foreach (eDirection direction in directions) {
                int next = PositionInDirection(position, direction);
                if (next >= 0 && previous[next] < 0) {
                    previous[next] = position;
                    open.Enqueue(next);
                }
            }
        }
        if (previous[to] < 0) {
            return new int[0];
        }
        List<int> path = new List<int> { to };
        for (int position = to; position != from; position = previous[position]) {
            path.Add(previous[position]);
        }
        path.Reverse();
        return path.ToArray();
    }

    /// <summary>
    /// Direction of the step from one tile to another along the dominant axis; None when they are
    /// the same tile or no level is spawned.
    /// </summary>
    public eDirection Direction(int from, int to) {
        Level current = Current;
        if (current == null || from == to) {
            return eDirection.None;
        }
        int dx = to % current.Width - from % current.Width;
        int dy = to / current.Width - from / current.Width;
        if (Mathf.Abs(dx) >= Mathf.Abs(dy)) {
            return dx > 0 ? eDirection.East : eDirection.West;
        }
        return dy > 0 ? eDirection.South : eDirection.North;
    }
}
