/// <summary>
/// Colour kinds, holding a single member, kFail, fixed at -1.
/// </summary>
public enum ColourTypes
{
    kFail    = -1,
}
