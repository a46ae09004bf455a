/*
 * Holds customer data and the document type for a receipt, and opens that document on the printer.
 * Customer data is loaded first. A RemitoX also gets an associated Tique whose number comes from
 * configuration. A-type and B-type tiques, credit notes and debit notes are switched to the plain
 * type when the printer reports ResponsableExento or Monotributo. The document is then opened,
 * retrying once after a Z close if the fiscal day has passed. The number the printer assigns is
 * stored in NumeroComprobante.
 */
using hfl.argentina;
using ImpresoraFiscal.Hasar._2G.Extensions;
using System;

namespace ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._2G
{
    /// <summary>
    /// Clase que se utiliza para representar un tipo de comprobante fiscal 2G
    /// </summary>
    /// 
    public class TipoComprobanteFiscal2G
    {
        public HasarImpresoraFiscalRG3561.TiposComprobante TipoComprobante { get; set; }
        public string NombreCliente { get; set; }
        public string NumeroCUIT { get; set; }
        public HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente TipoDeResponsabilidad { get; set; }
        public HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente TipoDeDocumento { get; set; }
        public string DireccionCliente { get; set; }
        public string DatosAdicionales1 { get; set; }
        public string DatosAdicionales2 { get; set; }
        public string DatosAdicionales3 { get; set; }
        public int NumeroComprobante { get; set; }

        /// <summary>
        /// Constructor 2G
        /// </summary>
        public TipoComprobanteFiscal2G()
        {
            this.TipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.NoDocumento;
            this.NombreCliente = "";
            this.DireccionCliente = "";
        }

        /// <summary>
        /// Genera el documento fiscal 2G
        /// </summary>
        public void GenerarDocumentoFiscal2G(HasarImpresoraFiscalRG3561 hasar)
        {
            // Customer data is sent only when a non-blank name is set.
            if (!string.IsNullOrWhiteSpace(this.NombreCliente))
            {
                // A RemitoX always goes out as ConsumidorFinal with SinCalificador, whatever
                // responsibility and document type are set.
                if (this.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.RemitoX)
                {
                    hasar.CargarDatosCliente(this.NombreCliente, this.NumeroCUIT, HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ConsumidorFinal, HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente.SinCalificador, this.DireccionCliente, this.DatosAdicionales1, this.DatosAdicionales2, this.DatosAdicionales3);
                }
                else
                {
                    hasar.CargarDatosCliente(this.NombreCliente, this.NumeroCUIT, this.TipoDeResponsabilidad, this.TipoDeDocumento, this.DireccionCliente, this.DatosAdicionales1, this.DatosAdicionales2, this.DatosAdicionales3);
                }
            }
            if (this.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.RemitoX)
            {
                // The associated Tique number comes from ObtenerTiqueCero and is 0 when the
                // configured value does not have 13 characters.
                hasar.CargarDocumentoAsociado(1, HasarImpresoraFiscalRG3561.TiposComprobante.Tique, 2, this.ObtenerTiqueCero());
            }
            else if (this.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.TiqueFacturaB || this.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.TiqueFacturaA)
            {
                // Asks the printer for its own IVA responsibility, because the document letter
                // depends on the issuer, not on the customer.
                HasarImpresoraFiscalRG3561.RespuestaConsultarDatosInicializacion respuestaConsultarDatosInicializacion = hasar.ConsultarDatosInicializacion();
                if (respuestaConsultarDatosInicializacion.getResponsabilidadIVA() == HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesImpresor.ResponsableExento || respuestaConsultarDatosInicializacion.getResponsabilidadIVA() == HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesImpresor.Monotributo)
                {
                    // Writes back to TipoComprobante, so the changed type persists on the object
                    // for later calls.
                    this.TipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.Tique;
                }
            }
            else if (this.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.TiqueNotaCreditoB || this.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.TiqueNotaCreditoA)
            {
                HasarImpresoraFiscalRG3561.RespuestaConsultarDatosInicializacion respuestaConsultarDatosInicializacion = hasar.ConsultarDatosInicializacion();
                if (respuestaConsultarDatosInicializacion.getResponsabilidadIVA() == HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesImpresor.ResponsableExento || respuestaConsultarDatosInicializacion.getResponsabilidadIVA() == HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesImpresor.Monotributo)
                {
                    this.TipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.TiqueNotaCredito;
                }
            }
            else if (this.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.TiqueNotaDebitoB || this.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.TiqueNotaDebitoA)
            {
                HasarImpresoraFiscalRG3561.RespuestaConsultarDatosInicializacion respuestaConsultarDatosInicializacion = hasar.ConsultarDatosInicializacion();
                if (respuestaConsultarDatosInicializacion.getResponsabilidadIVA() == HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesImpresor.ResponsableExento || respuestaConsultarDatosInicializacion.getResponsabilidadIVA() == HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesImpresor.Monotributo)
                {
                    // Debit notes fall back to Tique, while credit notes above fall back to
                    // TiqueNotaCredito.
                    this.TipoComprobante = HasarImpresoraFiscalRG3561.TiposComprobante.Tique;
                }
            }
            HasarImpresoraFiscalRG3561.RespuestaAbrirDocumento respuestaAbrirDocumento = null;
            try
            {
                respuestaAbrirDocumento = hasar.AbrirDocumento(this.TipoComprobante);
            }
            catch (Exception ex)
            {
                // The error is recognized only by this text in the exception message.
                if (ex.Message.Contains("POS_DOCUMENT_BEYOND_FISCAL_DAY"))
                {
                    // Closing the day with a Z report lets the retry open the document in a new
                    // fiscal day. A failure on the retry propagates.
                    hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.Z);
                    respuestaAbrirDocumento = hasar.AbrirDocumento(this.TipoComprobante);
                }
                else
                {
                    throw ex;
                }
            }
            this.NumeroComprobante = respuestaAbrirDocumento.getNumeroComprobante();
        }

        /// <summary>
        /// Obtiene el número de ticket 2G
        /// </summary>
        /// <returns></returns>
        private int ObtenerTiqueCero()
        {
            string configParameter = AppSettings.GetConfigParameter<string>("NumeroTiqueC" + Program.NUMFISCAL);
            int result = 0;
            // Only a 13-character value is used, and its last 8 characters, at positions 5–12, are
            // the number. For example, "1234500000042" gives 42, and any other length gives 0.
            if (configParameter.Length == 13)
            {
                result = int.Parse(configParameter.Substring(5, 8));
            }
            return result;
        }
    }
}
