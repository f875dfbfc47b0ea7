// The stand-in for Revit (Autodesk.Revit.DB): Revit is a host program that these machines lack.
// An in-memory model with only the members that the add-in, its tests and the example call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB {
    public enum BuiltInParameter { ALL_MODEL_DESCRIPTION = -1004, TEXT_SIZE = -1003, ALL_MODEL_TYPE_NAME = -1002, INVALID = -1 }

    public enum BuiltInCategory { OST_Walls = -2000, OST_Doors, OST_Floors, OST_Lines, OST_DetailComponents, OST_TextNotes }

    public enum ViewType { FloorPlan, Section, Legend, Schedule, DrawingSheet }

    public enum ViewDuplicateOption { Duplicate }

    public enum ElementTypeGroup { TextNoteType, FilledRegionType }

    public enum FormatStatus { None, All }

    public class ElementId : IEquatable<ElementId> {
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInParameter id) : this((long)id) { }
        public ElementId(BuiltInCategory id) : this((long)id) { }
        public static ElementId InvalidElementId { get; } = new(-1);
        public long Value { get; }
        public bool Equals(ElementId other) => other is not null && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(ElementId left, ElementId right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(ElementId left, ElementId right) => !(left == right);
    }

    public class Category {
        internal Category(BuiltInCategory category) { Id = new ElementId(category); }
        public ElementId Id { get; }
    }

    public class ElementSet { }

    public class CategorySet { }

    public class Element {
        private ElementId typeId = ElementId.InvalidElementId;
        // Keyed by a BuiltInParameter's name or a project parameter's name, as in the model files.
        internal Dictionary<string, Parameter> parameters = new();
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string Name { get; set; }
        public Document Document { get; internal set; }
        public Category Category { get; internal set; }
        public bool Pinned { get; set; }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public bool IsValidObject => Document != null && Document.Contains(this);
        public ParameterMap ParametersMap => new(parameters.Values);
        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameters.TryGetValue(parameterId.ToString(), out var parameter) ? parameter : null;
        public ElementId GetTypeId() => typeId;
        public void ChangeTypeId(ElementId typeId) { this.typeId = typeId; }
        internal virtual Element Copy() {
            var copy = (Element)MemberwiseClone();
            copy.parameters = new(parameters);
            return copy;
        }
    }

    public class ElementType : Element {
        /// <summary>
        /// Revit needs an open transaction for this and throws when the name is already taken. This
        /// stub needs no transaction and copies the type under any name, even one that another
        /// element already has.
        /// </summary>
        public ElementType Duplicate(string name) {
            var copy = (ElementType)Copy();
            copy.Name = name;
            return Document.Add(copy);
        }
    }

    public class TextNoteType : ElementType { }

    public class FilledRegionType : ElementType {
        public ElementId ForegroundPatternId { get; set; } = ElementId.InvalidElementId;
        public Color ForegroundPatternColor { get; set; } = new(0, 0, 0);
    }

    public class FillPattern {
        internal FillPattern(bool isSolidFill) { IsSolidFill = isSolidFill; }
        public bool IsSolidFill { get; }
    }

    public class FillPatternElement : Element {
        private readonly FillPattern fillPattern;
        internal FillPatternElement(FillPattern fillPattern) { this.fillPattern = fillPattern; }
        public FillPattern GetFillPattern() => fillPattern;
    }

    public class LinePatternElement : Element { }

    public class Definition {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public class ParameterElement : Element {
        private readonly Definition definition;
        internal ParameterElement(Definition definition) { this.definition = definition; }
        public Definition GetDefinition() => definition;
    }

    public abstract class Binding { }

    public class InstanceBinding : Binding { }

    public class TypeBinding : Binding { }

    public class BindingMap {
        internal readonly Dictionary<Definition, Binding> bindings = new();
        public Binding this[Definition key] => bindings.TryGetValue(key, out var binding) ? binding : null;
    }

    public class Parameter {
        private readonly string text;
        private readonly double? number;
        internal Parameter(ElementId id, Definition definition, string text, double? number = null) {
            Id = id;
            Definition = definition;
            this.text = text;
            this.number = number;
        }
        internal ElementId Id { get; }
        public Definition Definition { get; }
        public bool HasValue => text != null || number != null;
        public string AsString() => text;
        /// <summary>
        /// Revit formats a value string with the project's units. This stub gives the text, or else
        /// the stored number in invariant culture with no unit, so a number 0.01 comes back as
        /// "0.01".
        /// </summary>
        public string AsValueString() => text ?? number?.ToString(CultureInfo.InvariantCulture);
        public double AsDouble() => number ?? 0;
    }

    public class ParameterMap {
        private readonly Dictionary<string, Parameter> byName;
        internal ParameterMap(IEnumerable<Parameter> parameters) { byName = parameters.ToDictionary(x => x.Definition.Name); }
        public bool Contains(string key) => byName.ContainsKey(key);
        public Parameter this[string name] => byName[name];
    }

    public static class LabelUtils {
        private static readonly Dictionary<BuiltInParameter, string> labels = new() {
            [BuiltInParameter.ALL_MODEL_DESCRIPTION] = "Description",
            [BuiltInParameter.TEXT_SIZE] = "Text Size",
            [BuiltInParameter.ALL_MODEL_TYPE_NAME] = "Type Name"
        };
        /// <summary>
        /// Only these three parameters have labels here, so any other, INVALID included, throws
        /// KeyNotFoundException. Revit gives labels for the built-in parameters in general.
        /// </summary>
        public static string GetLabelFor(BuiltInParameter builtInParameter) => labels[builtInParameter];
    }

    public class FilterElement : Element { }

    public class ParameterFilterElement : FilterElement {
        private readonly ICollection<ElementId> categories;
        private readonly ElementFilter filter;
        internal ParameterFilterElement(ICollection<ElementId> categories, ElementFilter filter) {
            this.categories = categories;
            this.filter = filter;
        }
        public ICollection<ElementId> GetCategories() => categories.ToList();
        public ElementFilter GetElementFilter() => filter;
    }

    public class Color {
        public Color(byte red, byte green, byte blue) {
            Red = red;
            Green = green;
            Blue = blue;
        }
        internal static Color Invalid { get; } = new(0, 0, 0) { IsValid = false };
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsValid { get; private set; } = true;
    }

    /// <summary>
    /// Unset colours are invalid and unset patterns are InvalidElementId; the model files set the
    /// properties by name.
    /// </summary>
    public class OverrideGraphicSettings {
        public Color ProjectionLineColor { get; private set; } = Color.Invalid;
        public ElementId ProjectionLinePatternId { get; private set; } = ElementId.InvalidElementId;
        public Color SurfaceForegroundPatternColor { get; private set; } = Color.Invalid;
        public Color SurfaceBackgroundPatternColor { get; private set; } = Color.Invalid;
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color CutLineColor { get; private set; } = Color.Invalid;
        public ElementId CutLinePatternId { get; private set; } = ElementId.InvalidElementId;
        public Color CutForegroundPatternColor { get; private set; } = Color.Invalid;
        public Color CutBackgroundPatternColor { get; private set; } = Color.Invalid;
        public ElementId CutForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public ElementId CutBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        public OverrideGraphicSettings SetProjectionLinePatternId(ElementId linePatternId) { ProjectionLinePatternId = linePatternId; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { SurfaceBackgroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId) { SurfaceForegroundPatternId = fillPatternId; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId fillPatternId) { SurfaceBackgroundPatternId = fillPatternId; return this; }
    }

    public class View : Element {
        private List<ElementId> filters = new();
        private Dictionary<ElementId, OverrideGraphicSettings> filterOverrides = new();
        private Dictionary<ElementId, OverrideGraphicSettings> elementOverrides = new();
        public ViewType ViewType { get; internal set; }
        public int Scale { get; set; } = 100;
        public ICollection<ElementId> GetFilters() => filters.ToList();
        public OverrideGraphicSettings GetFilterOverrides(ElementId filterElementId) => filterOverrides[filterElementId];
        internal void AddFilter(ElementId filterElementId, OverrideGraphicSettings settings) {
            filters.Add(filterElementId);
            filterOverrides[filterElementId] = settings;
        }
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) {
            elementOverrides[elementId] = overrideGraphicSettings;
        }
        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            elementOverrides.TryGetValue(elementId, out var settings) ? settings : new();
        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet;
        // Every view that the stand-in holds can be duplicated.
        public bool CanViewBeDuplicated(ViewDuplicateOption duplicateOption) => true;
        /// <summary>Copies the view without the elements that it owns, as Revit's plain duplicate does.</summary>
        public ElementId Duplicate(ViewDuplicateOption duplicateOption) {
            var copy = (View)Copy();
            // Revit gives a copied view a name that is not yet in use. This stub always appends "
            // Copy 1", so duplicating the same view twice leaves two views with the same name.
            copy.Name = Name + " Copy 1";
            return Document.Add(copy).Id;
        }
        internal override Element Copy() {
            var copy = (View)base.Copy();
            copy.filters = new(filters);
            copy.filterOverrides = new(filterOverrides);
            // The elements that the view owns are not copied, so neither are their overrides.
            copy.elementOverrides = new();
            return copy;
        }
    }

    public class DetailCurve : Element {
        internal DetailCurve(View view) {
            OwnerViewId = view.Id;
            Category = new Category(BuiltInCategory.OST_Lines);
        }
    }

    public class FilledRegion : Element {
        /// <summary>
        /// The boundaries are ignored, so the region gets no geometry and its loops are never
        /// checked, whereas Revit builds the region from them and rejects invalid loops. Neither
        /// the type id nor the view id is checked here.
        /// </summary>
        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries) {
            var region = new FilledRegion { OwnerViewId = viewId, Category = new Category(BuiltInCategory.OST_DetailComponents) };
            region.ChangeTypeId(typeId);
            return document.Add(region);
        }
    }

    public class FormattedText {
        /// <summary>
        /// One flag per status covers the whole text, with no ranges. So the stub never reports a
        /// status that holds for only part of the text, as Revit can.
        /// </summary>
        private bool bold, superscript;
        public void SetBoldStatus(bool isBold) { bold = isBold; }
        public void SetSuperscriptStatus(bool isSuperscript) { superscript = isSuperscript; }
        public FormatStatus GetBoldStatus() => bold ? FormatStatus.All : FormatStatus.None;
        public FormatStatus GetSuperscriptStatus() => superscript ? FormatStatus.All : FormatStatus.None;
        internal FormattedText Clone() => (FormattedText)MemberwiseClone();
    }

    public class TextNote : Element {
        private FormattedText formattedText = new();
        public string Text { get; set; }
        public XYZ Coord { get; private set; }
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId) {
            var note = new TextNote {
                OwnerViewId = viewId, Coord = position, Text = text, Category = new Category(BuiltInCategory.OST_TextNotes)
            };
            note.ChangeTypeId(typeId);
            return document.Add(note);
        }
        public FormattedText GetFormattedText() => formattedText.Clone();
        public void SetFormattedText(FormattedText formattedText) { this.formattedText = formattedText.Clone(); }
    }
}
