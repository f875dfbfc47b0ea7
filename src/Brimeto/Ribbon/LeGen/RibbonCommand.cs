using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Brimeto.Ribbon.LeGen;

/// <summary>
/// The button's command: the dialog shows what Initialise gathered, and OK runs Process.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class RibbonCommand : IExternalCommand {
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
        var model = new LeGenModel();
        var result = model.Initialise(commandData, ref message, elements);
        if (result != Result.Succeeded) return result;

        var view = new LeGenMainView(model);
        return view.ShowDialog() == true ? model.Process(commandData, ref message, elements) : Result.Cancelled;
    }
}
