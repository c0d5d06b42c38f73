// Stand-in for the maker's shared library (Symelor.Shared.Components.TaskPerformer): replaces its
// TaskChooserListBox, which lists the plug-ins the TaskController loaded.
using System.Linq;
using System.Windows.Controls;
using Symelor.Shared.Components.TaskPerformer.Controller;

namespace Symelor.Shared.Components.TaskPerformer.View
{
    public class TaskChooserListBox : ListBox
    {
        public void LoadTasks()
        {
            ItemsSource = TaskController.Instance.Tasks.Select(task => task.GetName().Name).ToList();
        }
    }
}
