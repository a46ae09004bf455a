/*
 * Runs each job from start to finish. A Caja folder gets a spool file or lines in the printer's
 * memory, then SPOOL2G.exe runs there under Mono with the job's arguments. Each test then checks
 * some of the following: the exit code, salida.txt, the printed paper, the printer memory, the
 * config file or the fixed-length records in H:\MAESTROS. Where a test runs the program more than
 * once, each run builds on what the earlier run left behind, such as document numbers, closes and
 * settings. Trabajo12 and Trabajo13 call the program's classes directly instead of starting the
 * executable.
 */
using System;
using System.IO;
using System.Linq;
using hfl.argentina;
using Xunit;
using static hfl.argentina.HasarImpresoraFiscalRG3561;

namespace ImpresoraFiscal.Hasar._2G.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, each run the way its user runs it.
    /// </summary>
    public class TrabajosTests
    {
        /// <summary>
        /// A type T document with one item of 100.00 at 21.00, a 100.00 cash payment, E, and the
        /// footer-20 &lt;DEL&gt; line that LineaFiscal1G treats as the end of the document;
        /// ReglasTests uses it too.
        /// </summary>
        public static readonly String[] Tique = { "@|T|C", "B|Aspirina|1.000|100.00|21.00|M", "D|Efectivo|100.00", "E", "]|20|<DEL>" };

        [Fact]
        public void Trabajo01_LimiteMuestraElDeLaImpresora1()
        {
            using (Caja caja = new Caja())
            {
                // The limit is read from the printer's memory file and is shown exactly as the
                // printer stores it.
                caja.Impresora("Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR=1234.50");
                Assert.Equal(0, caja.Correr("limite", "1"));
                Assert.Contains("Limite en pesos: 1234.50", caja.Consola);
            }
        }

        [Fact]
        public void Trabajo02_ImprimeFacturaYNotaDeCreditoYGuardaSusNumeros()
        {
            using (Caja caja = new Caja())
            {
                // This CFISCAL template goes with job 000123, and its {NROTIC} is checked after
                // the run.
                File.WriteAllText(Path.Combine(caja.Carpeta, @"H:\CFISCAL\", "02000123.TXT"), "Tique {NROTIC}");
                caja.Spool("1_000123.TXT",
                    "]|1|FARMACIA CENTRAL", "]|2|\u25A0Oferta del dia", "]|3|Av. Siempre Viva 123", "]|4|Vn: 0001", "]|11|Gracias por su compra",
                    "b|Cliente SA|30712345679|I|C|Calle Falsa 1", "@|A|C", "A|Lote 123",
                    "B|Aspirina x 20|2.000|150.50|21.00|M", "B|Ibuprofeno|1.000|300.00|21.00|M",
                    "T|Descuento jubilado|30.00|m", "C", "D|Efectivo|600.00", "E", "]|20|<DEL>",
                    "Ç|S|C", "B|Devolucion|1.000|150.50|21.00|M", "D|Efectivo|150.50", "E", "]|20|<DEL>");

                Assert.Equal(0, caja.Correr("1_000123.TXT", "salida.txt"));

                Assert.Equal("Comprobante numero: 1 impreso correctamente.", caja.Salida);
                String[] papel = caja.Papel.Split('\n');
                // Header lines 1 to 10 print before the document, each with its own style.
                Int32 factura = Array.FindIndex(papel, x => x.StartsWith("FacturaA Nro 0001-00000001"));
                Assert.Equal(new[] { "[negrita] FARMACIA CENTRAL", "[doble ancho] Oferta del dia", "Av. Siempre Viva 123", "[negrita] Vn: 0001" },
                    papel.Skip(factura - 4).Take(4));
                Assert.Contains("Cliente: Cliente SA - CUIT 30712345679 - ResponsableInscripto", papel);
                Assert.Contains("Lote 123", papel);
                // 2 x 150.50 is 301.00, and adding 300.00 for Ibuprofeno gives the subtotal of
                // 601.00.
                Assert.Contains(papel, x => x.StartsWith("Aspirina x 20  2 x 150.50") && x.EndsWith("301.00"));
                Assert.Contains(papel, x => x.StartsWith("Descuento jubilado (Descuento)") && x.EndsWith("-30.00"));
                Assert.Contains(papel, x => x.StartsWith("Subtotal") && x.EndsWith("601.00"));
                // Footer 11 prints after the document line, unlike the headers.
                Assert.True(Array.IndexOf(papel, "Gracias por su compra") > factura);
                // The 30.00 'm' discount takes 601.00 down to a total of 571.00.
                Assert.Contains(papel, x => x.StartsWith("TOTAL") && x.EndsWith("571.00"));
                // The 'Ç|S|C' block in the same file becomes credit note B, with its own number 1.
                Assert.Contains(papel, x => x.StartsWith("NotaDeCreditoB Nro 0001-00000001"));
                Assert.Contains(papel, x => x.StartsWith("TOTAL") && x.EndsWith("150.50"));
                Assert.Contains("(cajon de dinero abierto)", papel);
                // POS and number of the first document; the copy index holds type and number per slot.
                Assert.Equal("000100000001", caja.Registro("FISCAL01", 123, 12));
                // 55 characters are five slots of 11, each a three-digit type code followed by an
                // eight-digit number; the factura and the credit note fill two slots and the other
                // three are blank.
                Assert.Equal("00100000001" + "00800000001" + new String(' ', 33), caja.Registro("FISCAL01C", 123, 55));
                // The template is rewritten in place, with {NROTIC} replaced by the eight-digit
                // number.
                Assert.Equal("Tique 00000001", caja.Leer(Path.Combine(@"H:\CFISCAL\", "02000123.TXT")));

                // Every item in total mode ('m') is printed, not only the first.
                caja.Spool("1_000124.TXT", "@|T|C", "B|Aspirina|1.000|100.00|21.00|M", "B|Bonif 1|1.000|10.00|21.00|m",
                    "B|Bonif 2|1.000|5.00|21.00|m", "D|Efectivo|85.00", "E", "]|20|<DEL>");
                Assert.Equal(0, caja.Correr("1_000124.TXT", "salida.txt"));
                papel = caja.Papel.Split('\n');
                // Both 'm' items print as bonifications, and 100.00 - 10.00 - 5.00 = 85.00.
                Assert.Contains(papel, x => x.StartsWith("Bonif 1 (Bonificacion)") && x.EndsWith("-10.00"));
                Assert.Contains(papel, x => x.StartsWith("Bonif 2 (Bonificacion)") && x.EndsWith("-5.00"));
                Assert.Contains(papel, x => x.StartsWith("TOTAL") && x.EndsWith("85.00"));
            }
        }

        [Fact]
        public void Trabajo03_ReciboXImprimeElPrimeroYReimprimeLosDemas()
        {
            using (Caja caja = new Caja())
            {
                // Three ReciboX blocks in one file: the first one prints, and the two that follow
                // reprint it.
                caja.Spool("1_000130.TXT", "Ç|x|C", "B|Cuota marzo|1.000|100.00|0.00|M", "B|Cuota abril|1.000|50.00|0.00|M",
                    "B|Nota de credito|1.000|-30.00|0.00|M", "ù|Pago de cuotas", "E", "]|20|<DEL>",
                    "Ç|x|C", "B|Cuota marzo|1.000|100.00|0.00|M", "E", "]|20|<DEL>",
                    "Ç|x|C", "B|Cuota marzo|1.000|100.00|0.00|M", "E", "]|20|<DEL>");

                Assert.Equal(0, caja.Correr("1_000130.TXT", "salida.txt"));

                Assert.Equal("Comprobante numero: 1 impreso correctamente.", caja.Salida);
                String[] papel = caja.Papel.Split('\n');
                // The negative item is taken from the first positive one only.
                Assert.Contains(papel, x => x.StartsWith("Cuota marzo  1 x 70.00"));
                // Marzo's 100.00 - 30.00 = 70.00, plus abril's 50.00, gives the 120.00 paid.
                Assert.Contains(papel, x => x.StartsWith("Cuota abril  1 x 50.00"));
                Assert.Contains(papel, x => x.StartsWith("Pagó:") && x.EndsWith("120.00"));
                // The second and third blocks each produce a copy of receipt 1 instead of a new
                // receipt.
                Assert.Equal(2, papel.Count(x => x.StartsWith("COPIA DE ReciboX Nro 0001-00000001")));
                // The record keeps the number of the receipt that was printed.
                Assert.Equal("000100000001", caja.Registro("FISCAL01", 130, 12));

                // The negative amount is taken once from the positive item's whole amount.
                caja.Spool("1_000131.TXT", "Ç|x|C", "B|Cuota marzo|3.000|100.00|0.00|M", "B|Nota de credito|1.000|-30.00|0.00|M", "E", "]|20|<DEL>");
                Assert.Equal(0, caja.Correr("1_000131.TXT", "salida.txt"));
                papel = caja.Papel.Split('\n');
                // 3 x 100.00 = 300.00, minus 30.00 is 270.00, which is shown as a unit price of
                // 90.00.
                Assert.Contains(papel, x => x.StartsWith("Cuota marzo  3 x 90.00"));
                Assert.Contains(papel, x => x.StartsWith("Pagó:") && x.EndsWith("270.00"));
            }
        }

        [Fact]
        public void Trabajo04_PresupuestoYNoFiscalesConPiesYCodigosDeBarras()
        {
            using (Caja caja = new Caja())
            {
                caja.Spool("1_000140.TXT", Tique.Concat(new[] {
                    "]|1|COMPROBANTE DE RECETA", "]|2|Farmacia", "]|3|Sucursal 1", "]|4|Tique {NROTIC}",
                    "H", "I|PAMI Afiliado 123456", "]|11|Receta/Matricula:0123456789012", "J",
                    "@|P|C", "B|Presupuestado|2.000|10.00|21.00|M", "T|Descuento especial|5.00|m", "D|Efectivo|15.00", "E", "]|20|<DEL>",
                    "H", "I|Orden", "]|12|Codigo Autorizacion: 12345", "J",
                    "H", "I|Orden", "]|13|Orden-Autor: 54321", "J" }).ToArray());

                Assert.Equal(0, caja.Correr("1_000140.TXT", "salida.txt"));

                String[] papel = caja.Papel.Split('\n');
                // {NROTIC} becomes 00000002, since on first use the control item takes number 1
                // (see Trabajo10) and this Tique takes 2.
                Assert.Contains("Tique 00000002", papel);
                Assert.DoesNotContain("{NROTIC}", caja.Papel);
                // The 13 digits after "Receta/Matricula:" print as an EAN13 barcode, shown without
                // the leading 0.
                Assert.Contains("Codigo de barras EAN13 123456789012", papel);
                // In the 'P' document the discount and the payment print as text columns: 25 wide
                // for the name and 10 for the amount, with a comma as the decimal mark.
                Assert.Contains("Descuento especial".PadRight(25) + "5,00".PadLeft(10), papel);
                Assert.Contains("Efectivo".PadRight(25) + "15,00".PadLeft(10), papel);
                // Footers 12 and 13 give ITF barcodes, and their five-digit values come out with a
                // leading 0 to make six digits.
                Assert.Contains("Codigo de barras ITF 012345", papel);
                Assert.Contains("Codigo de barras ITF 054321", papel);
            }
        }

        [Fact]
        public void Trabajo05_ReimprimeLoGuardadoYRechazaLoNuncaImpreso()
        {
            using (Caja caja = new Caja())
            {
                caja.Spool("1_000123.TXT", Tique);
                Assert.Equal(0, caja.Correr("1_000123.TXT", "salida.txt"));
                // The same file name now holds only 'R', a request to reprint what job 123
                // printed.
                caja.Spool("1_000123.TXT", "R");
                caja.Spool("1_000124.TXT", "R");

                Assert.Equal(0, caja.Correr("1_000123.TXT", "salida.txt"));
                // Job 123 printed ticket 2, because the control item took 1, so the copy is of
                // that ticket.
                Assert.Contains(caja.Papel.Split('\n'), x => x.StartsWith("COPIA DE TiqueFacturaC Nro 0001-00000002"));

                // Nothing was printed for 124, so the run exits with 1 and writes the error to
                // salida.txt.
                Assert.Equal(1, caja.Correr("1_000124.TXT", "salida.txt"));
                Assert.StartsWith("Error: El comprobante numero: 124 no fue impreso por la impresora fiscal numero: 1 !", caja.Salida);

                // A reprint after another document in the file is not dropped.
                caja.Spool("1_000125.TXT", Tique.Concat(new[] { "R" }).ToArray());
                // The 'R' after a full ticket in the same file is still processed and fails for
                // 125.
                Assert.Equal(1, caja.Correr("1_000125.TXT", "salida.txt"));
                Assert.StartsWith("Error: El comprobante numero: 125 no fue impreso por la impresora fiscal numero: 1 !", caja.Salida);
            }
        }

        [Fact]
        public void Trabajo06_CierresZyX()
        {
            using (Caja caja = new Caja())
            {
                caja.Spool("1_000123.TXT", Tique);
                caja.Spool("1_ARQUEX.TXT", "9|X");
                caja.Spool("1_ARQUEZ.TXT", "9|Z");
                Assert.Equal(0, caja.Correr("1_000123.TXT", "salida.txt"));

                Assert.Equal(0, caja.Correr("1_ARQUEX.TXT", "salida.txt"));
                Assert.Equal(0, caja.Correr("1_ARQUEZ.TXT", "salida.txt"));

                String papel = caja.Papel;
                Assert.Contains("INFORME X (jornada 0003)", papel);
                // The Z close is searched for only after the X report, so the order of the two
                // runs is checked as well.
                Assert.Contains("CIERRE Z Nro 0003", papel.Substring(papel.IndexOf("INFORME X")));
                Assert.Contains("Zetas=3", caja.Memoria);
            }
        }

        [Fact]
        public void Trabajo07_AuditoriaPorFechas()
        {
            using (Caja caja = new Caja())
            {
                // ':' asks for an audit over a range of yymmdd values with 'D' for detailed; the
                // paper shows them in yyyy-MM-dd form, and the XML keeps them as given.
                caja.Spool("1_ARQUEA.TXT", ":|261201|261213|D");

                Assert.Equal(0, caja.Correr("1_ARQUEA.TXT", "salida.txt"));

                Assert.Contains("INFORME DE AUDITORIA Detallado 2026-12-01 a 2026-12-13", caja.Papel);
                // Caja.Zip expects exactly one entry in the archive.
                String xml = caja.Zip(Path.Combine(@"H:\AFIP\", "afip.zip"));
                Assert.Contains("impresora=\"127.0.0.1\" tipo=\"detallada\" rango=\"fechas\" desde=\"261201\" hasta=\"261213\"", xml);
            }
        }

        [Fact]
        public void Trabajo08_AuditoriaPorZetasCierraAntesLaJornadaVencida()
        {
            using (Caja caja = new Caja())
            {
                // ';' asks for an audit over Z numbers 1 to 3, with 'T' for the summary form.
                caja.Spool("1_ARQUEA.TXT", ";|1|3|T");
                Assert.Equal(0, caja.Correr("1_ARQUEA.TXT", "salida.txt"));
                // A start of day in the past makes the open day expired, so the second run has to
                // print a Z close first.
                caja.Impresora("InicioJornada=2020-01-01");

                Assert.Equal(0, caja.Correr("1_ARQUEA.TXT", "salida.txt"));

                String papel = caja.Papel;
                Int32 cierre = papel.LastIndexOf("CIERRE Z Nro 0003");
                // The last Z close must come before the last audit report.
                Assert.True(cierre >= 0 && cierre < papel.LastIndexOf("INFORME DE AUDITORIA Resumido Z 0001 a 0003"));
                // Auditing by Z range writes afipHasar2G.zip, not the afip.zip used for a range of
                // dates.
                String xml = caja.Zip(@"H:\AFIP\afipHasar2G.zip");
                Assert.Contains("impresora=\"127.0.0.1\" tipo=\"resumida\" rango=\"zetas\" desde=\"0001\" hasta=\"0003\"", xml);
            }
        }

        [Fact]
        public void Trabajo09_SincronizarCancelaLoAbiertoPoneElLimiteEnCeroYControlaElProtocolo()
        {
            using (Caja caja = new Caja())
            {
                caja.Spool("1_000123.TXT", Tique);
                Assert.Equal(0, caja.Correr("1_000123.TXT", "salida.txt"));
                // These memory lines leave a document open with 10.00 in it and a limit of 5000.00
                // for the 'S' run to deal with.
                caja.Impresora("DocumentoAbierto=83 7", "TotalAbierto=10.00", "Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR=5000.00");

                // With 'S', the open document is cancelled and the limit set to 0.00, and the job
                // then prints as number 3, after the control item and the first Tique.
                Assert.Equal(0, caja.Correr("1_000123.TXT", "salida.txt", "S"));

                Assert.Contains("*** DOCUMENTO CANCELADO ***", caja.Papel);
                Assert.Contains("LIMITE_COMPROBANTE_A_CONSUMIDOR=0.00", caja.Memoria);
                Assert.Equal("Comprobante numero: 3 impreso correctamente.", caja.Salida);

                caja.Impresora("VersionProtocolo=6");
                // Once the memory reports protocol 6, the 'S' run exits with 1 and writes the
                // incompatibility and the version it found to salida.txt.
                Assert.Equal(1, caja.Correr("1_000123.TXT", "salida.txt", "S"));
                Assert.Contains("DLL INCOMPATIBLE CON IFH 2G", caja.Salida);
                Assert.Contains("IFH 2G Protocolo\t=[6]", caja.Salida);
            }
        }

        [Fact]
        public void Trabajo10_PrimerUsoImprimeElTiqueDeControlYAplicaImprimeQR()
        {
            using (Caja caja = new Caja())
            {
                caja.Spool("1_000123.TXT", Tique);
                Assert.Equal(0, caja.Correr("1_000123.TXT", "salida.txt"));
                // On first use a control item of 1.00 prints, and 0001-00000001 is stored as
                // NumeroTiqueC1.
                Assert.Contains(caja.Papel.Split('\n'), x => x.StartsWith("Control  1 x 1.00"));
                Assert.Equal("0001-00000001", caja.Ajuste("NumeroTiqueC1"));
                Assert.Contains("CONFIGURACION_AGC_SISTEMA_REGIMEN_FC=P", caja.Memoria);

                caja.Ajuste("ImprimeQR", "False");
                // The config's write time is moved five minutes ahead before the run, after which
                // ImprimeQR False shows in memory as REGIMEN_FC=N.
                File.SetLastWriteTime(Path.Combine(caja.Carpeta, "SPOOL2G.exe.config"), DateTime.Now.AddMinutes(5));
                Assert.Equal(0, caja.Correr("1_000123.TXT", "salida.txt"));
                Assert.Contains("CONFIGURACION_AGC_SISTEMA_REGIMEN_FC=N", caja.Memoria);
            }
        }

        [Fact]
        public void Trabajo11_LosErroresLleganAlArchivoDeSalida()
        {
            using (Caja caja = new Caja())
            {
                // 'X' is not an accepted item line, so the run exits with 1 and the message names
                // the letter.
                caja.Spool("1_000123.TXT", "@|T|C", "X|raro");
                Assert.Equal(1, caja.Correr("1_000123.TXT", "salida.txt"));
                Assert.StartsWith("Error: Comienzo de linea item no valido: X", caja.Salida);

                caja.Ajuste("DireccionIP1", "");
                // With an empty address the 'S' run cannot connect, and both the network error and
                // the general message reach salida.txt.
                Assert.Equal(1, caja.Correr("1_000123.TXT", "salida.txt", "S"));
                Assert.Contains("Error abriendo la comunicación por Red", caja.Salida);
                Assert.Contains("No se puede conectar con la impresora fiscal.", caja.Salida);
            }
        }

        [Fact]
        public void Trabajo12_Hasar2GImprimeSuTiqueDeMuestra()
        {
            using (Caja caja = new Caja().Entrar())
            {
                // The address is set through the program's settings helper before connecting, in
                // this process and inside the folder Entrar made current.
                Extensions.AppSettings.SetConfigParameter("DireccionIP1", "127.0.0.1");
                Hasar2G hasar2G = new Hasar2G();

                hasar2G.Conectarse();
                hasar2G.Tique();

                String[] papel = caja.Papel.Split('\n');
                Assert.Contains(papel, x => x.StartsWith("Tique Nro 0001-00000001"));
                Assert.Contains(papel, x => x.StartsWith("Producto Uno ...  1 x 131.00"));
                Assert.Contains(papel, x => x.StartsWith("TOTAL") && x.EndsWith("110.46"));
                Assert.Contains("Codigo de barras EAN13 779123456789", papel);
                // The log is read relative to the current folder, which is the Caja folder.
                Assert.Contains("CerrarDocumento()", File.ReadAllText("DLL_IFH2G.log"));

                // A printer that refuses the ticket: the failure reaches the caller.
                caja.Impresora("InicioJornada=2020-01-01");
                hasar2G = new Hasar2G();
                hasar2G.Conectarse();
                // With an expired day the printer refuses the ticket, and Tique throws with the
                // printer's error name in the message.
                Assert.Contains("POS_DOCUMENT_BEYOND_FISCAL_DAY", Assert.Throws<Exception>(() => hasar2G.Tique()).Message);
            }
        }

        [Fact]
        public void Trabajo13_Module1NombraLosCodigosEnCastellano()
        {
            // An enum value with no known name, such as 999, gets the fallback text instead of an
            // exception.
            Assert.Equal("Ingresos Brutos ...", Module1.ToStrCodTributo(TiposTributos.ImpIngBrutos));
            Assert.Equal("Tique Factura 'A'", Module1.ToStrCodComprob(TiposComprobante.TiqueFacturaA));
            Assert.Equal("Tipo de comprobante desconocido ! ...", Module1.ToStrCodComprob((TiposComprobante)999));
            Assert.Equal("Vendiendo ítems", Module1.ToStrEstadosFiscales(EstadosFiscales.VendiendoItems));
            Assert.Equal("Responsable Inscripto", Module1.ToStrCategIVA(TiposDeResponsabilidadesImpresor.ResponsableInscripto));
        }
    }
}
