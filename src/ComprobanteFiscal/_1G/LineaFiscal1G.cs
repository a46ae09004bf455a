/*
 * Splits one raw spool line into trimmed fields and classifies the line by its leading command
 * code. All parsing happens in the constructor. Every Es property is a read-only test over Campos,
 * and ComprobanteFiscal1G checks them in a fixed order to decide how each line builds a document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using hfl.argentina;

namespace ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._1G
{
    public class LineaFiscal1G
    {
        public IList<String> Campos { get; set; }
        /// <summary>
        /// Fields are separated by the ASCII file separator character, code 28.
        /// </summary>
        private Char[] sep = new Char[] { Convert.ToChar(28) };

        public LineaFiscal1G(String Linea)
        {
            // StringSplitOptions.None keeps empty fields, so field positions stay fixed. Split
            // returns at least one element, so Campos[0] exists even for an empty line.
            Campos = new List<string>(Linea.Split(sep, StringSplitOptions.None));
            for (Int32 iIndice = 0; iIndice < Campos.Count; iIndice++)
            {
                Campos[iIndice] = Campos[iIndice].Trim();
            }
        }

        public Boolean EsConsultaEstado
        {
            get { return Campos.Count == 1 && Campos[0] == "s"; }
        }

        public Boolean EsReimpresion
        {
            get { return Campos.Count == 1 && Campos[0] == "R"; }
        }

        /// <summary>
        /// Line numbers 1 to 10 are header lines, 11 and above (including 20) footer lines.
        /// </summary>
        public Boolean EsEncabezado
        {
            // Int32.Parse throws when a ] line has a missing or non-numeric second field. Other
            // lines never reach the parse, because && stops at the first test.
            get { return Campos[0] == "]" && Int32.Parse(Campos[1]) < 11; }
        }

        public Boolean EsEncabezadoVacio
        {
            // An empty header is one whose text starts with the DEL character 0x7f or contains a
            // run of dashes. An empty third field makes Campos[2][0] throw
            // IndexOutOfRangeException.
            get { return EsEncabezado && (Campos[2][0] == 0x7f || Campos[2].Contains("--------------------")); }
        }

        public Boolean EsPie
        {
            get { return Campos[0] == "]" && !(Int32.Parse(Campos[1]) < 11); }
        }

        public Boolean EsPieVacio
        {
            get { return EsPie && (Campos[2][0] == 0x7f || Campos[2].Contains("--------------------")); }
        }

        public Boolean EsFinComprobante
        {
            // Only the empty footer numbered 20 marks the end of a fiscal document.
            get { return EsPieVacio && Campos[1] == "20"; }
        }

        public Boolean EsFinComprobanteNoFiscal
        {
            // Tests the same J code as EsCierreComprobanteNoFiscal, so any J line is true for
            // both.
            get { return Campos[0] == "J"; }
        }
        public Boolean EsTique
        {
            // Campos[1] is read only after Campos[0] matches, so a one-field line gives false. The
            // exception is a line that is exactly @, which throws ArgumentOutOfRangeException.
            get { return Campos[0] == "@" && Campos[1] == "T"; }
        }

        public Boolean EsFacturaA
        {
            get { return Campos[0] == "@" && Campos[1] == "A"; }
        }

        public Boolean EsFacturaB
        {
            get { return Campos[0] == "@" && Campos[1] == "B"; }
        }

        public Boolean EsPresupuesto
        {
            get { return Campos[0] == "@" && Campos[1] == "P"; }
        }

        public Boolean EsNotaCreditoA
        {
            // Ç and the other non-ASCII codes below are compared against text that the caller
            // decodes from the spool as code page 437.
            get { return Campos[0] == "Ç" && Campos[1] == "R"; }
        }

        public Boolean EsNotaCreditoB
        {
            get { return Campos[0] == "Ç" && Campos[1] == "S"; }
        }

        public Boolean EsReciboX
        {
            get { return Campos[0] == "Ç" && Campos[1] == "x"; }
        }

        public Boolean EsNoFiscal
        {
            get { return Campos[0] == "H"; }
        }

        public Boolean EsDatosCliente
        {
            get { return Campos[0] == "b"; }
        }

        public Boolean EsInfoComprobanteOriginal
        {
            get { return Campos[0] == "ô"; }
        }

        public Boolean EsItemDetalle
        {
            get { return Campos[0] == "A"; }
        }

        public Boolean EsItemFiscal
        {
            get { return Campos[0] == "B"; }
        }

        public Boolean EsItemNoFiscal
        {
            get { return Campos[0] == "I"; }
        }

        public Boolean EsCierreDocumentoNoFiscalHomologado
        {
            get { return Campos[0] == "ü"; }
        }

        public Boolean EsCierreComprobanteFiscal
        {
            get { return Campos[0] == "E"; }
        }

        public Boolean EsCierreComprobanteNoFiscal
        {
            get { return Campos[0] == "J"; }
        }

        public Boolean EsTextoConceptoRecibo
        {
            get { return Campos[0] == "ù"; }
        }

        public Boolean EsLlaveQueAbre
        {
            get { return Campos[0] == "{"; }
        }

        public Boolean EsConsultaSubtotal
        {
            get { return Campos[0] == "C"; }
        }

        public Boolean EsDescuentoGeneral
        {
            get { return Campos[0] == "T"; }
        }

        public Boolean EsFormaDePago
        {
            get { return Campos[0] == "D"; }
        }

     }
}
