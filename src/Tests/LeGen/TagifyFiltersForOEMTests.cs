/*
 * Opens and activates TagifyFiltersForOEM04.rvt, then runs ConvertFiltersToLegend inside a
 * rolled-back transaction and expects success. The second test also walks each parameter filter of
 * the active view and tests every element in that view against it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Brimeto.Ribbon.LeGen;
using NUnit.Framework;
using System.Linq;

namespace Tests.LeGen {
   [RevitTest]
   class TagifyFiltersForOEMTests {
      [Test]
      [Order( 0 ), Description( "" )]
      public void TestExecute() {
         // The open must succeed first, because the command reads the active document and view.
         Result result = Utils.GetCommandData().OpenAndActivateDocument( @"TagifyFiltersForOEM04.rvt" );
         Assert.That( result, Is.EqualTo( Result.Succeeded ) );

         string message = default;
         using( Transaction trans = new( Utils.GetDoc( "TagifyFiltersForOEM04.rvt" ) ) ) {
            trans.Start();
            result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Result.Succeeded ) );
            trans.RollBack();
         }
      }
      [Test]
      [Order( 1 ), Description( "Get element Filter for the view, get the filter from the elementFilter, get the categories from the filter, get the view categories, built-in parameters and foreach element of each filter, apply the parameter filter and create a NORRALINGeneration" )]
      public void TestFilterFromElement() {
         Result result = Utils.GetCommandData().OpenAndActivateDocument( @"TagifyFiltersForOEM04.rvt" );
         Assert.That( result, Is.EqualTo( Result.Succeeded ) );
         Document doc = Utils.GetDoc( "TagifyFiltersForOEM04.rvt" );

         string message = default;
         using( Transaction trans = new( Utils.GetDoc( "TagifyFiltersForOEM04.rvt" ) ) ) {
            trans.Start();
            result = new ConvertFiltersToLegend().Run( Utils.GetCommandData(), ref message );
            Assert.That( result, Is.EqualTo( Result.Succeeded ) );

            View activeView = doc.ActiveView;
            foreach( ElementId item in activeView.GetFilters() ) {
               // The pattern match already excludes null, and filters that are not parameter
               // filters are skipped.
               if( doc.GetElement( item ) is ParameterFilterElement norralinFilter && norralinFilter != null ) {
                  foreach( Element x in new FilteredElementCollector( doc, activeView.Id ) ) {
                     // Passing elements are only asserted to be non-null, so the loop effectively
                     // checks that PassesFilter runs over every element of the view without
                     // throwing.
                     if( norralinFilter.GetElementFilter().PassesFilter( x ) ) {
                        Assert.That( x, Is.Not.EqualTo( null ), "item passed" );
                     }
                  }
               }
            }
            trans.RollBack();
         }
      }
   }
}
