using System;
using System.IO;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    /// <summary>
    /// The user's settings files: XML files in the per-user application data folder
    /// &lt;ApplicationData&gt;/&lt;product&gt;/&lt;sub-product&gt;, where the product names come from the
    /// add-in's configuration (ConfigAppDomain) or its resources.
    /// </summary>
    public class ApplicationData
    {
        public enum FileExistsAction
        {
            None,
            Delete,
        }

        private static string GetFolder(string product, string subProduct)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), product, subProduct);
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string GetFolder()
        {
            return GetFolder(ConfigAppDomain.GetValue("ApplicationData_Product", Resources.ApplicationData_Product),
                ConfigAppDomain.GetValue("ApplicationData_SubProduct", Resources.ApplicationData_SubProduct));
        }

        /// <summary>
        /// The full path of a settings file; a rooted path is kept as it is. The folder of a file
        /// in a sub-folder ("MC/Walls/sp_A.xml") is created when missing.
        /// </summary>
        public static string GetFilePath(string fileName)
        {
            if (Path.IsPathRooted(fileName))
            {
                return fileName;
            }
            string path = Path.Combine(GetFolder(), Serializer.PrepareFileName(fileName));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>
        /// The full path of a settings file; with Delete an existing file is removed first.
        /// </summary>
        public static string GetFileName(string fileName, FileExistsAction action)
        {
            string path = GetFilePath(fileName);
            if (action == FileExistsAction.Delete && File.Exists(path))
            {
                File.Delete(path);
            }
            return path;
        }

        public static string GetFileName(string fileName, bool deleteExisting)
        {
            return GetFileName(fileName, deleteExisting ? FileExistsAction.Delete : FileExistsAction.None);
        }

        public static void DeleteFile(string fileName)
        {
            string path = GetFilePath(fileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void RenameFile(string fileName, string newFileName)
        {
            string path = GetFilePath(fileName);
            if (File.Exists(path))
            {
                string target = GetFileName(newFileName, FileExistsAction.Delete);
                File.Move(path, target);
            }
        }

        /// <summary>
        /// The object read from the settings file, or null when the file is missing or unreadable.
        /// </summary>
        public static object DeserializeXml(Type type, string fileName)
        {
            return DeserializeXml(type, fileName, false);
        }

        /// <summary>
        /// With deleteUnreadable an unreadable file is removed, so the next save starts clean.
        /// </summary>
        public static object DeserializeXml(Type type, string fileName, bool deleteUnreadable)
        {
            return Deserialize(type, GetFilePath(fileName), deleteUnreadable);
        }

        public static object DeserializeXml(Type type, string fileName, string product, string subProduct)
        {
            return Deserialize(type, Path.Combine(GetFolder(product, subProduct), fileName), false);
        }

        private static object Deserialize(Type type, string path, bool deleteUnreadable)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                return Serializer.DeserializeXml(type, path);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ApplicationData.DeserializeXml " + path, ex);
                if (deleteUnreadable)
                {
                    File.Delete(path);
                }
                return null;
            }
        }

        public static void SerializeXml(object value, string fileName)
        {
            Serializer.SerializeXml(value, GetFilePath(fileName));
        }

        public static void SerializeXml(object value, string fileName, string product, string subProduct)
        {
            Serializer.SerializeXml(value, Path.Combine(GetFolder(product, subProduct), fileName));
        }
    }
}
