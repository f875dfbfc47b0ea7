// The start: does Revit's part for the legend command. It opens a model file through the stand-in
// for Revit, runs the command as the button does after its dialog, and prints the active view.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Brimeto.Ribbon.LeGen;

namespace Example;

internal static class Program {
    /// <summary>
    /// Exits with 2 on a bad argument, 1 when the command does not succeed and 0 when it does, and
    /// prints the command's result and message either way.
    /// </summary>
    private static int Main(string[] args) {
        if (args.Length == 0) {
            Console.Error.WriteLine("usage: Example.exe MODEL [VIEW NAME]");
            return 2;
        }

        // The application starts with no document, and opening the model makes it the active one
        // that the command reads.
        var uiApp = new UIApplication();
        var doc = uiApp.OpenAndActivateDocument(args[0]).Document;
        if (args.Length > 1) {
            // The view name must match exactly, case included, and the first view with that name
            // is taken.
            var view = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().FirstOrDefault(x => x.Name == args[1]);
            if (view == null) {
                Console.Error.WriteLine($"No view named \"{args[1]}\" in {args[0]}");
                return 2;
            }
            // Activating the view before the run makes it the view the command works on; with no
            // name given, the view that is active after opening is used.
            uiApp.ActiveUIDocument.RequestViewChange(view);
        }

        var message = "";
        // The command may write into message, so it is passed by reference and printed beside the
        // result.
        var result = new ConvertFiltersToLegend().Run(new ExternalCommandData { Application = uiApp }, ref message);
        Console.WriteLine($"{result} {message}");

        // Read after the run, since the command may have activated another view.
        var activeView = uiApp.ActiveUIDocument.ActiveView;
        Console.WriteLine($"Active view: {activeView.Name}");
        // Only elements owned by the active view are listed, and the switch prints text notes,
        // detail lines and filled regions and skips every other kind.
        foreach (var e in new FilteredElementCollector(doc, activeView.Id)) {
            var ovr = activeView.GetElementOverrides(e.Id);
            switch (e) {
                case TextNote note:
                    var text = note.GetFormattedText();
                    // A style is printed only when it covers the whole text (FormatStatus.All), so
                    // text that is only partly bold shows as plain.
                    Console.WriteLine($"  label \"{note.Text}\" at ({Mm(note.Coord.X)}, {Mm(note.Coord.Y)}) mm"
                                      + (text.GetBoldStatus() == FormatStatus.All ? ", bold" : "")
                                      + (text.GetSuperscriptStatus() == FormatStatus.All ? ", superscript" : ""));
                    break;
                case DetailCurve:
                    Console.WriteLine($"  key: detail line, line {Look(doc, ovr.ProjectionLineColor, ovr.ProjectionLinePatternId)}");
                    break;
                case FilledRegion:
                    Console.WriteLine($"  key: filled region, foreground {Look(doc, ovr.SurfaceForegroundPatternColor, ovr.SurfaceForegroundPatternId)}"
                                      + $", background {Look(doc, ovr.SurfaceBackgroundPatternColor, ovr.SurfaceBackgroundPatternId)}");
                    break;
            }
        }

        return result == Result.Succeeded ? 0 : 1;
    }

    /// <summary>
    /// Converts feet to millimetres with at most two decimals: 0.5 ft gives 152.4, and 1/3 ft gives
    /// 101.6.
    /// </summary>
    private static string Mm(double feet) => UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Millimeters).ToString("0.##");

    /// <summary>
    /// A pattern id that resolves to no element prints as "none".
    /// </summary>
    private static string Look(Document doc, Color color, ElementId patternId) =>
        $"colour {color.Red} {color.Green} {color.Blue}, pattern {doc.GetElement(patternId)?.Name ?? "none"}";
}
