using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class ResourcesUtilities
    {
        /// <summary>
        /// The resource manager with that base name, or null.
        /// </summary>
        public static ResourceManager GetResourceManager(List<ResourceManager> resourceManagers, string baseName)
        {
            return resourceManagers == null ? null : resourceManagers.FirstOrDefault(rm => rm != null && rm.BaseName == baseName);
        }
    }
}
