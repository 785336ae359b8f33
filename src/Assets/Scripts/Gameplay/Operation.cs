namespace Oblarel.Triangle.Gameplay {
	// A touch is undecided (Bifurcation) until it becomes a Link or a Gesture
	public enum Operation {
		/// <summary>
		/// Idle; each control returns here once every press lifts.
		/// </summary>
		None,
		Bifurcation,
		Link,
		Gesture
	}
}
