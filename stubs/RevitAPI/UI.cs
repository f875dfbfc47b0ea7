// The stand-in for Revit (Autodesk.Revit.UI, .ApplicationServices, .Attributes): Revit is a host
// program that these machines lack. It does Revit's part for this add-in: it opens model files,
// keeps the active document and view, holds the ribbon and prints its dialogs to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes {
    public enum TransactionMode { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        internal TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.ApplicationServices {
    public class Application {
        public DocumentSet Documents { get; } = new();
        internal Document ActiveDocument { get; set; }

        /// <summary>Reads the model file, or takes the document already open from it, without activating it.</summary>
        public Document OpenDocumentFile(string modelPathName) {
            var path = Path.GetFullPath(modelPathName);
            var document = Documents.documents.FirstOrDefault(x => x.FilePath == path);
            if (document == null) {
                document = ModelFile.Read(this, path);
                Documents.documents.Add(document);
            }
            return document;
        }
    }

    public class DocumentSet {
        internal readonly List<Document> documents = new();
        /// <summary>The open document read from the model file of that name, or null.</summary>
        public Document get_Item(string fileName) => documents.FirstOrDefault(x => Path.GetFileName(x.FilePath) == fileName);
    }
}

namespace Autodesk.Revit.UI {
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommandAvailability {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData {
        public UIApplication Application { get; set; }
    }

    public class UIApplication {
        public ApplicationServices.Application Application { get; } = new();
        public UIDocument ActiveUIDocument => Application.ActiveDocument is { } document ? new UIDocument(document) : null;

        /// <summary>Reads the model file, or takes the document already open from it, and makes it active.</summary>
        public UIDocument OpenAndActivateDocument(string fileName) {
            var document = Application.OpenDocumentFile(fileName);
            Application.ActiveDocument = document;
            return new UIDocument(document);
        }
    }

    public class UIDocument {
        internal UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public View ActiveView => Document.ActiveView;
        /// <summary>Takes effect at once.</summary>
        public bool RequestViewChange(View view) {
            Document.ActiveView = view;
            return true;
        }
    }

    public class UIControlledApplication {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new();
        public void CreateRibbonTab(string tabName) => tabs.Add(tabName, new List<RibbonPanel>());
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) {
            var panel = new RibbonPanel(panelName);
            tabs[tabName].Add(panel);
            return panel;
        }
        public List<RibbonPanel> GetRibbonPanels(string tabName) => tabs[tabName].ToList();
    }

    public class RibbonPanel {
        private readonly List<RibbonItem> items = new();
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        public RibbonItem AddItem(RibbonItemData itemData) {
            // Only push buttons are supported here, and any other item data throws
            // InvalidCastException, whereas Revit's AddItem also takes pulldown and split buttons
            // and other items.
            var item = new PushButton((PushButtonData)itemData);
            items.Add(item);
            return item;
        }
    }

    public abstract class RibbonItemData {
        public string Name { get; protected set; }
    }

    public class PushButtonData : RibbonItemData {
        public PushButtonData(string name, string text, string assemblyName, string className) {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }
        internal string Text { get; }
        internal string AssemblyName { get; }
        internal string ClassName { get; }
        public string AvailabilityClassName { get; set; }
        public string ToolTip { get; set; }
        public ImageSource ToolTipImage { get; set; }
        public ImageSource LargeImage { get; set; }
        public ImageSource Image { get; set; }
        internal ContextualHelp ContextualHelp { get; private set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { ContextualHelp = contextualHelp; }
    }

    public abstract class RibbonItem { }

    public class PushButton : RibbonItem {
        internal PushButton(PushButtonData data) { Data = data; }
        internal PushButtonData Data { get; }
    }

    public enum ContextualHelpType { Url }

    public class ContextualHelp {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) {
            HelpType = helpType;
            HelpPath = helpPath;
        }
        internal ContextualHelpType HelpType { get; }
        internal string HelpPath { get; }
    }

    public enum TaskDialogIcon { TaskDialogIconNone, TaskDialogIconWarning, TaskDialogIconError }

    public enum TaskDialogResult { Close }

    /// <summary>Prints its title and texts to the console.</summary>
    public class TaskDialog {
        public TaskDialog(string title) { Title = title; }
        internal string Title { get; }
        public string MainInstruction { get; set; }
        public string FooterText { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        /// <summary>
        /// Nothing waits for the user and Close is always returned, while Revit shows a modal
        /// dialog and returns how it was closed.
        /// </summary>
        public TaskDialogResult Show() {
            Console.WriteLine($"[{MainIcon}] {Title}: {MainInstruction}");
            if (!string.IsNullOrEmpty(FooterText)) Console.WriteLine(FooterText);
            return TaskDialogResult.Close;
        }
    }
}
