using UnityEngine;

namespace Oblarel.Triangle.Gameplay
{
	// The theme's main colour (for the praise words); white when the theme sets none
	public static class Mastermind
	{
		public static Color color
		{
			get
			{
				// Looked up again on every read; nothing is cached.
				GraphicalData _data = Customization.GetGraphical("Mastermind");
				return _data != null ? _data.color : Color.white;
			}
		}
	}
}
