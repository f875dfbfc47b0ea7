using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NUnit.Framework;
using NUnit.Framework.Interfaces;

namespace Tests {
   /// <summary>
   /// The test host: each test gets a fresh stand-in Revit, so model files are read anew.
   /// </summary>
   [AttributeUsage( AttributeTargets.Class )]
   public class RevitTestAttribute : Attribute, ITestAction {
      public ActionTargets Targets => ActionTargets.Test;
      public void BeforeTest( ITest test ) => App.UIApp = new UIApplication();
      public void AfterTest( ITest test ) { }
   }

   public static class App {
      public static UIApplication UIApp { get; internal set; }
      public static UIDocument UIDoc => UIApp.ActiveUIDocument;
      public static Document Doc => UIDoc.Document;
   }

   public static class Utils {
      /// <summary>Opens and activates the model file from the test output, or takes it when it is open.</summary>
      public static Document GetDoc( string fileName ) => App.UIApp.OpenAndActivateDocument( PathOf( fileName ) ).Document;
      public static ExternalCommandData GetCommandData() => new() { Application = App.UIApp };
      public static Result OpenAndActivateDocument( this ExternalCommandData commandData, string fileName ) =>
         commandData.Application.OpenAndActivateDocument( PathOf( fileName ) ) != null ? Result.Succeeded : Result.Failed;
      private static string PathOf( string fileName ) => Path.Combine( TestContext.CurrentContext.TestDirectory, fileName );
   }
}
