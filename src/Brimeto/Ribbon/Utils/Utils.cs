/*
 * Gathers small helpers for the add-in: finding the Resources folder beside its assembly, looking
 * up a text note type by name, drawing a rectangle as a curve loop, stripping the characters Revit
 * refuses from names, and showing error or warning task dialogs that differ only in their icon.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Brimeto.Ribbon.Utils;

public static class Utils {
    /// <summary>
    ///     The characters that Revit refuses in element names.
    /// </summary>
    private const string InvalidChars = "\\:{}[]|;<>?`~";

    /// <summary>
    ///     The Resources folder beside the add-in's assembly.
    /// </summary>
    public static string GetPathToBundleResources(UIApplication uiApp) {
        return Path.Combine(Path.GetDirectoryName(typeof(Utils).Assembly.Location), "Resources");
    }

    public static TextNoteType GetTextNoteTypeByName(Document doc, string name) {
        // Gives the first type whose name matches exactly, or null when none does.
        return new FilteredElementCollector(doc).OfClass(typeof(TextNoteType))
            .Cast<TextNoteType>()
            .FirstOrDefault(x => x.Name == name);
    }

    /// <summary>
    ///     A closed loop from (0,0) to (width,height).
    /// </summary>
    public static CurveLoop CreateRectangle(double width, double height) {
        var corners = new List<XYZ> {
            new(0, 0, 0), new(width, 0, 0), new(width, height, 0), new(0, height, 0)
        };
        // Each corner is joined to the next, and (i + 1) % 4 sends the last corner back to the
        // first: width 2 and height 1 give sides ending at (2,0), (2,1), (0,1) and (0,0).
        var sides = corners.Select((x, i) => (Curve)Line.CreateBound(x, corners[(i + 1) % corners.Count]));
        return CurveLoop.Create(sides.ToList());
    }

    public static string RemoveInvalidChars(string name) {
        // Drops each listed character and keeps the rest in order, so "Plan:1 [A]" becomes "Plan1
        // A".
        return new string(name.Where(x => !InvalidChars.Contains(x)).ToArray());
    }

    public static void ShowErrorTD(string title, string message, string helpLink) {
        ShowTD(title, message, helpLink, TaskDialogIcon.TaskDialogIconError);
    }

    public static void ShowWarningTD(string title, string message, string helpLink) {
        ShowTD(title, message, helpLink, TaskDialogIcon.TaskDialogIconWarning);
    }

    private static void ShowTD(string title, string message, string helpLink, TaskDialogIcon icon) {
        var dialog = new TaskDialog(title) {
            MainInstruction = message,
            MainIcon = icon,
            FooterText = helpLink
        };
        dialog.Show();
    }
}
