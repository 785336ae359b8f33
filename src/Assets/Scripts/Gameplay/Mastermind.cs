using UnityEngine;

namespace Oblarel.Triangle.Gameplay
{
	/// <summary>
	/// 主題的主色 (稱讚字樣用)，主題沒有設定時為白色。
	/// </summary>
	public static class Mastermind
	{
		public static Color color
		{
			get
			{
				GraphicalData _data = Customization.GetGraphical("Mastermind");
				return _data != null ? _data.color : Color.white;
			}
		}
	}
}
