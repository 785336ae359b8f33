namespace Oblarel.Triangle
{
    // Z: the mouse, on the standalone build
    public enum ControlMode
    {
        /// <summary>
        /// Members keep implicit values 0, 1, 2. Reordering changes any stored number.
        /// </summary>
        A,
        B,
        Z
    }
}
