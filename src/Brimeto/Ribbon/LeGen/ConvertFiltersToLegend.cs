using Autodesk.Revit.UI;

namespace Brimeto.Ribbon.LeGen;

/// <summary>
/// The legend command without the dialog: the default options are used.
/// </summary>
public class ConvertFiltersToLegend {
    public Result Run(ExternalCommandData commandData, ref string message) {
        var model = new LeGenModel();
        var result = model.Initialise(commandData, ref message, null);
        return result == Result.Succeeded ? model.Process(commandData, ref message, null) : result;
    }
}
