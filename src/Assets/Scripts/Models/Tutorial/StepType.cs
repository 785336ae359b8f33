namespace Oblarel.Triangle.Models.Tutorial
{
    /// <summary>
    /// The kind of a tutorial guide step.
    /// </summary>
    public enum StepType
    {
        Dialogue
    }
}
