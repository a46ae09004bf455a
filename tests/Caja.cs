using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

// Tests share the working folder and the printer's files: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImpresoraFiscal.Hasar._2G.Tests
{
    /// <summary>
    /// A POS working folder holding a copy of the build output, as SPOOL2G runs on its host, with
    /// the H:\ folders the program writes into.
    /// </summary>
    public sealed class Caja : IDisposable
    {
        public readonly String Carpeta = Path.Combine(Path.GetTempPath(), "spool2g-" + Guid.NewGuid().ToString("N"));
        private readonly String _anterior = Environment.CurrentDirectory;

        public Caja()
        {
            Directory.CreateDirectory(Carpeta);
            foreach (String archivo in new[] { "SPOOL2G.exe", "SPOOL2G.exe.config", "getaudar.exe", "hfl.argentina.dll", "DHAGeneral.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, archivo), Path.Combine(Carpeta, archivo));
            foreach (String carpeta in new[] { @"H:\MAESTROS", @"H:\CFISCAL\", @"H:\AFIP\" })
                Directory.CreateDirectory(Path.Combine(Carpeta, carpeta));
        }

        /// <summary>
        /// Writes a spool file: '|' separates fields (character 28), "&lt;DEL&gt;" is character 127.
        /// </summary>
        public void Spool(String nombre, params String[] lineas)
        {
            String texto = String.Join("\r\n", lineas).Replace('|', (Char)28).Replace("<DEL>", "\x7f") + "\r\n";
            File.WriteAllText(Path.Combine(Carpeta, nombre), texto, Encoding.GetEncoding(437));
        }

        /// <summary>
        /// Runs SPOOL2G.exe under Mono, as the POS starts it, and returns its exit code.
        /// </summary>
        public Int32 Correr(params String[] argumentos)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "SPOOL2G.exe " + String.Join(" ", argumentos))
            {
                WorkingDirectory = Carpeta,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            psi.EnvironmentVariables["LANG"] = "es_AR.UTF-8";
            using (Process proceso = Process.Start(psi))
            {
                Consola = proceso.StandardOutput.ReadToEnd() + proceso.StandardError.ReadToEnd();
                Assert.True(proceso.WaitForExit(60000));
                return proceso.ExitCode;
            }
        }

        public String Consola { get; private set; }

        public String Leer(String archivo)
        {
            return File.ReadAllText(Path.Combine(Carpeta, archivo), Encoding.GetEncoding(437));
        }

        public String Salida { get { return File.ReadAllText(Path.Combine(Carpeta, "salida.txt")); } }
        public String Papel { get { return File.ReadAllText(Path.Combine(Carpeta, "papel-127.0.0.1.txt")); } }
        public String Memoria { get { return File.ReadAllText(Path.Combine(Carpeta, "impresora-127.0.0.1.txt")); } }

        /// <summary>
        /// Adds lines to the printer's memory file, as a technician edits it.
        /// </summary>
        public void Impresora(params String[] lineas)
        {
            File.AppendAllLines(Path.Combine(Carpeta, "impresora-127.0.0.1.txt"), lineas);
        }

        public String Ajuste(String clave)
        {
            XElement ajuste = XDocument.Load(Path.Combine(Carpeta, "SPOOL2G.exe.config")).Descendants("add").FirstOrDefault(x => (String)x.Attribute("key") == clave);
            return ajuste == null ? null : (String)ajuste.Attribute("value");
        }

        public void Ajuste(String clave, String valor)
        {
            String ruta = Path.Combine(Carpeta, "SPOOL2G.exe.config");
            XDocument config = XDocument.Load(ruta);
            config.Descendants("add").First(x => (String)x.Attribute("key") == clave).SetAttributeValue("value", valor);
            config.Save(ruta);
        }

        /// <summary>
        /// Record n of a fixed-length record file in H:\MAESTROS.
        /// </summary>
        public String Registro(String archivo, Int32 numero, Int32 largo)
        {
            return Leer(Path.Combine(@"H:\MAESTROS", archivo)).Substring((numero - 1) * largo, largo);
        }

        public String Zip(String archivo)
        {
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(Carpeta, archivo)))
            using (StreamReader lector = new StreamReader(zip.Entries.Single().Open()))
                return lector.ReadToEnd();
        }

        /// <summary>
        /// For tests that call the program's classes in this process: they work in this folder.
        /// </summary>
        public Caja Entrar()
        {
            Environment.CurrentDirectory = Carpeta;
            return this;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _anterior;
            Directory.Delete(Carpeta, true);
        }
    }
}
