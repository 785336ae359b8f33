using UnityEngine;

namespace Oblarel.Triangle.Gameplay.Dynamic
{
	/// <summary>
	/// 場上的點。
	/// </summary>
	public class Dot : MonoBehaviour
	{
		public enum Code
		{
			None = -1,
			Regular_A,
			Regular_B,
			Regular_C,
			Regular_D,
			Regular_E,
			Bonus,
			Killer,
			Wild
		}
	}

	/// <summary>
	/// 主題中點的外觀。
	/// </summary>
	public class DotData : GraphicalData
	{
		public Dot.Code code;
		public Color32 tint32;
	}
}
