using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Autodesk.Revit.UI;

namespace NORRALINUtils
{
    /// <summary>
    /// What a ribbon push button needs: where it goes, its texts and images, and the classes that
    /// Revit loads for it.
    /// </summary>
    public class NORRALINRibbonButtonData
    {
        public string TabName { get; set; }
        public string PanelTitle { get; set; }
        public string ButtonName { get; set; }
        public string ButtonText { get; set; }
        public string ButtonToolTip { get; set; }
        public ImageSource TooltipImage { get; set; }
        public Assembly Assembly { get; set; }
        public Type RibbonCommandType { get; set; }
        public Type AvailabilityType { get; set; }
        public Type CommandType { get; set; }
        public ContextualHelp ContextualHelp { get; set; }
        public ImageSource BigImage { get; set; }
        public ImageSource SmallImage { get; set; }

        /// <summary>
        /// Creates the tab, and the panel unless the tab holds it already, then adds the button
        /// that runs RibbonCommandType while AvailabilityType allows it.
        /// </summary>
        public static PushButton SetupRibbonPushButton(UIControlledApplication application, NORRALINRibbonButtonData data)
        {
            try
            {
                application.CreateRibbonTab(data.TabName);
            }
            catch (Exception)
            {
                // Revit refuses a tab that is there already; the buttons then share it.
            }

            var panel = application.GetRibbonPanels(data.TabName).FirstOrDefault(x => x.Name == data.PanelTitle)
                        ?? application.CreateRibbonPanel(data.TabName, data.PanelTitle);
            var buttonData = new PushButtonData(data.ButtonName, data.ButtonText, data.Assembly.Location,
                data.RibbonCommandType.FullName)
            {
                ToolTip = data.ButtonToolTip,
                ToolTipImage = data.TooltipImage,
                LargeImage = data.BigImage,
                Image = data.SmallImage,
                AvailabilityClassName = data.AvailabilityType.FullName
            };
            buttonData.SetContextualHelp(data.ContextualHelp);
            return (PushButton)panel.AddItem(buttonData);
        }
    }
}
