using Autodesk.Revit.UI;

namespace NORRALINUtils
{
    /// <summary>
    /// The add-in's entry point for Revit: on start-up it adds the app's ribbon panel under the
    /// NORRALIN tab.
    /// </summary>
    public abstract class AbstractNORRALINApp : IExternalApplication
    {
        public virtual string TabTitle => "NORRALIN";

        public abstract string PanelTitle { get; }

        public abstract string StartupButtonName { get; }

        public abstract void AddRibbonPanel(UIControlledApplication application);

        public Result OnStartup(UIControlledApplication application)
        {
            AddRibbonPanel(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application) => Result.Succeeded;
    }
}
