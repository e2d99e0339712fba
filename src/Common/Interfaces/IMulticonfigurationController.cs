/*
 * Controller contract for reading the current configuration name and requesting a new name, with a
 * bool result reporting the outcome.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Interfaces
    {
    /// <summary>
    /// Дефинира контролера на мултиконфигурацията.
    /// </summary>
    public interface IMulticonfigurationController
        {
        string GetConfigurationName();

        bool ChangeConfigurationName( string newName );
        }
    }
