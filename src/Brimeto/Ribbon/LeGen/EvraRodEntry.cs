/*
 * Gathers what one legend entry shows for a view filter: the filter's name, optionally a parameter
 * value from a matching element type, and the colors and pattern ids of that filter's override in
 * the generating view. Which override fields are read depends on the static
 * EvraRodOptions.OvrType, so it has to be set before entries are built. Every property starts at a
 * default (empty text, black, invalid id) and is replaced only when the view supplies a usable
 * value.
 */
using Autodesk.Revit.DB;


namespace Brimeto.Ribbon.LeGen;

public class EvraRodEntry {
    public string FilterNameValue { get; private set; } = "";
    public string ParameterValue { get; private set; } = "";
    public Color ColorSurface { get; private set; } = new(0, 0, 0);
    public Color ColorBackground { get; private set; } = new(0, 0, 0);
    public string PatternName { get; private set; } = "";
    public ElementId PatternIdForeground { get; private set; } = ElementId.InvalidElementId;
    public ElementId PatternIdBackground { get; private set; } = ElementId.InvalidElementId;

    public EvraRodEntry(View generatingView, ElementId filterId, EvraRodOptions legendOptions) {
        var doc = generatingView.Document;
        FilterElement e = doc.GetElement(filterId) as FilterElement;
        // A filter id that does not resolve to a live FilterElement leaves every property at its
        // default instead of throwing.
        if (e is null || !e.IsValidObject) return;

        SetPatternData(generatingView, filterId);
        FilterNameValue = doc.GetElement(filterId).Name;
        if (legendOptions.ParamIsChecked) ParameterValue = GetParameterValue(legendOptions, doc, filterId);
    }

    private void SetPatternData(View generatingView, ElementId filterId) {
        var pat = generatingView.GetFilterOverrides(filterId);
        Color c1 = null;
        Color c2 = null;
        ElementId pidForeground = ElementId.InvalidElementId;
        ElementId pidBackground = ElementId.InvalidElementId;


        // Line override types fill only the foreground color and pattern, while pattern types also
        // fill the background pair. Any other type leaves all four locals unset, so the defaults
        // remain.
        switch (EvraRodOptions.OvrType) {
            case OverrideType.ProjectionLine:
                c1 = pat.ProjectionLineColor;
                pidForeground = pat.ProjectionLinePatternId;
                break;
            case OverrideType.SurfacePattern:
                c1 = pat.SurfaceForegroundPatternColor;
                c2 = pat.SurfaceBackgroundPatternColor;
                pidForeground = pat.SurfaceForegroundPatternId;
                pidBackground = pat.SurfaceBackgroundPatternId;
                break;
            case OverrideType.CutLine:
                c1 = pat.CutLineColor;
                pidForeground = pat.CutLinePatternId;
                break;
            case OverrideType.CutPattern:
                c1 = pat.CutForegroundPatternColor;
                c2 = pat.CutBackgroundPatternColor;
                pidForeground = pat.CutForegroundPatternId;
                pidBackground = pat.CutBackgroundPatternId;
                break;
            default:
                break;
        }

        // Colors that the override does not set are invalid and are skipped, so the black default
        // stays.
        if (c1 != null && c1.IsValid)
            ColorSurface = c1;

        if (c2 != null && c2.IsValid)
            ColorBackground = c2;

        // A pattern id is kept only if it resolves to an element in the document. PatternName gets
        // that element's name with invalid characters removed.
        if (pidForeground != ElementId.InvalidElementId) {
            var pattForeground = generatingView.Document.GetElement(pidForeground);
            if (pattForeground != null) {
                PatternIdForeground = pidForeground;
                PatternName = Utils.Utils.RemoveInvalidChars(
                    pattForeground.Name);
            }
        }

        if (pidBackground != ElementId.InvalidElementId) {
            var pattBackground = generatingView.Document.GetElement(pidBackground);
            if (pattBackground != null) {
                PatternIdBackground = pidBackground;
            }
        }
    }

    private string GetParameterValue(EvraRodOptions legendOptions, Document doc, ElementId filterId) {
        // Reads the chosen parameter from the first element type that matches the filter's
        // categories and rules. The text falls back from AsString to AsValueString, so a numeric
        // value yields its formatted string. No match, a missing parameter or an empty value gives
        // an empty string.
        Element element = EvraRoUtils.GetMatchObject(doc, filterId);
        string displayText = "";
        if (element is not null) {
            var paramsList = element.ParametersMap;

            if (paramsList.Contains(legendOptions.ParameterToShow.Name)) {
                var valueP = paramsList[legendOptions.ParameterToShow.Name];

                if (valueP.HasValue) {
                    displayText = valueP.AsString();
                    if (displayText is null) {
                        displayText = valueP.AsValueString();
                    }

                    if (displayText is null) {
                        displayText = "";
                    }
                }
            }
        }

        return displayText;
    }
}
