using System.Reflection;
using System.IO;
using System;

namespace ImpresoraFiscal.Hasar._2G.Extensions
{
    /// <summary>
    /// Clase para obtener los bytes de los recursos de los archivos del EXE
    /// </summary>
	internal static class Resources
    {
        /// <summary>
        /// Extrae los bytes del archivo
        /// </summary>
        /// <param name="Name">Archivo que se desea obtener los bytes</param>
        /// <returns></returns>
        public static byte[] getStreamResource(string Name)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // Resource names are the namespace of Program followed by ".Resources." and the file
            // name, so Name must include the extension and match the casing.
            using (Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(typeof(Program).Namespace + ".Resources." + Name))
            {
                if (manifestResourceStream == null)
                {
                    throw new ArgumentException("No resource with name " + Name);
                }
                int longitud = (int)manifestResourceStream.Length;
                byte[] contenido = new byte[longitud];
                // A single Read may return fewer bytes than requested; the result is not checked,
                // so the tail of the array could stay zero.
                manifestResourceStream.Read(contenido, 0, longitud);
                return contenido;
            }
        }
    }
}
