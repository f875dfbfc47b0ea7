/*
 * Registers one ribbon push button that launches the legend command. AddRibbonPanel fills a
 * NORRALINRibbonButtonData with the tab, panel, localised texts, images, help link and the
 * command, availability and ribbon-command types, then hands it to SetupRibbonPushButton.
 */
using System;
using System.Reflection;
using System.Windows.Media.Imaging;
using Brimeto.Ribbon.Resources;
using NORRALINUtils;
using Autodesk.Revit.UI;

namespace Brimeto.Ribbon.LeGen
{
    internal class App : AbstractNORRALINApp
    {
        /// <summary>
        /// These values fill the ribbon button; the tests look for StartupButtonName "EvraRo".
        /// </summary>
        public override string PanelTitle => LocalisedTexts.CreatePanelTitle;

        /// <summary>
        /// The same text appears as the assembly short name in the pack URIs below, and a pack URI
        /// of that form resolves resources only from an assembly with that name.
        /// </summary>
        public override string StartupButtonName => "EvraRo";

        public override void AddRibbonPanel(UIControlledApplication application)
        {
            // Each BitmapImage built from a Uri loads its resource at construction, so a missing
            // icon or tooltip image throws here rather than when the button is shown.
            var data = new NORRALINRibbonButtonData()
            {
                TabName = TabTitle,
                PanelTitle = PanelTitle,
                ButtonName = StartupButtonName,
                ButtonText = LocalisedTexts.BtnTitleLeGen,
                ButtonToolTip = LocalisedTexts.BtnTooltipLeGen,
                TooltipImage = new BitmapImage(
                    new Uri("pack://application:,,,/EvraRo;component/Resources/tooltipImage.png")),
                Assembly = Assembly.GetExecutingAssembly(),
                RibbonCommandType = typeof(RibbonCommand),
                AvailabilityType = typeof(Availability),
                CommandType = typeof(ConvertFiltersToLegend),
                ContextualHelp = new ContextualHelp(ContextualHelpType.Url,  LocalisedTexts.LeGenDocsLink),
                BigImage = new BitmapImage(new Uri("pack://application:,,,/EvraRo;component/Resources/icon32.png")),
                SmallImage = new BitmapImage(new Uri("pack://application:,,,/EvraRo;component/Resources/icon16.png"))
            };


            NORRALINRibbonButtonData.SetupRibbonPushButton(application, data);

        }
    }
}
