/*
 * Checks the rules that the job runs rely on, partly by calling the program's classes in this
 * process and partly by running the program in a Caja folder. Spool lines are built with the same
 * substitutions Caja.Spool makes, so the line parser sees what it would read from a file. The
 * reprint test calls Entrar first, so the printer class writes its paper and memory files into the
 * Caja folder. The ticket number test runs the program twice and, between runs, reads the stored
 * setting and the FISCAL01 record.
 */
using System;
using System.IO;
using ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._1G;
using hfl.argentina;
using Xunit;
using static hfl.argentina.HasarImpresoraFiscalRG3561;

namespace ImpresoraFiscal.Hasar._2G.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on.
    /// </summary>
    public class ReglasTests
    {
        /// <summary>
        /// Applies the same substitutions as Caja.Spool: '|' becomes character 28 and "&lt;DEL&gt;"
        /// becomes character 127.
        /// </summary>
        private static LineaFiscal1G Linea(String linea)
        {
            return new LineaFiscal1G(linea.Replace('|', (Char)28).Replace("<DEL>", "\x7f"));
        }

        [Fact]
        public void LineaFiscal1G_EncabezadosDel1Al10PiesDel11EnAdelanteYElPie20VacioCierra()
        {
            // Numbers 1 to 10, 10 included, are headers and 11 and up are footers.
            Assert.True(Linea("]|2|Texto").EsEncabezado);
            Assert.False(Linea("]|9|Texto").EsPie);
            Assert.True(Linea("]|10|Texto").EsEncabezado);
            Assert.True(Linea("]|11|Texto").EsPie);
            Assert.False(Linea("]|11|Texto").EsEncabezado);
            // A header of <DEL> or a footer of dashes counts as empty.
            Assert.True(Linea("]|3|<DEL>").EsEncabezadoVacio);
            Assert.True(Linea("]|15|--------------------").EsPieVacio);
            // Ending a document needs footer number 20 and the <DEL> text together, so footer 15
            // with <DEL> or footer 20 with text does not end it.
            Assert.False(Linea("]|15|<DEL>").EsFinComprobante);
            Assert.False(Linea("]|20|Gracias").EsFinComprobante);
            Assert.True(Linea("]|20|<DEL>").EsFinComprobante);
        }

        [Fact]
        public void Reimpresion_ProbandoTiposHastaElQueLaImpresoraEmitio()
        {
            using (Caja caja = new Caja().Entrar())
            {
                HasarImpresoraFiscalRG3561 hasar = new HasarImpresoraFiscalRG3561();
                hasar.conectar("127.0.0.1");
                hasar.AbrirDocumento(TiposComprobante.ReciboX);
                hasar.CerrarDocumento();
                // The copy asks for FacturaA number 1, but the printer only issued a ReciboX with
                // that number, and the expected paper line shows that the reprint settles on the
                // type that was actually emitted.
                ComprobanteFiscal2G copia = new ComprobanteFiscal2G { EsReimpresion = true, NumeroComprobante = 1 };
                copia.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.FacturaA;

                copia.GenerarDocumentoFiscal2G(hasar, null);

                Assert.Contains("COPIA DE ReciboX Nro 0001-00000001", caja.Papel);
                ComprobanteFiscal2G nunca = new ComprobanteFiscal2G { EsReimpresion = true, NumeroComprobante = 2 };
                // No type tried has a number 2, so the reprint throws, and the message carries the
                // number.
                Exception error = Assert.Throws<Exception>(() => nunca.GenerarDocumentoFiscal2G(hasar, null));
                Assert.Equal("El comprobante numero: 2 no fue impreso por esta Hasar 2G!", error.Message);
            }
        }

        [Fact]
        public void SetPrivateField_PoneUnCampoQueValeNull()
        {
            HasarImpresoraFiscalRG3561 hasar = new HasarImpresoraFiscalRG3561();
            hasar.SetPrivateField("registro", "DLL_IFH2G.log");
            Assert.Equal("DLL_IFH2G.log", hasar.GetPrivateField("registro"));
        }

        [Fact]
        public void NumeroTiqueC_NumeroSimpleTomaElPdvDeLaImpresoraYElCompuestoElPropio()
        {
            using (Caja caja = new Caja())
            {
                // A bare number: after the run the setting reads 0001-00000015, so the point of
                // sale in front comes from the printer and the number is kept.
                caja.Ajuste("NumeroTiqueC1", "15");
                caja.Spool("1_000010.TXT", TrabajosTests.Tique);

                Assert.Equal(0, caja.Correr("1_000010.TXT", "salida.txt"));

                Assert.Equal("0001-00000015", caja.Ajuste("NumeroTiqueC1"));
                // With NumeroTiqueC1 already set, no control item is printed (compare Trabajo10).
                Assert.DoesNotContain("Control", caja.Papel);
                // When the setting already has its own point of sale, that point of sale (0007) is
                // used instead of the printer's.
                caja.Ajuste("NumeroTiqueC1", "0007-00000015");
                caja.Spool("1_000011.TXT", TrabajosTests.Tique);

                Assert.Equal(0, caja.Correr("1_000011.TXT", "salida.txt"));

                // Record 11 holds a four-digit point of sale followed by an eight-digit number:
                // 0007 and 00000002.
                Assert.Equal("000700000002", caja.Registro("FISCAL01", 11, 12));
            }
        }
    }
}
