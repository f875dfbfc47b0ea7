using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Brimeto.Ribbon.Resources;
using Brimeto.Ribbon.Utils;

namespace Brimeto.Ribbon.LeGen;

/// <summary>
/// Legend tools use only static state, so the override type and key sizes set in EvraRodOptions
/// apply to every entry created afterwards.
/// </summary>
public class EvraRoUtils {
    private static string FRTName { get; } = "NORRALIN";
    private static string TTName { get; } = "NORRALIN";
    public static string EvraRodViewPrefix { get; } = "EvraRod - ";

    /// <summary>
    /// The template document is opened in the background so the legend can be copied from it; the
    /// target stays active, and the template is closed again even when the copy fails.
    /// </summary>
    public static string CopyLegendFromBundle(UIApplication uiApp) {
        var targetDoc = uiApp.ActiveUIDocument.Document;
        var resourcesFolder = Utils.Utils.GetPathToBundleResources(uiApp);
        var bundleLegend = Path.Combine(resourcesFolder, "res.rvt");
        var sourceDoc = uiApp.Application.OpenDocumentFile(bundleLegend);
        try {
            // If the template holds no duplicable legend, CopyLegend returns null and reading Name
            // here throws. The copy's name is returned: the target may have renamed it.
            return CopyLegend(sourceDoc, targetDoc).Name;
        }
        finally {
            sourceDoc.Close(false);
        }

    }

    public static List<View> GetAllViewLegends(Document doc) {
        return new FilteredElementCollector(doc).OfClass(typeof(View))
            .WhereElementIsNotElementType()
            .Cast<View>()
            .Where(x => x.ViewType == ViewType.Legend)
            .Where(x => x.CanViewBeDuplicated(ViewDuplicateOption.Duplicate)).ToList();
    }

    public static View CopyLegend(Document sourceDoc, Document targetDoc) {
        using(Transaction t = new Transaction(targetDoc)) {
            // Only the first duplicable legend of the source is copied; when none exists, no
            // transaction is started and null is returned.
            View legendView = GetAllViewLegends(sourceDoc).FirstOrDefault();
            List<ElementId> legendViewIdsToCopy = new();
            if (legendView != null) {
                legendViewIdsToCopy.Add(legendView.Id);
                t.Start(LocalisedTexts.ImportLegendTransactionName);
                var copiedIds = ElementTransformUtils.CopyElements(sourceDoc, legendViewIdsToCopy, targetDoc, null, null);
                t.Commit();
                // The copy made in the target is returned, not the source's view.
                return targetDoc.GetElement(copiedIds.First()) as View;
            }

            return null;
        }
    }

    /// <summary>
    /// Appends "(1)", "(2)" and so on until the name is unused, so with "A" and "A(1)" taken the
    /// result is "A(2)". A null start is treated as empty only on the first check.
    /// </summary>
    public static string GetUniqueName(string startingName, List<string> usedNames) {
        string newName = startingName ?? "";
        int c = 1;
        while (usedNames.Contains(newName)) {
            newName = startingName + $"({c})";
            c++;
        }
        return newName;
    }

    /// <summary>
    ///     Gets solid fill pattern existing on document or null if not found
    /// </summary>
    /// <param name="doc"> Revit document where to find the solid pattern </param>
    /// <returns> FillpatternElement </returns>
    public static FillPatternElement GetSolidFillPattern(Document doc) {
        var fpCol = new FilteredElementCollector(doc);
        fpCol.OfClass(typeof(FillPatternElement)).ToElements();

        FillPatternElement solidFillPE = null;

        foreach (Element e in fpCol) {
            var fpe1 = (FillPatternElement)e;
            FillPattern fp1 = fpe1.GetFillPattern();

            if (fp1.IsSolidFill) {
                solidFillPE = fpe1;
                break;
            }
        }

        return solidFillPE;
    }

    /// <summary>
    ///     Gets a dictionary containing the existing fill pattern types
    /// </summary>
    /// <param name="doc"> Revit document where to find the dictionary </param>
    /// <returns>
    ///     Dictionary containing pattern name in the key and the
    ///     fillpatternelement in the value
    /// </returns>
    public static Dictionary<string, Element> GetFilledRegionTypesMap(Document doc) {
        FilteredElementCollector frtCol = new FilteredElementCollector(doc).OfClass(typeof(FilledRegionType))
            .WhereElementIsElementType();

        // Element types can share a name, so the names are grouped and the first element of each
        // group is kept; ToDictionary would throw on a duplicate key otherwise.
        var idGroup = frtCol.GroupBy(x => x.Name, x => x).ToDictionary(x => x.Key, x => x.First());
        return idGroup;
    }

    /// <summary>
    ///     Creates leyend view that will be used to create the legend
    /// </summary>
    /// <param name="generatingView"> View where the legend will get filters from</param>
    /// <returns> view id of the new View</returns>
    public static View CreateViewLegend(View generatingView) {
        var legendName = GetLegendName(generatingView);

        var viewLegends = GetAllViewLegends(generatingView.Document);

        //Duplicate view leyend type and rename the view and set scale to 1
        var newLeyend = generatingView.Document.GetElement(viewLegends.First().Duplicate(ViewDuplicateOption.Duplicate))
            as View;
        newLeyend.Scale = 1;
        newLeyend.Name = legendName;

        return newLeyend;
    }

    /// <summary>
    ///     Gets all the leyend elements from a leyend view.
    /// </summary>
    /// <param name="view"> View where to get the elements from </param>
    /// <returns> List of element ID </returns>
    public static List<ElementId> GetAllDetailElements(View view) {
        // Only elements with a category count, which leaves out view-owned items that have none.
        var elementIdList = new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType()
            .Where(x => x.Category is not null)
            .Select(x => x.Id)
            .ToList();

        return elementIdList;
    }

    /// <summary>
    ///     Delete the details elements inside a 2D view.
    /// </summary>
    public static void CleanView(View view) {
        var elementsId = GetAllDetailElements(view);

        foreach (var ids in elementsId) {
            Element e = view.Document.GetElement(ids);
            if (e is not null) {
                // Pinned elements are unpinned before deletion, because entries are created
                // pinned.
                e.Pinned = false;
                view.Document.Delete(ids);
            }
        }
    }

    /// <summary>
    ///     Creates a legend entry having a filters
    /// </summary>
    /// <param name="increment"> factor that increments or decrements positions</param>
    /// <returns> new increment for next legend entry</returns>
    public static double CreateLegendEntry(View generatingView, View legendView, ElementId filterId,
        EvraRodOptions legendOptions, double increment) {
        var evraRodEntry = new EvraRodEntry(generatingView, filterId, legendOptions);

        // Pattern overrides get a filled-region key and line overrides get a detail-line key.
        if ((EvraRodOptions.OvrType == OverrideType.SurfacePattern) ||
            (EvraRodOptions.OvrType == OverrideType.CutPattern)) {
            CreateFilledRegion(increment, legendView, legendOptions, evraRodEntry);
        }
        else {
            CreateDetailLine(increment, legendView, legendOptions, evraRodEntry);
        }

        double txtIncrement = increment;
        var txt = evraRodEntry.FilterNameValue;
        // When both the filter name and the parameter are shown, the name is raised by 0.12 of the
        // text size and drawn in bold superscript, and the value is placed 10 offsets lower. With
        // TextSize 0.01 that means +0.0012 for the name and −0.012 for the value.
        bool txtFormat = legendOptions.FilterNameIsChecked && legendOptions.ParamIsChecked;
        double txtOffset = legendOptions.TextSize * 0.12;

        //If Both parameters are checked then increment only once to avoid overlapping
        //then call this function twice to create the two texts.
        if (txtFormat) {
            txtIncrement += txtOffset;
        }
        else {
            if (legendOptions.ParamIsChecked)
                txt = evraRodEntry.ParameterValue;
        }

        CreateTextNote(txtIncrement, legendView, txt, legendOptions, txtFormat);

        if (txtFormat) {
            CreateTextNote(increment - txtOffset * 10, legendView, evraRodEntry.ParameterValue, legendOptions,
                false);
        }

        // Each entry moves down by KeyHeight × DisplacementFactor, which is two key heights, so
        // the next key leaves a gap equal to one key.
        increment -= EvraRodOptions.KeyHeight * EvraRodOptions.DisplacementFactor;
        return increment;
    }

    public static FilledRegionType GetFilledRegionType(Document doc, EvraRodEntry evraRodEntry) {
        var fpMap = GetFilledRegionTypesMap(doc);
        FilledRegionType frt;
        // All filled-region keys share one type looked up by name; each key's look comes from
        // per-element view overrides, not from its type.
        if (fpMap.ContainsKey(FRTName)) {
            frt = fpMap[FRTName] as FilledRegionType;
        }
        else {
            frt = CreateFilledRegionType(doc, evraRodEntry);
        }

        return frt;
    }

    public static ElementId CreateNORRALINTextnoteType(Document doc) {
        TextNoteType textNoteType = Utils.Utils.GetTextNoteTypeByName(doc, TTName);
        if (textNoteType is null) {
            var listDefelements = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            var defTextNoteType = doc.GetElement(listDefelements) as TextNoteType;
            textNoteType = defTextNoteType.Duplicate(TTName) as TextNoteType;
        }

        return textNoteType.Id;
    }

    private static CurveLoop Rectangle => Utils.Utils.CreateRectangle(EvraRodOptions.internalKeyLength, EvraRodOptions.KeyHeight);


    public static FilledRegionType CreateFilledRegionType(Document doc, EvraRodEntry evraRodEntry) {
        //duplicate another FilledRegionType that already exists
        var defElement = doc.GetDefaultElementTypeId(ElementTypeGroup.FilledRegionType);
        var defFilledRegionT = doc.GetElement(defElement) as FilledRegionType;
        var frt = defFilledRegionT.Duplicate(FRTName) as FilledRegionType;
        // Clearing the foreground pattern on the shared type leaves the fill to the element
        // overrides.
        SetPatternToFRT(frt, ElementId.InvalidElementId);
        //could be moved to element filter overides but this is lighter for the document
        //because View filters can get complicated to handle
        return frt;
    }

    public static void CreateFilledRegion(double increment, View legendView, EvraRodOptions legendOptions,
        EvraRodEntry entry) {

        var frt = GetFilledRegionType(legendView.Document, entry);

        //calculate sizing begining in negative to set curve on left of the insert point
        var xtransf = -EvraRodOptions.internalKeyLength - legendOptions.KeySpace;
        var ytransf = increment - EvraRodOptions.KeyHeight;
        var vector = new XYZ(xtransf, ytransf, 0);
        //can't have CurveLoops as constants therefore recreate curveloop
        var move = Transform.CreateTranslation(vector);
        var transformedRect = CurveLoop.CreateViaTransform(Rectangle, move);
        //Filled region accepts a list because could have holes in the FR.
        IList<CurveLoop> curveLoopList = new List<CurveLoop>();
        curveLoopList.Add(transformedRect);
        var fr = FilledRegion.Create(legendView.Document, frt.Id, legendView.Id, curveLoopList);
        // The type is set again after creation so the key always uses the shared type.
        fr.ChangeTypeId(frt.Id);
        fr.Pinned = true;

        OverrideKey(legendView, entry, fr);
    }

    public static void CreateDetailLine(double increment, View legendView, EvraRodOptions legendOptions,
        EvraRodEntry entry) {
        // The line runs leftwards from −KeySpace and is lowered by one text size so it lines up
        // with the text beside it.
        var origin = new XYZ(-legendOptions.KeySpace, -legendOptions.TextSize, 0);
        var end = new XYZ(-legendOptions.KeySpace - EvraRodOptions.internalKeyLength, -legendOptions.TextSize, 0);
        //create curve to be able to use the transform which is more flexible than
        //line.create
        var line = Line.CreateBound(origin, end);

        //create transform vector
        var lineIncrementVector = new XYZ(0, increment, 0);
        //create the tranform move object
        var lineMove = Transform.CreateTranslation(lineIncrementVector);
        var translatedLine = line.CreateTransformed(lineMove) as Curve;

        var detailLine = legendView.Document.Create.NewDetailCurve(legendView, translatedLine);
        detailLine.Pinned = true;

        OverrideKey(legendView, entry, detailLine);
    }

    private static void OverrideKey(View legendView, EvraRodEntry entry, Element e) {
        var ovr = new OverrideGraphicSettings();
        // Line keys take only the projection line override, since detail lines have no surface;
        // region keys take both surface patterns and colours.
        if ((EvraRodOptions.OvrType == OverrideType.CutLine) || (EvraRodOptions.OvrType == OverrideType.ProjectionLine)) {
            ovr.SetProjectionLineColor(entry.ColorSurface);
            ovr.SetProjectionLinePatternId(entry.PatternIdForeground);
        }
        else {
            ovr.SetSurfaceForegroundPatternColor(entry.ColorSurface);
            ovr.SetSurfaceBackgroundPatternColor(entry.ColorBackground);
            ovr.SetSurfaceForegroundPatternId(entry.PatternIdForeground);
            ovr.SetSurfaceBackgroundPatternId(entry.PatternIdBackground);
        }

        legendView.SetElementOverrides(e.Id, ovr);
    }

    public static void CreateTextNote(double increment, View leyenda, string displayText, EvraRodOptions evraRodOptions, bool txtFormat) {
        var offs = new XYZ(0, increment, 0);
        var mytext = TextNote.Create(leyenda.Document, leyenda.Id, offs, displayText, evraRodOptions.TextNoteTypeId);

        // The formatted text is read before the null check below, so a null note would throw here
        // first.
        if (txtFormat) {
            FormattedText formattedText = mytext.GetFormattedText();
            formattedText.SetBoldStatus(true);
            formattedText.SetSuperscriptStatus(true);
            mytext.SetFormattedText(formattedText);
        }

        if (mytext is not null) {
            mytext.Pinned = true;
        }
    }

    public static bool AreElementsUnpinned(View view) {
        var elementsId = GetAllDetailElements(view);

        foreach (var ids in elementsId) {
            var e = view.Document.GetElement(ids);
            // Any unpinned element shows that the legend was edited by hand after it was
            // generated.
            if (!e.Pinned) {
                return true;
            }
        }

        return false;
    }

    public static string GetLegendName(View view) {
        var legendName = EvraRodViewPrefix + view.Name;
        return Utils.Utils.RemoveInvalidChars(legendName);
    }

    public static View GetGeneratedLegend(View view) {
        var legendViewName = GetLegendName(view);
        var viewLegendsInDoc = GetAllViewLegends(view.Document);
        var legendNamesInDoc = viewLegendsInDoc.Select(x => x.Name).ToList();
        // A legend matches only by its generated name, so renaming the legend breaks the link to
        // its view.
        if (legendNamesInDoc.Contains(legendViewName)) {
            View viewlegend = viewLegendsInDoc.First(legend => legend.Name == legendViewName);
            return viewlegend;
        }

        return null;
    }

    public static Color GetColorFromFRT(FilledRegionType frt) {
        return frt.ForegroundPatternColor;
    }

    public static ElementId GetPatternFromFRT(FilledRegionType frt) {
        return frt.ForegroundPatternId;
    }

    public static void SetPatternToFRT(FilledRegionType frt, ElementId pattern) {
        frt.ForegroundPatternId = pattern;
    }


    public static Element GetMatchObject(Document doc, ElementId filterId) {
        var fElem = doc.GetElement(filterId) as ParameterFilterElement;
        var catIds = fElem.GetCategories();
        var filter = fElem.GetElementFilter();
        var collector = new FilteredElementCollector(doc);
        // Only element types of the filter's categories are searched; the first one that passes
        // the filter rules supplies the parameter value.
        collector.WherePasses(new ElementMulticategoryFilter(catIds)).WhereElementIsElementType();
        if (filter != null) collector.WherePasses(filter);
        var element = collector.FirstOrDefault();

        return element;
    }
}
