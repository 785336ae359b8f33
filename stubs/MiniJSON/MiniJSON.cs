// Stand-in for the MiniJSON library: the game only imports its namespace (`using MiniJSON;` in TimeView.cs) and uses
// nothing from it; a `using` of a namespace from a referenced assembly needs a type in it, so this empty class is all.
namespace MiniJSON
{
    public static class Json { }
}
