/*
 * Backs the legend dialog. Initialise reads the active Revit view, validates it, and gathers its
 * filters and filterable type parameters. Process then writes one legend entry per filter into a
 * legend view. Initialise must run first, because Process relies on the GeneratingView,
 * legendView, filterIds and LegendOptions that it sets. A view whose name starts with
 * EvraRodViewPrefix is treated as a generated legend, and its source view is looked up by the rest
 * of the name. Properties raise change notifications so a bound view can follow them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Brimeto.Ribbon.Extensions;
using Brimeto.Ribbon.Resources;
using Brimeto.Ribbon.Utils;
using NORRALINUtils;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Document = Autodesk.Revit.DB.Document;
using View = Autodesk.Revit.DB.View;

namespace Brimeto.Ribbon.LeGen
{
    public class LeGenModel : NORRALINModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EvraRodOptions m_legendOptions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private View m_generatingView;

        /// <summary>
        /// Set in Initialise to an existing generated legend, if one is found, and otherwise
        /// created in Process. It has no public property and raises no notification.
        /// </summary>
        private View legendView;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_legendName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICollection<ElementId> m_filters;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<NORRALINParameter> m_parameters;

        /// <summary>
        /// Replaced in Initialise by the view's filter ids. Process walks it in that order and adds
        /// one legend entry per id.
        /// </summary>
        private ICollection<ElementId> filterIds = new List<ElementId>();

        public LeGenModel()
        {
        }

        public EvraRodOptions LegendOptions
        {
            get => m_legendOptions;
            internal set
            {
                // SelectedParamIndex is also raised because that index is computed from
                // LegendOptions.ParameterToShow.
                if (Equals(m_legendOptions, value)) return;
                m_legendOptions = value;
                NotifyPropertyChanged("SelectedParamIndex");
                NotifyPropertyChanged("LegendOptions");
            }
        }

        public View GeneratingView
        {
            get => m_generatingView;
            internal set
            {
                if (Equals(m_generatingView, value)) return;
                m_generatingView = value;
                NotifyPropertyChanged("GeneratingView");
            }
        }

        public int SelectedParamIndex
        {
            get
            {
                // The index is looked up in the name-sorted copy, so it matches the order the list
                // is shown in. It is -1 when ParameterToShow is not in the list. Reading it
                // requires Initialise to have set both LegendOptions and the parameter list.
                return Parameters.IndexOf(LegendOptions.ParameterToShow);
            }
            set
            {
                if (SelectedParamIndex == value) return;
                // The value indexes the sorted Parameters. For example, with stored parameters B,
                // A, index 0 selects A.
                LegendOptions.ParameterToShow = Parameters[value];
                NotifyPropertyChanged("SelectedParamIndex");
            }
        }

        public string Name
        {
            get => m_name;
            private set
            {
                if (string.Equals(m_name, value, StringComparison.Ordinal)) return;
                m_name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string LegendName
        {
            get => m_legendName;
            private set
            {
                if (string.Equals(m_legendName, value, StringComparison.Ordinal)) return;
                m_legendName = value;
                NotifyPropertyChanged("LegendName");
            }
        }

        public ICollection<ElementId> Filters
        {
            get => m_filters;
            private set
            {
                if (Equals(m_filters, value)) return;
                m_filters = value;
                NotifyPropertyChanged("Filters");
            }
        }

        /// <summary>
        /// Private list kept in discovery order. Its setter raises Parameters because the public
        /// Parameters property has no setter of its own to notify with.
        /// </summary>
        private ObservableCollection<NORRALINParameter> parameters
        {
            get => m_parameters;
            set
            {
                if (Equals(m_parameters, value)) return;
                m_parameters = value;
                NotifyPropertyChanged("Parameters");
                NotifyPropertyChanged("SelectedParamIndex");
                NotifyPropertyChanged("parameters");
            }
        }

        public ObservableCollection<NORRALINParameter> Parameters
        {
            get
            {
                // Each read returns a new sorted copy, so adding to the returned collection leaves
                // the model unchanged. For example, stored [Width, Area] reads as [Area, Width].
                return new ObservableCollection<NORRALINParameter>(parameters.OrderBy(x => x.Name));
            }
        }

        public override Autodesk.Revit.UI.Result Initialise(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            var uiApp = commandData.Application;
            var doc = uiApp.ActiveUIDocument.Document;

            #region Setting up LegendOptions

            // Building EvraRodOptions may create a text note type, so it must run inside its own
            // committed transaction.
            using (Transaction tx = new Transaction(doc))
            {
                tx.Start(LocalisedTexts.CreateTextnoteTypeTransactionName);
                LegendOptions= new EvraRodOptions(doc);
                tx.Commit();
            }
            #endregion

            #region Setting up Generating View legendView
            //Scenarios:
            //Detect when user selects a ViewLegend, in this case we need to replace generatingView for the View
            //selected
            GeneratingView = doc.ActiveView;

            // The text left after removing the prefix is taken as the name of the view the legend
            // was generated from.
            if (GeneratingView.Name.StartsWith(EvraRoUtils.EvraRodViewPrefix))
            {
                // The unpinned check runs on the legend itself, before GeneratingView is swapped
                // to the source view.
                if (EvraRoUtils.AreElementsUnpinned(GeneratingView))
                {
                    LegendOptions.HasUnpinnedElements = true;
                }
                string generatingViewName = GeneratingView.Name.Substring(EvraRoUtils.EvraRodViewPrefix.Length);
                var views = new FilteredElementCollector(doc)
                    .OfClass(typeof(View))
                    .WhereElementIsNotElementType();
                
                // The match is by exact, case-sensitive name. If several views share that name,
                // the collector's order decides which one is used.
                GeneratingView = views.FirstOrDefault(x => x.Name == generatingViewName) as View;
                if (GeneratingView == null)
                {
                    string message_ = string.Format(LocalisedTexts.ViewNotFound, generatingViewName);
                    Utils.Utils.ShowErrorTD(LocalisedTexts.ViewNotFoundTitle, message_, LocalisedTexts.LeGenHelpLink);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
            //This is a fail safe to prevent Revit throwing an exception when user calls this feature while not beign on a supported view
            if (GeneratingView.AreGraphicsOverridesAllowed() == false)
            {
                Utils.Utils.ShowWarningTD(LocalisedTexts.ViewTypeNotSupported,
                    LocalisedTexts.ViewsCantHaveGraphicOverrides, LocalisedTexts.LeGenHelpLink);
                return Autodesk.Revit.UI.Result.Failed;
            }

            #endregion

            //It is mandatory for us to check the existance of Filters, therefore if none exists, simply return
            filterIds = GeneratingView.GetFilters();
            // Filters are counted before the save checks, so a view without filters reports that
            // even when the file is unsaved.
            if (filterIds.Count == 0)
            {
                Utils.Utils.ShowWarningTD(LocalisedTexts.ViewWithoutFiltersTitle, LocalisedTexts.ViewWithoutFilters,
                    LocalisedTexts.LeGenHelpLink);
                return Autodesk.Revit.UI.Result.Failed;
            }

            // Detached or never-saved documents have no usable PathName, so they stop here.
            if (doc.IsDetached || string.IsNullOrWhiteSpace(doc.PathName))
            {
                Utils.Utils.ShowWarningTD(LocalisedTexts.FileNotSavedTitle, LocalisedTexts.FileNotSavedMsg,
                    LocalisedTexts.LeGenHelpLink);

                return Autodesk.Revit.UI.Result.Failed;
            }

            // A PathName that is not an existing local file, such as a cloud model path, is
            // rejected.
            if (!File.Exists(doc.PathName))
            {
                Utils.Utils.ShowWarningTD(LocalisedTexts.NotSupportedTitle, LocalisedTexts.CloudModelNotSupportedMsg,
                    LocalisedTexts.LeGenHelpLink);

                return Autodesk.Revit.UI.Result.Failed;
            }
            //Default ViewLegend is null, so we are going to attempt to retrieve it
            legendView = EvraRoUtils.GetGeneratedLegend(GeneratingView);
            //Overriding in scenario we found a View Legend.
            if (legendView != null)
            {
                // When an existing legend is found, its own pin state replaces the value set from
                // the active view.
                LegendOptions.HasUnpinnedElements = EvraRoUtils.AreElementsUnpinned(legendView);
            }

            //Make sure we have a title in place for the MainWindow
            Name = GeneratingView.Name;

            LegendName = EvraRoUtils.GetLegendName(GeneratingView);
            Filters = GeneratingView.GetFilters();

            parameters = new ObservableCollection<NORRALINParameter>();

            // Categories accumulate from each filter up to and including the first one for which
            // GetMatchObject returns an element. Later filters are not visited.
            HashSet<ElementId> catsOfInterest = new HashSet<ElementId>();
            Element matchObject = null;
            foreach (ElementId id in Filters)
            {
                // Ids that are not ParameterFilterElement add no categories and cannot supply the
                // match element.
                if (!(doc.GetElement(id) is ParameterFilterElement pe)) continue;
                catsOfInterest.UnionWith(pe.GetCategories());
                matchObject = EvraRoUtils.GetMatchObject(doc, id);
                if (matchObject != null)
                {
                    break;
                }
            }

            if (matchObject != null && catsOfInterest.Count > 0)
            {
                // Only parameters that are filterable across every collected category are offered.
                var filterableParameters = ParameterFilterUtilities.GetFilterableParametersInCommon(doc, catsOfInterest);

                foreach (var parameterId in filterableParameters)
                {
                    NORRALINParameter newParam;
                    // A built-in id is kept only if the match element actually carries that
                    // parameter, and its Definition is then reused. Other ids are built from the
                    // id alone.
                    if (NORRALINParameter.IsBuiltIn(parameterId))
                    {
                        var parameter = matchObject.get_Parameter((BuiltInParameter)parameterId.GetValue());
                        if (parameter == null)
                            continue;

                        newParam = new NORRALINParameter(doc, parameterId, parameter.Definition);
                    }
                    else
                    {
                        newParam = new NORRALINParameter(doc, parameterId);
                    }
                    // Instance parameters are dropped, so only type-level parameters reach the
                    // list.
                    if (!newParam.IsInstanceParam)
                    {
                        parameters.Add(newParam);
                    }

                }
            }

            // Initialise also succeeds when no match element or category was found. In that case
            // the parameter list stays empty.
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public override Autodesk.Revit.UI.Result Process(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiApp = commandData.Application;
            var doc = uiApp.ActiveUIDocument.Document;
            var uiDoc = uiApp.ActiveUIDocument;
            // One Transaction object is started and committed twice: once to build the legend and,
            // when a reference legend was imported, once more to delete it.
            using (Transaction tx = new Transaction(doc))
            {
                //If there is no any legends in the project, we import the NORRALIN Reference View Legend
                List<View> allViewLegends = EvraRoUtils.GetAllViewLegends(doc);
                string norralinRefLegendName = null;
                // The reference legend is copied only when the project has no legend views, and
                // this happens before the transaction starts. Its name is kept so it can be
                // removed afterwards.
                if (allViewLegends.Count == 0)
                {
                    norralinRefLegendName = EvraRoUtils.CopyLegendFromBundle(uiApp);
                }
                
                tx.Start(LocalisedTexts.CreateLegendTransactionName);

                if (legendView == null)
                {
                    legendView = EvraRoUtils.CreateViewLegend(GeneratingView);
                }
                // Clearing the view first means a rerun replaces the entries instead of adding to
                // them, whether the legend was found or just created.
                EvraRoUtils.CleanView(legendView);

                // Each entry call receives the running y offset and returns the next one, so the
                // entries stack in filterIds order.
                double yCoordIncrement = 0;
                foreach (ElementId filterID in filterIds)
                {
                    yCoordIncrement = EvraRoUtils.CreateLegendEntry(GeneratingView, legendView, filterID, LegendOptions, yCoordIncrement);
                }

                tx.Commit();

                //We check if norralinRefLegendName used to retrieve the reference legend is valid becaue this one could be null if we are
                //just updating an existing legend
                if (norralinRefLegendName != null)
                {
                    // The imported reference legend is deleted in a second transaction, after the
                    // entries are committed.
                    tx.Start(LocalisedTexts.DeleteRefLegendTransactionName);

                    View norralinRefLegend = EvraRoUtils.GetAllViewLegends(doc).FirstOrDefault(x => x.Name == norralinRefLegendName);
                    doc.Delete(norralinRefLegend.Id);
                    tx.Commit();
                }
                // The view switch is requested after every transaction has ended.
                // RequestViewChange takes effect later, not immediately.
                uiDoc.RequestViewChange(legendView);
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
