using System.Linq;
using System;
using System.IO;
using System.Configuration;

namespace ImpresoraFiscal.Hasar._2G.Extensions
{
    /// <summary>
    /// Clase que se utiliza para utilizar los parámetros de AppSettings
    /// </summary>
	public class AppSettings
    {
        public static DateTime GetConfigUpdatedDate()
        {
            // The config file is reopened on every call, so values written by SetConfigParameter
            // are seen without restarting.
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            return File.GetLastWriteTime(configuration.FilePath);
        }

        // Settings ------------------------------------------
        /// <summary>
        /// Verifica si el parámetro recibido existe o no en AppSettings
        /// </summary>
        /// <param name="Variable">Parámetro a verificar su existencia</param>
        /// <returns>True si el parámetro recibido existe</returns>
        public static bool ExistConfigParameter(string Variable)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            return configuration.AppSettings.Settings.AllKeys.FirstOrDefault((string x) => x == Variable) != null;
        }

        /// <summary>
        /// Obtiene el parámetro del AppSettings
        /// </summary>
        /// <returns></returns>
        public static T GetConfigParameter<T>(string Variable)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Throws NullReferenceException when the key does not exist; check with
            // ExistConfigParameter first. Convert.ChangeType throws if the text does not convert
            // to T.
            return (T)Convert.ChangeType(configuration.AppSettings.Settings[Variable].Value, typeof(T));
        }

        public static string GetConfigParameter(string Variable)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            return configuration.AppSettings.Settings[Variable].Value;
        }

        /// <summary>
        /// Setea un determinado parámetro en AppSettings
        /// </summary>
        /// <param name="Variable">Parametro que se desea setear</param>
        /// <param name="Valor">Valor que va setear en el parámetro</param>
        public static void SetConfigParameter<T>(string Variable, T Valor)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Add fails on an existing key, so the key is updated when present. Valor must not be
            // null, because ToString is called on it.
            if (!AppSettings.ExistConfigParameter(Variable))
            {
                configuration.AppSettings.Settings.Add(Variable, Valor.ToString());
            }
            else
            {
                configuration.AppSettings.Settings[Variable].Value = Valor.ToString();
            }
            // Modified mode writes only changed settings back to the exe config file.
            configuration.Save(ConfigurationSaveMode.Modified);
        }
    }
}
