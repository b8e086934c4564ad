namespace trex.src
{
    /// <summary>
    /// How an AudioControl draws its value: as a wheel or a slider; RANGE and BAR draw the value text only.
    /// </summary>
    public enum VISUALISATION
    {
        WHEEL,
        SLIDER,
        RANGE,
        BAR
    }
}
