/*
 * Holds the sizes, text type and display choices used to draw legend entries, with lengths kept in
 * Revit internal units and converted from millimetres. Key height, key length and override type
 * are static, so they are shared by every instance and by the drawing code in EvraRoUtils.
 * Creating an instance overwrites KeyHeight from the text size found in its document.
 */
using Autodesk.Revit.DB;

namespace Brimeto.Ribbon.LeGen;

public class EvraRodOptions {
    public double KeySpace { get; private set; } = ToRvtUnits(3);

    /// <summary>
    ///     The Space between the rectangle and the note, Used as pseudo ratio for displacement as multiple of Keyheight
    /// </summary>
    public static double DisplacementFactor { get; } = 2;
    public static double KeyHeight { get; set; } = ToRvtUnits(5); //mm rectangle height

    /// <summary>
    /// Needs to public because doesn't work when cousing from intllisense
    /// </summary>
    public static double internalKeyLength = ToRvtUnits(20); //mm rectangle base


    public bool HasUnpinnedElements { get; set; } = false;

    /// <summary>
    /// The order matters: TextNoteTypeId must be set before SetTextSize reads that type. Getting
    /// the id may duplicate the default text type, which Revit allows only inside an open
    /// transaction.
    /// </summary>
    public EvraRodOptions(Document doc) {
        TextNoteTypeId = EvraRoUtils.CreateNORRALINTextnoteType(doc);
        ParameterToShow = new(doc, BuiltInParameter.ALL_MODEL_TYPE_NAME);
        SetTextSize(doc);
    }

    private void SetTextSize(Document doc) {
        var textNoteElementType = doc.GetElement(TextNoteTypeId) as ElementType;
        var textSizeParam =
            textNoteElementType.get_Parameter(BuiltInParameter.TEXT_SIZE);

        if (textSizeParam != null) {

            // Key sizes follow the text size. For example, a text size of 2.5 mm gives a key
            // height of 5 mm and a key space of 3.75 mm. Without the parameter the defaults stay
            // and TextSize remains 0.
            TextSize = textSizeParam.AsDouble();
            KeyHeight = TextSize * 2;
            KeySpace = TextSize * 1.5;
        }
    }

    /// <summary>
    /// Display length in MM
    /// </summary>
    public static double KeyLength {
        get => FromRvtUnits(internalKeyLength);
        set => internalKeyLength = ToRvtUnits(value);
    }

    private static double ToRvtUnits(double d) {
        return UnitUtils.ConvertToInternalUnits(d, UnitTypeId.Millimeters);
    }

    private static double FromRvtUnits(double d) {
        return UnitUtils.ConvertFromInternalUnits(d, UnitTypeId.Millimeters);
    }

    public ElementId TextNoteTypeId {
        get;
        private set;
    }

    public double TextSize { get; private set; }
    internal NORRALINParameter ParameterToShow { get; set; }

    private bool _filterNameIsChecked = true;
    private bool _paramIsChecked = false;

    /// <summary>
    /// Together the two setters keep at least one flag true. Clearing this flag is ignored while
    /// ParamIsChecked is false, and the other setter does the same in reverse.
    /// </summary>
    public bool FilterNameIsChecked {
        get => _filterNameIsChecked;
        set {
            if (_paramIsChecked || value) {
                _filterNameIsChecked = value;
            }
        }
    }

    public bool ParamIsChecked {
        get => _paramIsChecked;
        set {
            if (_filterNameIsChecked || value) {
                _paramIsChecked = value;
            }
        }
    }

    public static OverrideType OvrType {
        get;
        set;
    } = OverrideType.ProjectionLine;
}
