// Stand-in for the printer maker's audit download tool getaudar.exe, which can't be had here: it
// downloads nothing, and writes afip.zip into the working folder with one XML file stating what
// was asked for.
//   getaudar -p "<ip>" -i xml -a|-m [-z] <desde> <hasta>
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace getaudar
{
    class Program
    {
        static int Main(string[] args)
        {
            String impresora = null, tipo = null;
            Boolean porZeta = false;
            List<String> rango = new List<String>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "-p": impresora = args[++i]; break;
                    case "-i": i++; break;
                    case "-a": tipo = "resumida"; break;
                    case "-m": tipo = "detallada"; break;
                    case "-z": porZeta = true; break;
                    default: rango.Add(args[i]); break;
                }
            }
            if (impresora == null || tipo == null || rango.Count != 2)
            {
                Console.Error.WriteLine("Uso: getaudar -p <ip> -i xml -a|-m [-z] <desde> <hasta>");
                return 1;
            }

            XElement auditoria = new XElement("auditoria",
                new XAttribute("impresora", impresora),
                new XAttribute("tipo", tipo),
                new XAttribute("rango", porZeta ? "zetas" : "fechas"),
                new XAttribute("desde", rango[0]),
                new XAttribute("hasta", rango[1]));

            using (ZipArchive zip = new ZipArchive(File.Create("afip.zip"), ZipArchiveMode.Create))
            using (Stream xml = zip.CreateEntry("auditoria.xml").Open())
            {
                new XDocument(auditoria).Save(xml);
            }
            Console.WriteLine("afip.zip: " + auditoria);
            return 0;
        }
    }
}
