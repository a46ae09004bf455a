using hfl.argentina;
using hfl.argentina.Hasar_Funcs;
using System;

namespace ImpresoraFiscal.Hasar._2G
{

    public class Hasar2G
    {

        private HasarImpresoraFiscalRG3561 hasar = new HasarImpresoraFiscalRG3561();
        //Es el paquete con el que vamos a realizar la carga estilos de textos
        private AtributosDeTexto estilo = new AtributosDeTexto();
        //Contador
        private long pos = 1;
        //IFH : Impresora Fiscal Hasar
        private HasarImpresoraFiscalRG3561.RespuestaConsultarVersion resp;

        public void Conectarse()
        {
            HasarImpresoraFiscalRG3561.RespuestaConsultarVersion respuesta = null;
            string text = null;
            // Logging and timeouts are set before conecting so they apply to the connection and to
            // every later command. Timeouts are in milliseconds.
            this.hasar.archivoRegistro("DLL_IFH2G.log");
            this.hasar.establecerTiempoDeEspera(30000);
            this.hasar.establecerTiempoDeEsperaLecturaEscritura(35000);
            this.hasar.conectar(Extensions.AppSettings.GetConfigParameter("DireccionIP1"));
            this.hasar.ConsultarConfiguracionRed();
            this.hasar.ConsultarDatosInicializacion();
            this.hasar.ObtenerVersionProtocolo();
            this.hasar.ObtenerRevision();
            respuesta = this.hasar.ConsultarVersion();
            // The library may be older or equal to the printer's protocol but never older than it;
            // otherwise connection fails with both versions in the message.
            if (respuesta.getVersionProtocolo() > this.hasar.ObtenerVersionProtocolo())
            {
                text = 
                    "DLL INCOMPATIBLE CON IFH 2G\r\n" + 
                    "DLL 2G Protocolo\t=[" + this.hasar.ObtenerVersionProtocolo() + "]\r\n" +
                    "IFH 2G Protocolo\t=[" + respuesta.getVersionProtocolo() + "]\r\n";
                throw new Exception(text);
            }
        }

        public void Tique()
        {
            this.estilo.setNegrita(false);
            this.estilo.setDobleAncho(false);
            this.estilo.setCentrado(false);
            this.estilo.setBorradoTexto(false);
            try
            {
                //Este método nos permite crear un código de barra, el cual se imprimrá con cada comprobante ...
                this.hasar.CargarCodigoBarras(HasarImpresoraFiscalRG3561.TiposDeCodigoDeBarras.EAN13, "779123456789", HasarImpresoraFiscalRG3561.ImpresionNumeroCodigoDeBarras.Superior_Si, HasarImpresoraFiscalRG3561.ImpresionCodigoDeBarras.Normal_AltoNormal);
                //Abrimos el comprobante fiscal.
                this.hasar.AbrirDocumento(HasarImpresoraFiscalRG3561.TiposComprobante.Tique);
                //Siempre el CUIT debe tener 11 números.
                this.hasar.CargarDatosCliente("Cliente Uno ...", "99999999995", HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ResponsableInscripto, HasarImpresoraFiscalRG3561.TiposDeDocumentoCliente.CUIT, "Calle Uno, entre Dos y Tres, Nro. 1234 ...", "", "", "");
                //Imprimimos un mensaje promocional en comprobante ...
                this.hasar.ImprimirTextoFiscal(this.estilo, "Hasta agotar stock ...", HasarImpresoraFiscalRG3561.ModosDeDisplay.NoVisualizarTicket);
                //Comenzamos a imprimir los ítems de la venta ...
                this.hasar.ImprimirItem("Producto Uno ...", 1.0, 131.0, HasarImpresoraFiscalRG3561.CondicionesIVA.Gravado, 21.0, HasarImpresoraFiscalRG3561.ModosDeMonto.PrecioConImpuestos, HasarImpresoraFiscalRG3561.ModosDeImpuestosInternos.PrecioSinImpInternos, 10.0, HasarImpresoraFiscalRG3561.ModosDeDisplay.NoVisualizarTicket, HasarImpresoraFiscalRG3561.ModosDePrecio.Neto, 1, "7791234500001", "00001", HasarImpresoraFiscalRG3561.UnidadesMedida.Unidad);
                //Se aplocan reducciones a los items de venta ...
                this.hasar.ImprimirDescuentoItem("Oferta Uno ...", 12.1, HasarImpresoraFiscalRG3561.ModosDeDisplay.NoVisualizarTicket, HasarImpresoraFiscalRG3561.ModosDePrecio.Neto);
                //Imprime la bonificación a IVA ...
                this.hasar.ImprimirAnticipoBonificacionEnvases("Bonificación a IVA Uno ...", 10.0, HasarImpresoraFiscalRG3561.CondicionesIVA.Gravado, 21.0, HasarImpresoraFiscalRG3561.ModosDeImpuestosInternos.PrecioSinImpInternos, 10.0, HasarImpresoraFiscalRG3561.ModosDeDisplay.NoVisualizarTicket, HasarImpresoraFiscalRG3561.ModosDePrecio.Neto, "7790001001030", HasarImpresoraFiscalRG3561.TiposDeOperacionesGlobalesIVA.Bonificacion);
                //Imprime bonificación general ...
                this.hasar.ImprimirAjuste("Bonificación Gral. Uno", 2.5, HasarImpresoraFiscalRG3561.ModosDeDisplay.NoVisualizarTicket, HasarImpresoraFiscalRG3561.ModosDePrecio.Neto, "7790001001030", HasarImpresoraFiscalRG3561.TiposDeAjustes.Bonificacion);
                //Imprimir percepciones ...
                this.hasar.ImprimirOtrosTributos(HasarImpresoraFiscalRG3561.TiposTributos.ImpIngBrutos, "Otro Tributo Uno ...", 81.21, 4.06);
                //Imprimir métodos de pago ...
                this.hasar.ImprimirPago("Medio de Pago Uno ...", 110.46, HasarImpresoraFiscalRG3561.ModosDePago.Total, HasarImpresoraFiscalRG3561.ModosDeDisplay.NoVisualizarTicket, "Cheque Bco. Nación Nº ...", HasarImpresoraFiscalRG3561.TiposPago.TiposPago3, 0, "", "");
                this.hasar.CerrarDocumento();
            }
            catch (Exception)
            {
                // Any failure cancels the open document so the printer is not left mid-receipt,
                // then reaches the caller.
                this.hasar.Cancelar();
                throw;
            }
        }
    }
}
