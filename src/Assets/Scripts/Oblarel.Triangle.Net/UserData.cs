using System.Collections.Generic;
using Oblarel.Triangle.Models;

/// <summary>
/// 與伺服器交換的玩家資料。
/// </summary>
public class UserData
{
	public int point;
	public int numOfTriangles;
	public int prestige;
	public Dictionary<Trait.Type, int> traits = new Dictionary<Trait.Type, int>();
	public List<CustomComponent> ownedComponents = new List<CustomComponent>();
}
