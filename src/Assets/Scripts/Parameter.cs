namespace Oblarel.Triangle
{
    // A player parameter that recovers over time
    public enum Parameter
    {
        /// <summary>
        /// Stamina is the only member, so its underlying value is 0.
        /// </summary>
        Stamina
    }
}
