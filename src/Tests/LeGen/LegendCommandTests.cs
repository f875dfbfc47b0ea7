/*
 * Runs the legend command against model files in the test output, either through the command
 * without its dialog (Run) or through LeGenModel's Initialise and Process directly. The tests then
 * read back the text notes, detail lines, filled regions and overrides of the active view. Utils
 * here means the test host's helpers, which open and activate a model file. EvraRodOptions.OvrType
 * is static state shared by every run, so a test that changes it relies on the TearDown to put it
 * back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Brimeto.Ribbon.LeGen;
using NUnit.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Tests.LeGen {
   /// <summary>
   /// A new UIApplication before each test means no document is open at the start, and
   /// AvailabilityTest relies on that.
   /// </summary>
   [RevitTest]
   class LegendCommandTests {
      /// <summary>
      /// Without this reset, KeysTest's SurfacePattern would make later runs draw filled regions
      /// instead of detail lines.
      /// </summary>
      [TearDown]
      public void PutBackSharedOptions() => EvraRodOptions.OvrType = OverrideType.ProjectionLine;

      [Test, Description( "A model without legends gets the reference legend from res.rvt, which is gone once the new legend exists." )]
      public void LegendFromBundleTest() {
         Document doc = Utils.GetDoc( "TagifyFiltersForOEM04.rvt" );
         Assert.That( Run(), Is.EqualTo( Result.Succeeded ) );

         // Only the new legend is left, because the reference legend copied in to start from has
         // been deleted.
         Assert.That( EvraRoUtils.GetAllViewLegends( doc ).Select( x => x.Name ), Is.EqualTo( new[] { "EvraRod - Level 1" } ) );
         Assert.That( Texts( doc.ActiveView ), Is.EqualTo( new[] { "Single doors" } ) );
         // A null lookup means res.rvt was closed again once its legend was copied.
         Assert.That( App.UIApp.Application.Documents.get_Item( "res.rvt" ), Is.Null, "The template stays open" );

         Document unsaved = Utils.GetDoc( "Unsaved.rvt" );
         Assert.That( EvraRoUtils.CopyLegendFromBundle( App.UIApp ), Is.EqualTo( "Reference Legend" ) );
         // The copy leaves the unsaved model active and res.rvt closed.
         Assert.That( (App.Doc, App.UIApp.Application.Documents.get_Item( "res.rvt" )), Is.EqualTo( (unsaved, (Document)null) ), "The template stays open" );
         Assert.That( EvraRoUtils.CopyLegend( doc, unsaved ).Document, Is.SameAs( unsaved ), "The source's view is returned, not the copy" );
      }

      [Test, Description( "Run from a generated legend, the legend of its source view is refreshed; without that view, nothing is." )]
      public void RunFromGeneratedLegendTest() {
         Document doc = Utils.GetDoc( "FiltersToLegendTests.rvt" );
         View source = doc.ActiveView;
         Assert.That( Run(), Is.EqualTo( Result.Succeeded ) );
         View legend = doc.ActiveView;

         // A second run, started from the legend, refreshes it instead of making another, so the
         // active view keeps the legend's id.
         Assert.That( Run(), Is.EqualTo( Result.Succeeded ) );
         Assert.That( doc.ActiveView.Id, Is.EqualTo( legend.Id ) );
         Assert.That( EvraRoUtils.GetAllViewLegends( doc ).Count, Is.EqualTo( 2 ) );
         // Texts sorts the labels, so the order in which they were created does not matter.
         Assert.That( Texts( legend ), Is.EqualTo( new[] { "Brick walls", "Concrete walls", "Rated walls" } ) );

         // Deleting the source view leaves the legend with no view to refresh, so the run fails.
         doc.Delete( source.Id );
         Assert.That( Run(), Is.EqualTo( Result.Failed ) );
      }

      [Test, Description( "Views without overrides or filters, unsaved and cloud models are refused, and no legend is made." )]
      public void RefusalsTest() {
         // Each pair is a case to refuse: two views of FiltersToLegendTests.rvt, then an unsaved
         // model and a cloud model.
         foreach( (string file, string view) in new[] { ("FiltersToLegendTests.rvt", "Wall Schedule"), ("FiltersToLegendTests.rvt", "Level 2"),
                                                       ("Unsaved.rvt", "Level 1"), ("Cloud.rvt", "Level 1") } ) {
            Document doc = Utils.GetDoc( file );
            App.UIDoc.RequestViewChange( ViewNamed( doc, view ) );
            Assert.That( Run(), Is.EqualTo( Result.Failed ), $"{file}: {view}" );
            // No view may carry the generated legends' name prefix, so each refusal must come
            // before any legend is made.
            Assert.That( EvraRoUtils.GetAllViewLegends( doc ).Any( x => x.Name.StartsWith( EvraRoUtils.EvraRodViewPrefix ) ), Is.False );
         }
      }

      [Test, Description( "The parameter alone labels each key with its value; with the filter name, that is a bold superscript label above." )]
      public void LabelsTest() {
         LeGenModel model = Initialise( "FiltersToLegendTests.rvt" );
         model.SelectedParamIndex = model.Parameters.ToList().FindIndex( x => x.Name == "Fire Rating" );
         model.LegendOptions.ParamIsChecked = true;
         // The name is unchecked only after the parameter is checked, because the options refuse
         // to leave both off.
         model.LegendOptions.FilterNameIsChecked = false;
         Process( model );
         // Sorted as strings, "120 min" comes before "60 min" because '1' sorts before '6'.
         Assert.That( Texts( App.Doc.ActiveView ), Is.EqualTo( new[] { "120 min", "120 min", "60 min" } ) );

         model = Initialise( "FiltersToLegendTests.rvt" );
         model.SelectedParamIndex = model.Parameters.ToList().FindIndex( x => x.Name == "Fire Rating" );
         model.LegendOptions.ParamIsChecked = true;
         Process( model );
         // Read in the collector's order and not sorted, so each filter's name is followed by its
         // value.
         List<TextNote> notes = new FilteredElementCollector( App.Doc, App.Doc.ActiveView.Id ).OfClass( typeof( TextNote ) ).Cast<TextNote>().ToList();
         Assert.That( notes.Select( x => x.Text ), Is.EqualTo( new[] { "Brick walls", "60 min", "Concrete walls", "120 min", "Rated walls", "120 min" } ) );
         // True marks a label that is wholly bold and superscript: the names are, the values are
         // not.
         Assert.That( notes.Select( x => x.GetFormattedText().GetBoldStatus() == FormatStatus.All && x.GetFormattedText().GetSuperscriptStatus() == FormatStatus.All ),
            Is.EqualTo( new[] { true, false, true, false, true, false } ) );
      }

      [Test, Description( "Keys are detail lines in the projection line overrides, or filled regions in the surface pattern overrides." )]
      public void KeysTest() {
         Document doc = Utils.GetDoc( "FiltersToLegendTests.rvt" );
         Assert.That( Run(), Is.EqualTo( Result.Succeeded ) );
         List<Element> lines = new FilteredElementCollector( doc, doc.ActiveView.Id ).OfClass( typeof( DetailCurve ) ).ToList();
         OverrideGraphicSettings line = doc.ActiveView.GetElementOverrides( lines[0].Id );
         Assert.That( lines.Count, Is.EqualTo( 3 ) );
         Assert.That( Rgb( line.ProjectionLineColor ), Is.EqualTo( "255 0 0" ) );
         Assert.That( doc.GetElement( line.ProjectionLinePatternId ).Name, Is.EqualTo( "Dash" ) );

         // The next run, started from the legend that is now active, redraws its keys as filled
         // regions.
         EvraRodOptions.OvrType = OverrideType.SurfacePattern;
         Assert.That( Run(), Is.EqualTo( Result.Succeeded ) );
         List<Element> regions = new FilteredElementCollector( doc, doc.ActiveView.Id ).OfClass( typeof( FilledRegion ) ).ToList();
         OverrideGraphicSettings region = doc.ActiveView.GetElementOverrides( regions[1].Id );
         Assert.That( regions.Count, Is.EqualTo( 3 ) );
         // The key's filled region type is the one named NORRALIN.
         Assert.That( doc.GetElement( regions[1].GetTypeId() ).Name, Is.EqualTo( "NORRALIN" ) );
         Assert.That( Rgb( region.SurfaceForegroundPatternColor ) + " / " + Rgb( region.SurfaceBackgroundPatternColor ), Is.EqualTo( "0 128 0 / 200 200 200" ) );
         Assert.That( doc.GetElement( region.SurfaceForegroundPatternId ).Name + " / " + doc.GetElement( region.SurfaceBackgroundPatternId ).Name,
            Is.EqualTo( "Diagonal / Solid fill" ) );
      }

      [Test, Description( "Only type parameters are listed, sorted by name, and the selected one is the parameter to show." )]
      public void ParametersTest() {
         LeGenModel model = Initialise( "FiltersToLegendTests.rvt" );
         Assert.That( model.Parameters.Select( x => x.Name ), Is.EqualTo( new[] { "Description", "Fire Rating", "Type Name" } ) );
         // By default the third entry, Type Name, is selected.
         Assert.That( model.SelectedParamIndex, Is.EqualTo( 2 ) );
      }

      [Test, Description( "The filter name and the parameter can't both be left out of the labels." )]
      public void LabelChoiceTest() {
         // The initializer's false is refused while the parameter is unchecked, so the filter name
         // stays checked.
         EvraRodOptions options = new( Utils.GetDoc( "FiltersToLegendTests.rvt" ) ) { FilterNameIsChecked = false };
         Assert.That( options.FilterNameIsChecked, Is.True );
         options.ParamIsChecked = true;
         options.FilterNameIsChecked = false;
         // Unchecking the parameter is refused once the filter name is off, so the pair ends as
         // (false, true).
         options.ParamIsChecked = false;
         Assert.That( (options.FilterNameIsChecked, options.ParamIsChecked), Is.EqualTo( (false, true) ) );
      }

      [Test, Description( "The button is enabled while a document is open." )]
      public void AvailabilityTest() {
         // The fresh UIApplication from RevitTest has no active document yet, so the button is
         // disabled.
         Assert.That( new Availability().IsCommandAvailable( App.UIApp, null ), Is.False );
         Utils.GetDoc( "FiltersToLegendTests.rvt" );
         Assert.That( new Availability().IsCommandAvailable( App.UIApp, null ), Is.True );
      }

      [Test, Description( "A legend element unpinned by hand is reported before the legend is refreshed." )]
      public void UnpinnedElementsTest() {
         Document doc = Utils.GetDoc( "FiltersToLegendTests.rvt" );
         View source = doc.ActiveView;
         Assert.That( Run(), Is.EqualTo( Result.Succeeded ) );
         // Switches back to the source view, so that Initialise works on it and finds its
         // generated legend.
         App.UIDoc.RequestViewChange( source );
         Assert.That( Initialise( "FiltersToLegendTests.rvt" ).LegendOptions.HasUnpinnedElements, Is.False );

         // Unpins the first element owned by the legend, as a user editing it by hand would.
         new FilteredElementCollector( doc, EvraRoUtils.GetGeneratedLegend( source ).Id ).First().Pinned = false;
         Assert.That( Initialise( "FiltersToLegendTests.rvt" ).LegendOptions.HasUnpinnedElements, Is.True );
      }

      private static Result Run() {
         string message = string.Empty;
         return new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
      }

      /// <summary>
      /// Opening the file also activates it, so the model is initialised for that file's active
      /// view.
      /// </summary>
      private static LeGenModel Initialise( string fileName ) {
         Utils.GetDoc( fileName );
         string message = string.Empty;
         LeGenModel model = new();
         Assert.That( model.Initialise( Utils.GetCommandData(), ref message, null ), Is.EqualTo( Result.Succeeded ) );
         return model;
      }

      private static void Process( LeGenModel model ) {
         string message = string.Empty;
         Assert.That( model.Process( Utils.GetCommandData(), ref message, null ), Is.EqualTo( Result.Succeeded ) );
      }

      /// <summary>
      /// Throws when no view has that name, which fails the test at once.
      /// </summary>
      private static View ViewNamed( Document doc, string name ) =>
         new FilteredElementCollector( doc ).OfClass( typeof( View ) ).Cast<View>().First( x => x.Name == name );

      private static IEnumerable<string> Texts( View view ) =>
         new FilteredElementCollector( view.Document, view.Id ).OfClass( typeof( TextNote ) ).Cast<TextNote>().Select( x => x.Text ).OrderBy( x => x );

      private static string Rgb( Color color ) => $"{color.Red} {color.Green} {color.Blue}";
   }
}
