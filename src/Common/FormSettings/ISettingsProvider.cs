/*
 * Exposes a readable and writable settings dictionary that maps string keys to object values.
 */
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings
    {
    /// <summary>
    /// Двуслойната абстракция Settings-SettingsProvider.
    /// </summary>
    public interface ISettingsProvider
        {
        SerializableDictionary<string, object> Settings { get; set; }
        }
    }
