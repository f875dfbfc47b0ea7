using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Brimeto.Ribbon.LeGen;
using Brimeto.Ribbon.Resources;
using Brimeto.Ribbon.Utils;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tests.LeGen {
   [RevitTest]
   class FiltersToLegendTests {
      /// <summary>
      /// Running the command twice on the same view must refresh the existing legend, not add
      /// another one.
      /// </summary>
      [Test]
      [Order( 0 ), Description( "Check if there are no duplicates, since we are enumerating filters." )]
      public void ConvertFiltersToLegendNoDuplicatesTest() {
         using( Transaction trans = new( Utils.GetDoc( "FiltersToLegendTests.rvt" ) ) ) {
            trans.Start();
            string message = string.Empty;
            // PlusButton runs first to set up the active view that the legend command then reads.
            new PlusButton().Run( Utils.GetCommandData(), ref message );

            View curView = App.UIDoc.ActiveView;

            Autodesk.Revit.UI.Result result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );
            // Process switches to the new legend, so the test switches back to keep curView as the
            // active view for the next run.
            _ = App.UIDoc.RequestViewChange( curView );
            View legend = EvraRoUtils.GetGeneratedLegend( curView );

            result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );
            _ = App.UIDoc.RequestViewChange( curView );

            // Only two legends must remain: the reference legend already in the file and the one
            // generated for curView. A second run that made its own legend would bring this to
            // three.
            Assert.That( EvraRoUtils.GetAllViewLegends( Utils.GetDoc( "FiltersToLegendTests.rvt" ) ).Count, Is.EqualTo( 2 ) ); // Reference + curView

            // The same element id proves the first legend was reused rather than deleted and made
            // again.
            Assert.That( EvraRoUtils.GetGeneratedLegend( curView ).Id, Is.EqualTo( legend.Id ) );
            trans.RollBack();
         }
      }
      [Test]
      [Order( 1 ), Description( "Check if legends are successfully created from filters (non duplicates)" )]
      public void ConvertFiltersToLegendSimpleTest() {
         using( Transaction trans = new( Utils.GetDoc( "FiltersToLegendTests.rvt" ) ) ) {
            trans.Start();
            string message = string.Empty;
            Autodesk.Revit.UI.Result result = new PlusButton().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );

            View curView = App.UIDoc.ActiveView;
            int m_FilterViewCount = App.UIDoc.ActiveView.GetFilters().Count;

            result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );

            _ = App.UIDoc.RequestViewChange( curView );
            View legend = EvraRoUtils.GetGeneratedLegend( curView );
            Assert.That( legend, Is.Not.Null, "No ViewLegend was found. Check if function occured as expected." );

            // The legend should own one element for each filter on the view, so a filter that is
            // skipped or drawn twice changes this count.
            int m_FilterLegendCount = new ElementOwnerViewFilter( legend.Id ).GetElementCount();
            Assert.That( m_FilterLegendCount, Is.EqualTo( m_FilterViewCount ) );
            trans.RollBack();
         }
      }
      [Test]
      [Order( 2 ), Description( "Check if legends are successfully deleted from filters (non duplicates)" )]
      public void DeleteFiltersCreatedLegend() {
         using( Transaction trans = new( Utils.GetDoc( "FiltersToLegendTests.rvt" ) ) ) {
            trans.Start();
            string message = string.Empty;
            Autodesk.Revit.UI.Result result = new PlusButton().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );

            View curView = App.UIDoc.ActiveView;

            result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );
            _ = App.UIDoc.RequestViewChange( curView );

            View legend = EvraRoUtils.GetGeneratedLegend( curView );
            Assert.That( legend, Is.Not.Null, "No ViewLegend was found. Check if conversion from filters to legend occured as expected." );

            // MinusButton is expected to remove the generated legend, so GetGeneratedLegend must
            // then find nothing.
            result = new MinusButton().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );
            _ = App.UIDoc.RequestViewChange( curView );

            View deletedView = EvraRoUtils.GetGeneratedLegend( curView );
            Assert.That( deletedView, Is.Null, "ViewLegend was not deleted. Check if function occured as expected." );
            trans.RollBack();
         }
      }
      [Test]
      [Order( 3 ), Description( "Set title random text and save user changes after being processed" )]
      public void LegendOptionsTitleTest() {
         using( Transaction trans = new( Utils.GetDoc( "FiltersToLegend_TitleCategoryTests.rvt" ) ) ) {
            trans.Start();
            string message = string.Empty;
            Autodesk.Revit.UI.Result result = new PlusButton().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );
            View curView = App.UIDoc.ActiveView;

            // A fixed, unusual title makes it easy to find its own text note among the legend's
            // elements.
            const string randomTitleString = "SIMPLE RANDOM TEXT";
            var options = new EvraRodOptions( App.Doc ) {
               TitleString = randomTitleString
            };
            result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message, options );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );
            _ = App.UIDoc.RequestViewChange( curView );

            View legendView = EvraRoUtils.GetGeneratedLegend( curView );
            Assert.That( legendView, Is.Not.Null, "ViewLegend was not generated as expected." );

            // Scoping the collector to legendView.Id keeps text notes from other views out of the
            // search.
            FilteredElementCollector filter = new FilteredElementCollector( App.Doc, legendView.Id )
                 .OfClass( typeof( TextNote ) );
            Assert.That( filter.Any( x => ( x as TextNote ).Text == randomTitleString ), Is.True, "Title String is not the same" );
            trans.RollBack();
         }
      }
      /// <summary>
      /// Every ValueProviderType member is tried, so a newly added member gets covered without
      /// changing the test.
      /// </summary>
      [Test]
      [Order( 4 ), Description( "Switch Parameter target" )]
      public void SwitchParameterValuesTest() {
         using( Transaction trans = new( Utils.GetDoc( "FiltersToLegend_SwitchParamTests.rvt" ) ) ) {
            trans.Start();
            Document doc = App.Doc;
            View curView = App.UIDoc.ActiveView;
            EvraRodOptions options = new( doc );
            Categories categories = doc.Settings.Categories;
            bool areGraphicsOverridesAllowed = curView.AreGraphicsOverridesAllowed();
            // SwitchParameterValues needs a view that allows overrides; if this fails, the test
            // file has the wrong active view.
            Assert.That( areGraphicsOverridesAllowed, Is.True, "Graphic overrides were allowed" );
            string message = string.Empty;

            ElementId wallId = categories.get_Item( BuiltInCategory.OST_Walls ).Id;
            ElementId doorId = categories.get_Item( BuiltInCategory.OST_Doors ).Id;
            ICollection<ElementId> categoryIdsOrig = new List<ElementId>() { wallId, doorId };

            Array values = Enum.GetValues( typeof( FilterRule.ValueProviderType ) );
            foreach( FilterRule.ValueProviderType item in values ) {
               options.FilterRule = item;
               ICollection<ElementId> categoryIds = options.SwitchParameterValues( curView, categoryIdsOrig );

               ElementFilter elementFilter = curView.GetEvraRodElementFilter();
               Assert.That( elementFilter, Is.Not.Null, "No ElementFilter was found" );
               // Only the calls themselves are checked here: they must not throw for any provider
               // type.
               ICollection<ElementId> filterRules = elementFilter.GetFilterRules( out string _, out IDictionary<ElementId, string> _, out ICollection<ElementId> param );
            }
            trans.RollBack();
         }
      }
   }
}
