/*
 * Returns an element id's number as a long, read from its Value property.
 */
using Autodesk.Revit.DB;

namespace Brimeto.Ribbon.Extensions;

public static class ElementIdExtensions {
    public static long GetValue(this ElementId id) => id.Value;
}
