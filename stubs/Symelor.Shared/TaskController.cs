// Stand-in for the maker's shared library (Symelor.Shared): replaces its TaskController and
// PluginsLoadingException with the members the Est program calls. The tasks are the plug-in
// assemblies of the Plugins folder.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;

namespace Symelor.Shared.Components.TaskPerformer
{
    /// <summary>
    /// Names the plug-ins that could not be loaded.
    /// </summary>
    public class PluginsLoadingException : Exception
    {
        public PluginsLoadingException(IList<string> plugins)
            : base("Plug-ins not loaded: " + string.Join(", ", plugins))
        {
            Plugins = new ReadOnlyCollection<string>(plugins);
        }

        public ReadOnlyCollection<string> Plugins { get; private set; }
    }
}

namespace Symelor.Shared.Components.TaskPerformer.Controller
{
    public class TaskController : IDisposable
    {
        private static TaskController _Instance;
        private static bool _AutomaticallyDoFirstInitialisation = true;

        /// <summary>
        /// Whether the instance loads the plug-ins when it is first asked for.
        /// </summary>
        public static bool AutomaticallyDoFirstInitialisation
        {
            get { return _AutomaticallyDoFirstInitialisation; }
            set { _AutomaticallyDoFirstInitialisation = value; }
        }

        public static TaskController Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new TaskController();
                    if (AutomaticallyDoFirstInitialisation)
                    {
                        _Instance.InitializeTaskController();
                    }
                }
                return _Instance;
            }
        }

        private readonly List<Assembly> _Tasks = new List<Assembly>();

        public IEnumerable<Assembly> Tasks
        {
            get { return _Tasks; }
        }

        /// <summary>
        /// Loads every assembly of the Plugins folder beside the entry assembly. The ones that
        /// load are kept; the others are named in the PluginsLoadingException thrown at the end.
        /// </summary>
        public void InitializeTaskController()
        {
            List<string> failed = new List<string>();
            string folder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Plugins");
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    Assembly plugin = Assembly.LoadFrom(file);
                    // Loading the types also fails for a plug-in whose dependencies are missing.
                    plugin.GetTypes();
                    _Tasks.Add(plugin);
                }
                catch (Exception)
                {
                    failed.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            if (failed.Count > 0)
            {
                throw new PluginsLoadingException(failed);
            }
        }

        public void CleanUpTasks()
        {
            _Tasks.Clear();
        }

        public void Dispose()
        {
            CleanUpTasks();
            _Instance = null;
        }
    }
}
