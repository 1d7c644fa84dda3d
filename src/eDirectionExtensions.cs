/*
 * Tells whether two directions point exactly opposite ways, North with South and East with West,
 * in either order; every other pairing, including a direction with itself, returns false.
 */
using UnityEngine;

public static class eDirectionExtensions {

    public static bool IsOpposite(this eDirection direction, eDirection other) {

        if (direction == eDirection.North && other == eDirection.South) {
            return true;
        }
        if(direction == eDirection.East && other == eDirection.West) {
            return true;
        }
        if (direction == eDirection.South && other == eDirection.North) {
            return true;
        }
        if (direction == eDirection.West && other == eDirection.East) {
            return true;
        }

        return false;
    }
}
