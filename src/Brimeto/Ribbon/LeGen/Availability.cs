using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Brimeto.Ribbon.LeGen;

/// <summary>
/// The button is enabled while a document is open.
/// </summary>
public class Availability : IExternalCommandAvailability {
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) {
        return applicationData.ActiveUIDocument != null;
    }
}
