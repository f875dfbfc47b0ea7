// The stand-in for Revit (Autodesk.Revit.DB, .Creation): Revit is a host program that these
// machines lack. A document is an in-memory list of elements, read from a model file (ModelFile.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB {
    public class Document {
        private readonly List<Element> elements = new();
        private readonly Application application;
        private long nextId = 1;
        private bool closed;
        internal readonly Dictionary<ElementTypeGroup, ElementId> defaultTypeIds = new();

        internal Document(Application application, string filePath) {
            this.application = application;
            FilePath = filePath;
            PathName = filePath;
            Create = new Creation.Document(this);
        }

        /// <summary>The model file that the document was read from.</summary>
        internal string FilePath { get; }
        internal IEnumerable<Element> Elements => elements;
        public View ActiveView { get; internal set; }
        public string PathName { get; internal set; }
        // The stand-in opens no model detached from its central model.
        public bool IsDetached => false;
        public BindingMap ParameterBindings { get; } = new();
        public Creation.Document Create { get; }

        public Element GetElement(ElementId id) => elements.FirstOrDefault(x => x.Id == id);

        /// <summary>Deleting a view deletes the elements that it owns too.</summary>
        public ICollection<ElementId> Delete(ElementId elementId) {
            var deleted = elements.Where(x => x.Id == elementId || x.OwnerViewId == elementId).ToList();
            if (deleted.Count == 0) throw new ArgumentException("The element does not exist in the document.");
            elements.RemoveAll(deleted.Contains);
            return deleted.Select(x => x.Id).ToList();
        }

        public ElementId GetDefaultElementTypeId(ElementTypeGroup defaultTypeId) =>
            defaultTypeIds.TryGetValue(defaultTypeId, out var id) ? id : ElementId.InvalidElementId;

        public bool Close(bool saveModified) {
            if (application.ActiveDocument == this)
                throw new InvalidOperationException("The active document cannot be closed.");
            closed = true;
            application.Documents.documents.Remove(this);
            return true;
        }

        internal bool Contains(Element element) => !closed && elements.Contains(element);

        internal T Add<T>(T element) where T : Element {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            elements.Add(element);
            return element;
        }
    }

    public enum TransactionStatus { Started, Committed, RolledBack }

    /// <summary>Keeps no undo: changes take effect at once, and RollBack restores nothing.</summary>
    public class Transaction : IDisposable {
        /// <summary>
        /// Ignores its document, and nothing checks that a transaction is open, unlike Revit, which
        /// throws when a document is changed outside one.
        /// </summary>
        public Transaction(Document document) { }
        public TransactionStatus Start() => TransactionStatus.Started;
        public TransactionStatus Start(string transactionName) => Start();
        public TransactionStatus Commit() => TransactionStatus.Committed;
        public TransactionStatus RollBack() => TransactionStatus.RolledBack;
        public void Dispose() { }
    }

    /// <summary>Narrows itself in place and returns itself, as Revit's collector does.</summary>
    public class FilteredElementCollector : IEnumerable<Element> {
        private List<Element> elements;
        public FilteredElementCollector(Document document) { elements = document.Elements.ToList(); }
        public FilteredElementCollector(Document document, ElementId viewId) {
            // Keeps only the elements owned by the view, unlike Revit, whose view collector
            // returns every element visible in the view, model elements included.
            elements = document.Elements.Where(x => x.OwnerViewId == viewId).ToList();
        }
        public FilteredElementCollector OfClass(Type type) => Narrow(type.IsInstanceOfType);
        public FilteredElementCollector WhereElementIsElementType() => Narrow(x => x is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Narrow(x => x is not ElementType);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Narrow(filter.PassesFilter);
        public IList<Element> ToElements() => elements.ToList();
        public int GetElementCount() => elements.Count;
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        private FilteredElementCollector Narrow(Func<Element, bool> passes) {
            elements = elements.Where(passes).ToList();
            return this;
        }
    }

    public abstract class ElementFilter {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementMulticategoryFilter : ElementFilter {
        private readonly ICollection<ElementId> categoryIds;
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) { this.categoryIds = categoryIds; }
        public override bool PassesFilter(Element element) => element.Category != null && categoryIds.Contains(element.Category.Id);
    }

    /// <summary>A view filter's rule: the element's parameter of that name has that value.</summary>
    public class ElementParameterFilter : ElementFilter {
        private readonly string parameterName, value;
        internal ElementParameterFilter(string parameterName, string value) {
            this.parameterName = parameterName;
            this.value = value;
        }
        public override bool PassesFilter(Element element) =>
            element.parameters.TryGetValue(parameterName, out var parameter) && parameter.AsValueString() == value;
    }

    public static class ParameterFilterUtilities {
        /// <summary>The parameters that every element type of those categories carries.</summary>
        public static ICollection<ElementId> GetFilterableParametersInCommon(Document aDoc, ICollection<ElementId> categories) {
            var types = new FilteredElementCollector(aDoc).WherePasses(new ElementMulticategoryFilter(categories))
                .WhereElementIsElementType().ToElements();
            if (types.Count == 0) return new List<ElementId>();
            return types.Select(x => x.parameters.Values.Select(p => p.Id)).Aggregate((a, b) => a.Intersect(b)).ToList();
        }
    }

    public class CopyPasteOptions { }

    public static class ElementTransformUtils {
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy,
            Document destinationDocument, Transform transform, CopyPasteOptions options) {
            // Ignores the transform and options, so copies keep their positions, unlike Revit,
            // which applies the transform to each copy.
            return elementsToCopy.Select(id => destinationDocument.Add(sourceDocument.GetElement(id).Copy()).Id).ToList();
        }
    }

    public class ForgeTypeId {
        internal ForgeTypeId(double perFoot) { PerFoot = perFoot; }
        internal double PerFoot { get; }
    }

    public static class UnitTypeId {
        public static ForgeTypeId Millimeters { get; } = new(304.8);
    }

    /// <summary>Lengths are held in feet, Revit's internal unit.</summary>
    public static class UnitUtils {
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / unitTypeId.PerFoot;
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * unitTypeId.PerFoot;
    }

    public class XYZ {
        public XYZ(double x, double y, double z) {
            X = x;
            Y = y;
            Z = z;
        }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class Transform {
        private XYZ origin;
        public static Transform CreateTranslation(XYZ vector) => new() { origin = vector };
        internal XYZ OfPoint(XYZ point) => new(point.X + origin.X, point.Y + origin.Y, point.Z + origin.Z);
    }

    public abstract class Curve {
        private readonly XYZ start, end;
        internal Curve(XYZ start, XYZ end) {
            this.start = start;
            this.end = end;
        }
        public Curve CreateTransformed(Transform transform) => new Line(transform.OfPoint(start), transform.OfPoint(end));
    }

    public class Line : Curve {
        internal Line(XYZ start, XYZ end) : base(start, end) { }
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new(endpoint1, endpoint2);
    }

    public class CurveLoop : IEnumerable<Curve> {
        private List<Curve> curves;
        public static CurveLoop Create(IList<Curve> curves) => new() { curves = curves.ToList() };
        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform) =>
            Create(loop.Select(x => x.CreateTransformed(transform)).ToList());
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.Creation {
    using Autodesk.Revit.DB;

    public class Document {
        private readonly DB.Document document;
        internal Document(DB.Document document) { this.document = document; }
        /// <summary>
        /// Ignores geometryCurve, so the detail curve holds no geometry, unlike Revit, which draws
        /// it along the given curve.
        /// </summary>
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve) => document.Add(new DetailCurve(view));
    }
}
