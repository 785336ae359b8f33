namespace Oblarel.Triangle.Gameplay {
	/// <summary>
	/// 觸控的操作：按下後先未定 (Bifurcation)，再成為連線 (Link) 或手勢 (Gesture)。
	/// </summary>
	public enum Operation {
		None,
		Bifurcation,
		Link,
		Gesture
	}
}
