/*
 * Runs the printer's audit reports, selected either by a range of Z close numbers or by a date
 * range, and then collects the exported audit output. Each constructor parses the range and the
 * report kind from text. GenerarDocumentoFiscal2G then asks the printer object for the report,
 * runs getaudar.exe from the working directory against the printer's IP, and waits for it to exit.
 * Finally it copies afip files from the working directory into H:\AFIP, creating that folder first
 * when it is missing.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using hfl.argentina;
using static hfl.argentina.HasarImpresoraFiscalRG3561;
using DHAGeneral.Archivos;

namespace ImpresoraFiscal.Hasar._2G
{
    public class AuditoriaEntreCierres2G
    {
        public Int32 Desde { get; set; }
        public Int32 Hasta { get; set; }
        public TipoReporteAuditoria TipoReporte { get; set; }

        /// <summary>
        /// Convert.ToInt32 throws FormatException on non-numeric text and turns a null string into
        /// 0. "T" selects the summarized report; any other value, including null, selects the
        /// detailed one.
        /// </summary>
        public AuditoriaEntreCierres2G(String sDesde, String sHasta, String sTipoReporte)
        {
            Desde = Convert.ToInt32(sDesde);
            Hasta = Convert.ToInt32(sHasta);
            if (sTipoReporte == "T")
            {
                TipoReporte = TipoReporteAuditoria.Resumido;
            }
            else
            {
                TipoReporte = TipoReporteAuditoria.Detallado;
            }
        }

        public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar, string IP)
        {
            try
            {
                hasar.ReportarZetasPorNumeroZeta(Desde, Hasta, TipoReporte);
            }
            catch (Exception ex)
            {
                // When the printer refuses because the fiscal day is over, a Z close is issued and
                // the report is retried once. A second failure, or any other error, propagates to
                // the caller.
                if (ex.Message.Contains("POS_DOCUMENT_BEYOND_FISCAL_DAY"))
                {
                    hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CierreZ);
                    hasar.ReportarZetasPorNumeroZeta(Desde, Hasta, TipoReporte);
                }
                else
                    throw ex;
            }


            // Embedded quotes are removed and the address is wrapped in quotes so that it stays
            // one argument. A null IP becomes an empty quoted argument.
            String ipArgumento = "\"" + (IP ?? String.Empty).Replace("\"", String.Empty) + "\"";
            ProcessStartInfo psi = null;
            if (TipoReporte == TipoReporteAuditoria.Resumido)
            {
                // -a requests the summary and -m the detail. -z takes the close numbers padded to
                // four digits, so 5 and 12 become 0005 0012.
                psi = new ProcessStartInfo(Path.Combine(Environment.CurrentDirectory, "getaudar.exe"), "-p " + ipArgumento + " -i xml -a -z " + Desde.ToString("0000") + " " + Hasta.ToString("0000"));
            }
            else
            {
                psi = new ProcessStartInfo(Path.Combine(Environment.CurrentDirectory, "getaudar.exe"), "-p " + ipArgumento + " -i xml -m -z " + Desde.ToString("0000") + " " + Hasta.ToString("0000"));
            }

            Console.WriteLine(psi.FileName);
            // Blocks until getaudar.exe exits, so the copy below only runs after the tool has
            // finished.
            using (Process proceso = Process.Start(psi)) proceso.WaitForExit();
            if (!Directory.Exists(@"H:\AFIP"))
                Directory.CreateDirectory(@"H:\AFIP");
            ManejoArchivos.CopiarArchivo("afip.zip", @"H:\AFIP\afipHasar2G.zip", true);
        }
    }

    public class AuditoriaEntreFechas2G
    {
        public DateTime Desde { get; set; }
        public DateTime Hasta { get; set; }
        public TipoReporteAuditoria TipoReporte { get; set; }

        public AuditoriaEntreFechas2G(String sDesde, String sHasta, String sTipoReporte)
        {
            // Each date is six digits in yyMMdd order: the first two digits plus 2000 give the
            // year, then come month and day. Text shorter than six characters makes Substring
            // throw, and an impossible month or day makes the DateTime constructor throw.
            Desde = new DateTime(2000+Convert.ToInt32(sDesde.Substring(0,2)), Convert.ToInt32(sDesde.Substring(2, 2)), Convert.ToInt32(sDesde.Substring(4,2)));
            Hasta = new DateTime(2000 + Convert.ToInt32(sHasta.Substring(0,2)), Convert.ToInt32(sHasta.Substring(2, 2)), Convert.ToInt32(sHasta.Substring(4,2)));
            if (sTipoReporte == "T")
            {
                TipoReporte = TipoReporteAuditoria.Resumido;
            }
            else
            {
                TipoReporte = TipoReporteAuditoria.Detallado;
            }
        }
        public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar, string IP)
        {
            try
            {
                hasar.ReportarZetasPorFecha(Desde, Hasta, TipoReporte);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("POS_DOCUMENT_BEYOND_FISCAL_DAY"))
                {
                    hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CierreZ);
                    hasar.ReportarZetasPorFecha(Desde, Hasta, TipoReporte);
                }
                else
                    throw ex;
            }
            
            
            String ipArgumento = "\"" + (IP ?? String.Empty).Replace("\"", String.Empty) + "\"";
            ProcessStartInfo psi = null;
            if (TipoReporte == TipoReporteAuditoria.Resumido)
            {
                // The dates are sent back in the same yyMMdd form, without the -z flag that the
                // close-number variant uses.
                psi = new ProcessStartInfo(Path.Combine(Environment.CurrentDirectory, "getaudar.exe"), "-p " + ipArgumento + " -i xml -a " + Desde.ToString("yyMMdd") + " " + Hasta.ToString("yyMMdd"));
            }
            else
            {
                psi = new ProcessStartInfo(Path.Combine(Environment.CurrentDirectory, "getaudar.exe"), "-p " + ipArgumento + " -i xml -m " + Desde.ToString("yyMMdd") + " " + Hasta.ToString("yyMMdd"));
            }
            // Starts the executable directly instead of through the shell.
            psi.UseShellExecute = false;
            Console.WriteLine(psi.FileName);
            using (Process proceso = Process.Start(psi)) proceso.WaitForExit();
            if (!Directory.Exists(@"H:\AFIP"))
                Directory.CreateDirectory(@"H:\AFIP");
            
            // The close-number variant copies only afip.zip under a fixed name. This variant
            // copies every afip*.* file found at the top level of the working directory into
            // H:\AFIP\.
            var filesToCopy = Directory.GetFiles(Environment.CurrentDirectory, "afip*.*",SearchOption.TopDirectoryOnly);
            foreach (String zipFile in filesToCopy)
            {
                ManejoArchivos.CopiarArchivoACarpeta(zipFile, @"H:\AFIP\");
            }
        }
    }
}
