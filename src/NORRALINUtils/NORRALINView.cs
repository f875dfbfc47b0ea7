using System.Windows;

namespace NORRALINUtils
{
    /// <summary>
    /// A command's dialog, bound to its model.
    /// </summary>
    public class NORRALINView : Window
    {
        public NORRALINView(NORRALINModel model)
        {
            DataContext = model;
        }

        protected void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
