// Stand-in for Westwind.Wpf.Controls' LocalizationSettings, which no package registry serves. It
// keeps the resource managers the program registers and the culture it currently shows.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Westwind.Wpf.Controls
{
    public class LocalizationSettings
    {
        private static LocalizationSettings _current;

        private readonly Dictionary<string, ResourceManager> _resourceManagers = new Dictionary<string, ResourceManager>();

        public static LocalizationSettings Current
        {
            get { return _current; }
        }

        public CultureInfo CurrentCulture { get; set; }

        /// <summary>
        /// Starts the settings with the main assembly's resource manager and the current UI
        /// culture.
        /// </summary>
        public static void Initialize(Assembly assembly, ResourceManager resourceManager)
        {
            _current = new LocalizationSettings();
            _current.CurrentCulture = CultureInfo.CurrentUICulture;
            _current._resourceManagers[assembly.GetName().Name] = resourceManager;
        }

        /// <summary>
        /// Registers the Properties.Resources of another assembly under the given name.
        /// </summary>
        public static void AddAssembly(string name, Assembly assembly)
        {
            _current._resourceManagers[name] = new ResourceManager(assembly.GetName().Name + ".Properties.Resources", assembly);
        }
    }
}
