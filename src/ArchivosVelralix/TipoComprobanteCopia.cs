/*
 * Holds one document type and number pair, as read from or written to a fiscal copy file.
 */
using System;
using hfl.argentina;
using static hfl.argentina.HasarImpresoraFiscalRG3561;

namespace ImpresoraFiscal.Hasar._2G.ArchivosVelralix
{
    public class TipoComprobanteCopia
    {
        public TiposComprobante TipoComprobante { get; set; }
        public Int32 NumeroComprobante { get; set; }
    }
}
