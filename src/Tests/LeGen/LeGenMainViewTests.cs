/*
 * Builds a LeGenModel from LeGenViewTest.rvt and wraps it in LeGenMainView inside a rolled-back
 * transaction. The tests check that construction works and that MainGrid receives a data context.
 * The class is excluded on Mono.
 */
using Brimeto.Ribbon.LeGen;
using NUnit.Framework;

namespace Tests.LeGen {
   [RevitTest]
   [Platform( Exclude = "Mono" )]
   internal class LeGenMainViewTests {
      [Test]
      [Order( 0 ), Description( "" )]
      public void InitializeLeGenView() {
         Autodesk.Revit.UI.ExternalCommandData commandData = Utils.GetCommandData();
         string message = default;
         Autodesk.Revit.DB.ElementSet elementSet = default;
         using( Autodesk.Revit.DB.Transaction trans = new( commandData.Application.Application.Documents.get_Item( "LeGenViewTest.rvt" ) ) ) {
            trans.Start();
            LeGenModel model = new();
            // The Initialise result is discarded, so these tests check view construction, not the
            // outcome of initialisation.
            model.Initialise( commandData, ref message, elementSet );
            LeGenMainView view = new( model );
            // InitializeComponent runs a second time here, after the constructor has already
            // called it.
            view.InitializeComponent();
            trans.RollBack();
         }
      }
      [Test]
      [Order( 1 ), Description( "Test is for checking if properties are initialized." )]
      public void TestOnNORRALINUserLoaded() {
         Autodesk.Revit.UI.ExternalCommandData commandData = Utils.GetCommandData();
         string message = default;
         Autodesk.Revit.DB.ElementSet elementSet = default;
         using( Autodesk.Revit.DB.Transaction trans = new( commandData.Application.Application.Documents.get_Item( "LeGenViewTest.rvt" ) ) ) {
            trans.Start();
            LeGenModel model = new();
            model.Initialise( commandData, ref message, elementSet );
            LeGenMainView view = new( model );
            // Checks that MainGrid has a data context once the view is built with the model.
            Assert.That( view.MainGrid.DataContext, Is.Not.Null );
            trans.RollBack();
         }
      }
   }
}
