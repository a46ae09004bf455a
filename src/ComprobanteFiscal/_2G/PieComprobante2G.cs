/*
 * Holds one footer line: its text, the fiscal position that identifies it, and an internal
 * position and zone, which are later replaced by the printer line and zone it was written to.
 */
using hfl.argentina;
using hfl.argentina.Hasar_Funcs;

namespace ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._2G
{
    /// <summary>
    /// Clase que permite agregar un pie de página a un comprobante 
    /// </summary>
    public class PieComprobante2G 
    {
        public int PosicionFiscal { get; set; }
        public int PosicionInterna { get; set; }
        public HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario Zona { get; set; }
        public string Texto { get; set; }

        public PieComprobante2G(string Texto, int PosicionFiscal, int PosicionInterna)
        {
            this.Texto = Texto;
            this.PosicionFiscal = PosicionFiscal;
            this.PosicionInterna = PosicionInterna;
        }

        /// <summary>
        /// Overwrites PosicionInterna, so after this call it holds the zone line number instead of
        /// the insertion order.
        /// </summary>
        public void setPosicionZona(int Posicion, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario Zona)
        {
            this.PosicionInterna = Posicion;
            this.Zona = Zona;
        }
    }
}
