/*
 * Reads and writes per-terminal fiscal records through the ArchivoRelativoRW base, using its Campo
 * and setCampo helpers at fixed positions. ArchivoFISCALCopias splits a record into five
 * 11-character slots, each holding a 3-digit document type and an 8-digit document number.
 * ArchivoFISCAL reads 12 characters either as a parsed type and number pair or as raw text. Both
 * name their file after a two-digit terminal number under H:\MAESTROS. ComprobanteFiscal1G opens
 * the copy file, then selects and reads a record before it calls the slot getter.
 */
using System;
using DHAGeneral.Archivos;
using hfl.argentina;
using static hfl.argentina.HasarImpresoraFiscalRG3561;

namespace ImpresoraFiscal.Hasar._2G.ArchivosVelralix
{
    public class ArchivoFISCALCopias: ArchivoRelativoRW
    {
        /// <summary>
        /// The name ends with the two-digit terminal number and a trailing C, so terminal 3 gives
        /// FISCAL03C. The five 11-character slots span 55 positions, which is the figure passed to
        /// the base.
        /// </summary>
        public ArchivoFISCALCopias(Int32 NumFiscal): base(@"H:\MAESTROS", @"FISCAL" + NumFiscal.ToString("00") + "C", 55)
        {
        }

        /// <summary>
        /// Returns null when the slot's type field is not an integer. If the type parses but the
        /// number does not, an object is still returned, with NumeroComprobante left at 0. Any
        /// integer is cast to TiposComprobante, including values with no named member.
        /// </summary>
        public TipoComprobanteCopia getNumeroComprobante(Int32 CopiaComprobante)
        {
            TipoComprobanteCopia NumComprobante = new TipoComprobanteCopia();
            String strElemento = "";
            Int32 iResultado = 0;

            // Slot n starts at n*11, with the type in 3 positions and the number in the next 8.
            // For example, slot 2 uses positions 22 and 25.
            strElemento = Campo(CopiaComprobante * 11, 3);
            if (Int32.TryParse(strElemento, out iResultado))
            {
                NumComprobante.TipoComprobante = (TiposComprobante)iResultado;
                strElemento = Campo((CopiaComprobante * 11) + 3, 8);
                if (Int32.TryParse(strElemento, out iResultado))
                {
                    NumComprobante.NumeroComprobante = iResultado;
                }
                return NumComprobante;
            }

            return null;
        }

        /// <summary>
        /// Uses the same layout as the getter: the enum's integer value goes to the 3-wide field
        /// and the number to the 8-wide field of the same slot.
        /// </summary>
        public void setNumeroComprobante(Int32 CopiaComprobante, TipoComprobanteCopia Comprobante)
        {
            setCampo((Int32)Comprobante.TipoComprobante, CopiaComprobante * 11, 3);
            setCampo(Comprobante.NumeroComprobante, (CopiaComprobante*11) + 3, 8);
        }
        
    }

    public class ArchivoFISCAL: ArchivoRelativoRW
    {
        protected Int32 _numFiscal;

        /// <summary>
        /// Uses the same naming as the copy file, but with an optional suffix instead of C, so
        /// terminal 7 with no Ext gives FISCAL07.
        /// </summary>
        public ArchivoFISCAL(Int32 NumFiscal, String Ext = ""): base(@"H:\MAESTROS", @"FISCAL" + NumFiscal.ToString("00") + Ext, 12)
        {
            _numFiscal = NumFiscal;
        }

        public override void AbrirArchivo()
        {
            base.AbrirArchivo();
        }

        /// <summary>
        /// Follows the same parse rules as the copy file's slot getter, over one fixed layout: a
        /// 4-position type at 0 and an 8-position number at 4. Together these are the 12 positions
        /// that NumeroComprobante exposes as raw text.
        /// </summary>
        public TipoComprobanteCopia GetNumeroComprobante()
        {
            TipoComprobanteCopia NumComprobante = new TipoComprobanteCopia();
            String strElemento = "";
            Int32 iResultado = 0;

            strElemento = Campo(0, 4);
            if (Int32.TryParse(strElemento, out iResultado))
            {
                NumComprobante.TipoComprobante = (TiposComprobante)iResultado;
                strElemento = Campo(4, 8);
                if (Int32.TryParse(strElemento, out iResultado))
                {
                    NumComprobante.NumeroComprobante = iResultado;
                }
                return NumComprobante;
            }

            return null;

        }

        public String NumeroComprobante
        {
            get
            {
                return Campo(0, 12);
            }
            set
            {
                setCampo(value, 0, 12);
            }
        }

        /// <summary>
        /// Returns only the first 6 of those 12 positions, without parsing.
        /// </summary>
        public String NumeroComprobanteViejo
        {
            get
            {
                return Campo(0, 6);
            }
        }
    }
}
