/*
 * GoTo builds a cell path with FindPath and hands it to Update, which moves along it each frame
 * and, after the last cell, stops the walk animation and sends OnFinish to the target. StopNow
 * drops the path and the target without sending anything. The walking flag keeps a GoTo made
 * mid-walk from restarting the walk animation.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Walks its avatar over SceneManager's walkable grid and tells the listener "OnFinish" on arrival.
/// </summary>
public class PathFinder : MonoBehaviour
{
	// World units per second
	public float speed = 2f;

	GameObject listener;
	List<int[]> path = new List<int[]>();
	bool walking = false;

	CharacterAnimatorMecanim animatorMecanim;
	CharacterAnimator animator;

	static readonly int[] stepX = { 1, -1, 0, 0 };
	static readonly int[] stepY = { 0, 0, 1, -1 };

	void Awake()
	{
		animatorMecanim = GetComponentInChildren<CharacterAnimatorMecanim>();
		animator = GetComponentInChildren<CharacterAnimator>();
	}

	/// <summary>
	/// force: walk there even when the cell is blocked or no path is found (missions must always arrive).
	/// </summary>
	public void GoTo(GameObject target, int[] cell, bool force)
	{
		List<int[]> newPath = FindPath(Utils.WorldToISOCell(transform.position), cell, force);
		if (newPath == null)
		{
			if (!force)
			{
				return;
			}
			// Forced with no path found, the avatar heads straight to the cell, crossing anything
			// in between.
			newPath = new List<int[]> { new int[] { cell[0], cell[1] } };
		}

		listener = target;
		path = newPath;
		// A GoTo made mid-walk replaces the path and the listener, so the earlier listener never
		// gets OnFinish.
		if (!walking)
		{
			walking = true;
			SetWalking(true);
		}
	}

	public void StopNow()
	{
		path.Clear();
		listener = null;
		if (walking)
		{
			walking = false;
			SetWalking(false);
		}
	}

	void Update()
	{
		if (!walking)
		{
			return;
		}

		// step is this frame's distance budget and may be spent over several cells: speed 2 and
		// deltaTime 0.1 give 0.2; with 0.15 left to the next cell, that cell is reached and
		// removed, and the remaining 0.05 moves toward the following one.
		float step = speed * Time.deltaTime;
		while (path.Count > 0)
		{
			Vector3 next = Utils.IsoCellToWorld(path[0]);
			float dx = next.x - transform.position.x;
			if (Mathf.Abs(dx) > 0.001f)
			{
				// 0 = facing left, 180 = facing right (as MissionActionWalk orients)
				transform.localRotation = Quaternion.Euler(0f, dx > 0 ? 180f : 0f, 0f);
			}
			float distance = Vector3.Distance(transform.position, next);
			transform.position = Vector3.MoveTowards(transform.position, next, step);
			if (distance > step)
			{
				return;
			}
			step -= distance;
			path.RemoveAt(0);
		}

		walking = false;
		SetWalking(false);
		// The listener is cleared before the message, so a GoTo made inside OnFinish keeps its own
		// new listener.
		GameObject target = listener;
		listener = null;
		if (target != null)
		{
			target.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		}
	}

	void SetWalking(bool value)
	{
		if (animatorMecanim != null)
		{
			animatorMecanim.SetAnimationState(value ? AnimationStateMachineMec.WALK : AnimationStateMachineMec.STOP_WALKING);
		}
		if (animator != null)
		{
			animator.SetAnimationState(value ? AnimationStateMachine.WALK : AnimationStateMachine.STOP_WALKING);
			// The Spine animator gets STOP_WALKING and then IDLE.
			if (!value)
			{
				animator.SetAnimationState(AnimationStateMachine.IDLE);
			}
		}
	}

	// Breadth-first search over the iso cells; the path leaves out the start cell.
	List<int[]> FindPath(int[] from, int[] to, bool force)
	{
		bool[,] grid = SceneManager.Instance.GetWalkableTiles();
		if (grid == null)
		{
			return null;
		}
		int w = grid.GetLength(0);
		int h = grid.GetLength(1);
		// A start or goal off the grid gives null; GoTo then walks straight to the cell only when
		// forced.
		if (from[0] < 0 || from[1] < 0 || from[0] >= w || from[1] >= h || to[0] < 0 || to[1] < 0 || to[0] >= w || to[1] >= h)
		{
			return null;
		}
		// A blocked goal is searched for only when forced; the neighbour check below lets the goal
		// be entered even though it is not walkable.
		if (!grid[to[0], to[1]] && !force)
		{
			return null;
		}

		// Cells are numbered x + y * w: in a grid 10 wide, cell (3, 2) is 23.
		int start = from[0] + from[1] * w;
		int goal = to[0] + to[1] * w;
		int[] previous = new int[w * h];
		for (int i = 0; i < previous.Length; i++)
		{
			previous[i] = -1;
		}
		// The start is its own predecessor, so it counts as visited and stops the walk back.
		previous[start] = start;
		Queue<int> open = new Queue<int>();
		open.Enqueue(start);
		while (open.Count > 0 && previous[goal] == -1)
		{
			int current = open.Dequeue();
			for (int d = 0; d < 4; d++)
			{
				int nx = current % w + stepX[d];
				int ny = current / w + stepY[d];
				if (nx < 0 || ny < 0 || nx >= w || ny >= h)
				{
					continue;
				}
				int n = nx + ny * w;
				if (previous[n] == -1 && (grid[nx, ny] || n == goal))
				{
					previous[n] = current;
					open.Enqueue(n);
				}
			}
		}
		if (previous[goal] == -1)
		{
			return null;
		}

		List<int[]> result = new List<int[]>();
		// Walks back from the goal to the start; when the avatar already stands on the goal the
		// path is empty, and the next Update finishes at once and sends OnFinish.
		for (int c = goal; c != start; c = previous[c])
		{
			result.Insert(0, new int[] { c % w, c / w });
		}
		return result;
	}
}
