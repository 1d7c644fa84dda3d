/*
 * Draws a fuse behind the player that shortens with the level timer: OnEnable rebuilds a chain of
 * unparented segments capped by a flame, and LateUpdate pins the first to the player and pulls
 * each later one toward its predecessor.
 */
using UnityEngine;

public class PlayerFuse : MonoBehaviour {
	public const float initialDistance = 0.1f;

	[SerializeField] int fuseSegments;
	[SerializeField] float maxDistance;
	[SerializeField] float fuseMinPercent;

	[SerializeField] Vector3 segmentOffset;
	[SerializeField] Vector3 flameOffset;

	[SerializeField] Transform fuseSegmentPrefab;
	[SerializeField] Transform fuseFlamePrefab;

	Transform[] segments;

	LevelTimer levelTimer;

	/// <summary>
	/// Picks the axis for the first of West, North, East, South where Pathfinding gives a
	/// non-negative position from the player, else forward.
	/// </summary>
	Vector3 GetSpawnDirection() {
		var player = GetComponentInParent<Player>();
		var pathing = Pathfinding.Instance;

		if(pathing.PositionInDirection(player.LevelPosition, eDirection.West) >= 0) {
			return Vector3.forward;
		}
		if(pathing.PositionInDirection(player.LevelPosition, eDirection.North) >= 0) {
			return Vector3.right;
		}
		if(pathing.PositionInDirection(player.LevelPosition, eDirection.East) >= 0) {
			return Vector3.back;
		}
		if(pathing.PositionInDirection(player.LevelPosition, eDirection.South) >= 0) {
			return Vector3.left;
		}
		return Vector3.forward;
	}

	void OnDisable() {
		if(segments != null) {
			foreach(var segment in segments) {
				if(segment != null) {
					Destroy(segment.gameObject);
				}
			}
		}
		segments = null;
	}

	void OnEnable() {
		OnDisable();

		levelTimer = FindObjectOfType<LevelTimer>();

		var direction = Vector3.forward;

		segments = new Transform[fuseSegments + 1];
		for(int i = 0; i < fuseSegments; i++) {
			// Unparented, so links don't move rigidly with the player; LateUpdate moves them in
			// world space.
			var segment = Instantiate(fuseSegmentPrefab, null, true);
			segment.position = transform.position + segmentOffset + (direction * initialDistance * i);
			segments [i] = segment;
		}

		var flame = Instantiate(fuseFlamePrefab, null, true);
		flame.position = transform.position + segmentOffset + flameOffset + (Vector3.forward * initialDistance * fuseSegments);
		segments [fuseSegments] = flame;
	}
	
	void LateUpdate() {
		var timeMultipler = 1.0f;
		var segmentRatio = (1.0f / segments.Length);
		if(levelTimer != null) {
			timeMultipler = levelTimer.GameTimer / levelTimer.ResetTimer;
		}
		// Maps the GameTimer/ResetTimer ratio into fuseMinPercent..1; with fuseMinPercent 0.2, a
		// ratio of 0.5 gives 0.6.
		timeMultipler = fuseMinPercent + (timeMultipler * (1.0f - fuseMinPercent));
		for(int i = 0; i < segments.Length; i++) {
			if(i == 0) {
				segments[i].position = transform.position + segmentOffset;
			} else {
				var position = segments [i].position;
				var prev = segments [i - 1].position;
				position.y = prev.y;
				var distance = (prev - position).magnitude;
				// Each link owns a 1/Length slice of that value: with 5 entries and 0.5, link 1
				// gets full maxDistance, link 2 half, and links 3 and up 0, collapsing onto their
				// predecessor.
				var max = Mathf.Lerp (0.0f, maxDistance, (timeMultipler - (i * segmentRatio)) / segmentRatio);
				if(distance > max) {
					position = Vector3.MoveTowards(position, prev, distance - max);
				}
				if(i + 1 == segments.Length) {
					position += flameOffset;
				}
				segments[i].position = position;
			}
		}
	}
}
