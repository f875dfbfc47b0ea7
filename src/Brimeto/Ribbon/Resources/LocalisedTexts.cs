/*
 * Supplies the add-in's fixed English texts as read-only static properties, each returning the
 * same literal on every read, so callers take a text by name instead of repeating the string.
 */
namespace Brimeto.Ribbon.Resources;

/// <summary>
/// The add-in's texts: ribbon, dialog, task dialogs and transaction names.
/// </summary>
public static class LocalisedTexts {
    public static string CreatePanelTitle => "Create";
    public static string BtnTitleLeGen => "Filter Legend";
    public static string BtnTooltipLeGen =>
        "Creates or refreshes a legend of the active view's filters: one key and one label per filter, in its colours and patterns.";
    /// <summary>
    /// A bare file name, unlike LeGenHelpLink, which is a full sentence.
    /// </summary>
    public static string LeGenDocsLink => "README.md";
    public static string LeGenHelpLink => "See README.md for help.";

    /// <summary>
    /// Names given to transactions when they are started; Revit shows these names in its undo list.
    /// </summary>
    public static string CreateTextnoteTypeTransactionName => "Create text note type";
    public static string ImportLegendTransactionName => "Import reference legend";
    public static string CreateLegendTransactionName => "Create filter legend";
    public static string DeleteRefLegendTransactionName => "Delete reference legend";

    /// <summary>
    /// Each title pairs with the message below it, and ViewTypeNotSupported is also a title, for
    /// ViewsCantHaveGraphicOverrides.
    /// </summary>
    public static string ViewNotFoundTitle => "View not found";
    /// <summary>
    /// The {0} placeholder takes the missing view's name, so this text must go through
    /// string.Format before it is shown.
    /// </summary>
    public static string ViewNotFound => "The view \"{0}\" that this legend was made for was not found.";
    public static string ViewTypeNotSupported => "View type not supported";
    public static string ViewsCantHaveGraphicOverrides => "This view can't have graphic overrides, so it has no filters to show.";
    public static string ViewWithoutFiltersTitle => "No filters";
    public static string ViewWithoutFilters => "The view has no filters to show in a legend.";
    public static string FileNotSavedTitle => "Model not saved";
    public static string FileNotSavedMsg => "Save the model before creating a legend.";
    public static string NotSupportedTitle => "Not supported";
    public static string CloudModelNotSupportedMsg => "Cloud models are not supported: open a local copy of the model.";

    public static string FilterNameLabel => "Filter name";
    public static string ParameterLabel => "Type parameter";
    public static string OverrideTypeLabel => "Keys from";
    public static string KeyLengthLabel => "Key length (mm)";
    public static string UnpinnedElementsWarning => "The legend has unpinned elements: changes made by hand are lost when it is refreshed.";
    public static string OkButton => "OK";
    public static string CancelButton => "Cancel";
}
