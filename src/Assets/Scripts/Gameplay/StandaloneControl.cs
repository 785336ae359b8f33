/*
 * Treats the left and right mouse buttons as fingers 0 and 1 and drives the arena's operation
 * state machine from the touch count. DetectInput records which buttons are held. It also
 * re-anchors the drag start whenever the dominant input changes. ExecuteOperation moves the arena
 * between None, Bifurcation, Link and Gesture, calling Scan, Hook or Release on it. In Gesture,
 * PinchOrDrag pans the camera with the mouse, or moves it along its forward axis when the wheel
 * turns.
 */
namespace Oblarel.Triangle.Gameplay {
	using UnityEngine;
	
	public class StandaloneControl : BaseControl {
		public StandaloneControl() : base() {
		}

		public override Vector3 inputPosition {
			get {
				return Input.mousePosition;
			}
		}

		protected override void DetectInput() {
			if(Input.GetMouseButtonDown(0)) {
				fingerIds.Add(0);
			}
			else if(Input.GetMouseButtonUp(0)) {
				fingerIds.Remove(0);
			}
			if(Input.GetMouseButtonDown(1)) {
				fingerIds.Add(1);
			}
			else if(Input.GetMouseButtonUp(1)) {
				fingerIds.Remove(1);
			}
			// The current mouse position becomes the pan anchor, so PinchOrDrag measures from here
			// rather than from an older position.
			if(dominant != lastDominant) {
				lastDominant = dominant;
				lastInputPosition = inputPosition;
			}
		}
		protected override void ExecuteOperation() {
			switch(arena.operation) {
            case Operation.None:
                if (0 < touchCount) {
                    arena.operation = Operation.Bifurcation;
                }
                break;
            case Operation.Bifurcation:
                switch (touchCount) {
                case 0:
                    arena.operation = Operation.None;
                    arena.Release();
                    break;
                case 1:
                    arena.Scan();
                    break;
                default:
                    arena.operation = Operation.Gesture;
                    break;
                }
                break;
            case Operation.Link:
                if (0 < touchCount) {
                    arena.Hook();
                    arena.Scan();
                }
                else {
                    arena.operation = Operation.None;
                    arena.Release();
                }
                break;
            case Operation.Gesture:
                switch (touchCount) {
                // Dropping to a single button ends the gesture here, because Gesture needs at
                // least two held.
                case 0:
                case 1:
                    arena.operation = Operation.None;
                    arena.Release();
                    break;
                default:
                    PinchOrDrag();
                    break;
                }
                break;
			}
		}
		protected override void PinchOrDrag() {
			float mouseWheelDelta = Input.mouseScrollDelta.y;
			mouseWheelDelta *= 50.0f;

			// With no wheel input, both screen points are projected at a depth equal to the
			// negated camera z. Moving the camera by minus their world difference keeps the
			// grabbed point under the cursor.
			if(mouseWheelDelta == 0.0f) {
				Vector3 lo = new Vector3(lastInputPosition.x, lastInputPosition.y, -cameraman.transform.position.z);
				Vector3 li = new Vector3(inputPosition.x, inputPosition.y, -cameraman.transform.position.z);
				Vector3 do_ = cameraman.camera.ScreenToWorldPoint(lo);
				Vector3 di = cameraman.camera.ScreenToWorldPoint(li);
				Vector3 d = di - do_;
				Vector3 p = cameraman.transform.position - d;
				cameraman.MovePosition(p);
			}
			else {
				// t is world units per screen pixel at the camera's distance. For example,
				// distance 10 and fieldOfView 60 give a height of about 11.55. On a 1080-pixel
				// screen, t is about 0.0107, so one wheel step (scaled to 50) moves the camera
				// about 0.53 units.
				float distance = Mathf.Abs(cameraman.transform.position.z);
				float height = 2.0f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
				float t = height / Screen.height;
				Vector3 p = cameraman.transform.position + Vector3.forward * mouseWheelDelta * t;
				cameraman.MovePosition(p);
			}
		}
	}
}
