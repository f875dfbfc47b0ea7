/*
 * Runs ConvertFiltersToLegend on FiltersToLegendTests.rvt inside a transaction that is always
 * rolled back. One test checks that a second run reuses the same legend instead of creating
 * another. The other checks that the legend holds one text note per filter of the view.
 */
using Autodesk.Revit.DB;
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
      [Test]
      [Order( 0 ), Description( "Check if there are no duplicates, since we are enumerating filters." )]
      public void ConvertFiltersToLegendNoDuplicatesTest() {
         using( Transaction trans = new( Utils.GetDoc( "FiltersToLegendTests.rvt" ) ) ) {
            trans.Start();
            string message = string.Empty;

            View curView = App.UIDoc.ActiveView;

            // After each run the test requests a switch back to curView, because the command ends
            // by requesting a switch to the legend.
            Autodesk.Revit.UI.Result result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );
            _ = App.UIDoc.RequestViewChange( curView );
            View legend = EvraRoUtils.GetGeneratedLegend( curView );

            result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );
            _ = App.UIDoc.RequestViewChange( curView );

            // The rerun must not add a third legend to the two expected ones.
            Assert.That( EvraRoUtils.GetAllViewLegends( Utils.GetDoc( "FiltersToLegendTests.rvt" ) ).Count, Is.EqualTo( 2 ) ); // Reference + curView

            // An identical Id shows that the second run found and refilled the existing legend.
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

            View curView = App.UIDoc.ActiveView;
            int m_FilterViewCount = App.UIDoc.ActiveView.GetFilters().Count;

            Autodesk.Revit.UI.Result result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Autodesk.Revit.UI.Result.Succeeded ) );

            _ = App.UIDoc.RequestViewChange( curView );
            View legend = EvraRoUtils.GetGeneratedLegend( curView );
            Assert.That( legend, Is.Not.Null, "No ViewLegend was found. Check if function occured as expected." );

            // Counts TextNote elements owned by the legend view. The count equals the filter count
            // only if each filter yields exactly one text note.
            int m_FilterLegendCount = new FilteredElementCollector( App.Doc, legend.Id ).OfClass( typeof( TextNote ) ).GetElementCount();
            Assert.That( m_FilterLegendCount, Is.EqualTo( m_FilterViewCount ) );
            trans.RollBack();
         }
      }
   }
}
