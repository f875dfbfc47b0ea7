using System.ComponentModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace NORRALINUtils
{
    /// <summary>
    /// A command's model: Initialise gathers what the dialog shows, and Process does the work once
    /// the user has confirmed it.
    /// </summary>
    public abstract class NORRALINModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract Result Initialise(ExternalCommandData commandData, ref string message, ElementSet elements);

        public abstract Result Process(ExternalCommandData commandData, ref string message, ElementSet elements);

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
