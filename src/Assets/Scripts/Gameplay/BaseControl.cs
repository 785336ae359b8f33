/*
 * Base for input controls: it holds the arena and camera, and a list of pressed finger ids whose
 * first entry is the dominant one, with -1 meaning none. Initialize must run before Update; each
 * Update detects input, runs the operation, and then records the input position for the next
 * frame's comparison.
 */
namespace Oblarel.Triangle.Gameplay {
	using System.Collections.Generic;

	using UnityEngine;

	using Oblarel.Triangle.Capture;

	// Keeps the pressed fingers; each frame advances arena.operation
	public abstract class BaseControl {
		protected BaseArena arena;
		protected Cameraman cameraman;
		protected Camera camera;

		protected List<int> fingerIds;
		protected int lastDominant;
		protected Vector3 lastInputPosition;

		protected BaseControl() {
			fingerIds = new List<int>();
			lastDominant = -1;
		}

		public abstract Vector3 inputPosition {
			get;
		}

		protected int dominant {
			get {
				return fingerIds.Count > 0 ? fingerIds[0] : -1;
			}
		}

		protected int touchCount {
			get {
				return fingerIds.Count;
			}
		}

		public void Initialize(BaseArena _arena) {
			arena = _arena;
			cameraman = _arena.cameraman;
			camera = cameraman.camera;
		}

		public void Update() {
			DetectInput();
			ExecuteOperation();
			lastInputPosition = inputPosition;
		}

		public void ResetInput() {
			fingerIds.Clear();
			lastDominant = -1;
			lastInputPosition = inputPosition;
		}

		protected abstract void DetectInput();
		protected abstract void ExecuteOperation();
		protected abstract void PinchOrDrag();
	}
}
