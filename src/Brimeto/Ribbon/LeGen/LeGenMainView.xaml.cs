/*
 * Code-behind that hands a LeGenModel to the NORRALINView base, then loads the XAML.
 */
using NORRALINUtils;

namespace Brimeto.Ribbon.LeGen {
   public partial class LeGenMainView : NORRALINView {
      public LeGenMainView( LeGenModel model ) : base(model) {
         InitializeComponent();
      }
   }
}
