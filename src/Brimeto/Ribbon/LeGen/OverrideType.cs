namespace Brimeto.Ribbon.LeGen;

/// <summary>
/// The group of a filter's overrides that the keys are drawn from.
/// </summary>
public enum OverrideType {
    ProjectionLine,
    SurfacePattern,
    CutLine,
    CutPattern
}
