// Stand-in for the second-generation fiscal printer and its maker's library hfl.argentina, which no
// registry serves: only the members SPOOL2G calls. It opens no connection; the address only names
// the simulated printer. Its memory between runs is the text file impresora-<address>.txt in the
// working folder (POS number, VAT category, protocol version, last numbers, documents issued,
// configuration, Z closings, fiscal day, open document, user zone lines), and every line it prints
// is appended to papel-<address>.txt there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using hfl.argentina.Hasar_Funcs;

namespace hfl.argentina
{
    /// <summary>
    /// Simulates the printer by keeping its whole state in one sorted string dictionary, memoria,
    /// which Comando loads once per address. Every public command first passes through Comando. It
    /// logs the call to the registro file when one was set, throws while no address is connected,
    /// and on a new address seeds defaults (POS 1, Responsable Inscripto, limit 92000.00, zero Z
    /// closings) before laying the key=value lines of the memory file over them. Commands that
    /// change state call Guardar, which rewrites that file whole. AbrirDocumento must come first:
    /// it raises the type's last number and opens a running total of 0.00. Items, discounts,
    /// adjustments and taxes then add to that total through Importe. CerrarDocumento stores an
    /// Emitido entry with the date, the Z closing the document falls in and the total, which
    /// copies, reprints and the Z and X reports read back. While a fiscal day begun before today
    /// lacks its Z closing, opening documents and the audit reports are refused.
    /// </summary>
    public class HasarImpresoraFiscalRG3561
    {
        // AFIP document codes; the other spellings are aliases of the same value.
        public enum TiposComprobante
        {
            Ninguno = 0, NoDocumento = Ninguno,
            FacturaA = 1, NdebitoA = 2, NotaDeCreditoA = 3, NcreditoA = NotaDeCreditoA, ReciboA = 4,
            FacturaB = 6, NdebitoB = 7, NotaDeCreditoB = 8, NcreditoB = NotaDeCreditoB, ReciboB = 9,
            FacturaC = 11, NdebitoC = 12, NcreditoC = 13,
            FacturaM = 51, NdebitoM = 52, NcreditoM = 53, ReciboM = 54,
            InformeDiario = 80,
            TiqueFacturaA = 81, TicketFacturaA = TiqueFacturaA,
            TiqueFacturaB = 82, TicketFacturaB = TiqueFacturaB,
            Tique = 83, Ticket = Tique,
            RemitoR = 91,
            TiqueNotaCredito = 110, TicketNcredito = TiqueNotaCredito,
            TiqueFacturaC = 111, TicketFacturaC = TiqueFacturaC,
            TiqueNotaCreditoA = 112, TiqueNotaDeCreditoA = TiqueNotaCreditoA, TicketNcreditoA = TiqueNotaCreditoA,
            TiqueNotaCreditoB = 113, TiqueNotaDeCreditoB = TiqueNotaCreditoB, TicketNcreditoB = TiqueNotaCreditoB,
            TicketNcreditoC = 114,
            TiqueNotaDebitoA = 115, TicketNdebitoA = TiqueNotaDebitoA,
            TiqueNotaDebitoB = 116, TicketNdebitoB = TiqueNotaDebitoB,
            TicketNdebitoC = 117, TicketFacturaM = 118, TicketNcreditoM = 119, TicketNdebitoM = 120,
            RemitoX = 901, ReciboX = 902,
            Presupuesto = 903, PresupuestoNoFiscalHomologado = Presupuesto, PresupuestoX = Presupuesto,
            ComprobanteDonacion = 907,
            DocumentoNoFiscalHomologado = 910, GenericoM = DocumentoNoFiscalHomologado,
            MensajeControlador = 950, DetalleVentas = 951, InformeAuditoria = 952, ReporteCTD = 953,
            ReporteResTot = 954, ReporteDuplicados = 955,
            CambioCategIVA = 960, CambioFechaHora = 961, CambioInscrIngBrutos = 962
        }
        public enum TipoReporte { CIERRE_Z, CierreZ = CIERRE_Z, Z = CIERRE_Z, CIERRE_X }
        public enum TipoReporteAuditoria { Resumido, Detallado }
        public enum Configuracion { LIMITE_COMPROBANTE_A_CONSUMIDOR, CONFIGURACION_AGC_SISTEMA_REGIMEN_FC }
        public enum EstadosFiscales
        {
            ESTADO_FISCAL_POSITIVO, ESTADO_FISCAL_EMISORA, CTDCasiLlena, CTDLlena, DocFiscalBloqueada,
            DocFiscalFueraServicio, DocFiscalFueraServicioPendiente, DocFiscalIdle, JornadaFiscalEvolucion,
            ImprimiendoLineasConcepto, ImprimiendoTextoFiscal, ImprimiendoTextoNoFiscal, IngresandoOtrosTributos,
            InicioJornadaFiscal, NoInicializado, IngresandoMediosPago, RealizandoAjuste, RealizandoAnticipo,
            RealizandoOperacionGlobalIVA, VendiendoItems
        }
        public enum TiposDeResponsabilidadesImpresor { ResponsableInscripto, ResponsableExento, NoResponsable, Monotributo, MonotributoSocial }
        public enum TiposDeResponsabilidadesCliente { ResponsableInscripto, Inscripto = ResponsableInscripto, ExentoResponsable, AutonomoResponsable, ConsumidorFinal, MonotributoResponsable }
        public enum TiposDeDocumentoCliente { Ninguno, CUIT, Cuit = CUIT, DNI, Libreta_Civica, Libreta_Enrolamiento, Pasaporte, Cedula, SinCalificador }
        public enum TiposDeEstacion { ESTACION_TIQUEFACTURA, EstacionTicket = ESTACION_TIQUEFACTURA, Ticket = ESTACION_TIQUEFACTURA }
        public enum ZonasDeLineasDeUsuario
        {
            LINEAS_DE_USUARIO_ENCABEZADA = 1, CabeceraLider = LINEAS_DE_USUARIO_ENCABEZADA,
            LINEAS_DE_USUARIO_TICKETS = 2, CabeceraUsuario = LINEAS_DE_USUARIO_TICKETS,
            LINEAS_DE_USUARIO_DOCUMENTO_NO_FISCAL = 3, PiePagina_Zona1 = LINEAS_DE_USUARIO_DOCUMENTO_NO_FISCAL,
            LINEAS_DE_USUARIO_DOCUMENTO_FISCAL = 4, PiePagina_Zona3 = LINEAS_DE_USUARIO_DOCUMENTO_FISCAL
        }
        public enum CondicionesIVA { Exento, Gravado, IVAInscripto = Gravado }
        public enum ModosDeMonto { SumaValorUnitario, SumaTotal, PrecioConImpuestos }
        public enum ModosDeImpuestosInternos { NoUsadoEnPrimeraFactura, PrecioSinImpInternos }
        public enum ModosDeDisplay { ImprimoYAcumulo, NoVisualizarTicket }
        public enum ModosDePrecio { PrecioUnitarioCalculado, Neto }
        public enum UnidadesMedida { Ninguna, Unidad }
        public enum TiposDeAjustes { Descuento, Recargo, Bonificacion }
        public enum ModosDePago { PagoTotalDocumento, Total = PagoTotalDocumento }
        public enum TiposPago { TiposPago3 = 3 }
        public enum ImpresionSubtotal { Normal }
        public enum TiposDeCodigoDeBarras { SinCodigo, EAN13, ITF }
        public enum ImpresionNumeroCodigoDeBarras { Superior_Si }
        public enum ImpresionCodigoDeBarras { Normal_AltoNormal }
        public enum TiposDeOperacionesGlobalesIVA { Bonificacion }
        public enum TiposTributos
        {
            ImpIngBrutos, IngBrutos = ImpIngBrutos, ImpItems, ImpInterno, ImpMpal, ImpNac, ImpProv, OtraPercepcion,
            Otros, PercepcionIngBrutos, PercepcionImpMpal, PercepcionIVA, SinImpuestos
        }

        public class RespuestaConsultarConfiguracionImpresoraFiscal
        {
            private readonly String valor;
            internal RespuestaConsultarConfiguracionImpresoraFiscal(String valor) { this.valor = valor; }
            public String getValor() { return valor; }
        }
        public class RespuestaConsultarEstado
        {
            private readonly EstadosFiscales estado;
            internal RespuestaConsultarEstado(EstadosFiscales estado) { this.estado = estado; }
            public EstadosFiscales getEstadoInterno() { return estado; }
        }
        public class RespuestaConsultarDatosInicializacion
        {
            private readonly Int32 numeroPos;
            private readonly TiposDeResponsabilidadesImpresor responsabilidad;
            internal RespuestaConsultarDatosInicializacion(Int32 numeroPos, TiposDeResponsabilidadesImpresor responsabilidad)
            {
                this.numeroPos = numeroPos;
                this.responsabilidad = responsabilidad;
            }
            public Int32 getNumeroPos() { return numeroPos; }
            public TiposDeResponsabilidadesImpresor getResponsabilidadIVA() { return responsabilidad; }
        }
        public class RespuestaConsultarVersion
        {
            private readonly Int32 versionProtocolo;
            internal RespuestaConsultarVersion(Int32 versionProtocolo) { this.versionProtocolo = versionProtocolo; }
            public Int32 getVersionProtocolo() { return versionProtocolo; }
        }
        public class RespuestaAbrirDocumento
        {
            private readonly Int32 numero;
            internal RespuestaAbrirDocumento(Int32 numero) { this.numero = numero; }
            public Int32 getNumeroComprobante() { return numero; }
        }

        // Every command goes through CommandData's address.
        private class DatosComando
        {
            private String ipAddress = "";
            internal String Direccion { get { return ipAddress; } set { ipAddress = value; } }
        }

        private const Int32 VersionProtocoloLibreria = 5;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private String ipAddress = "";
        private DatosComando CommandData = new DatosComando();
        private Int32 tiempoDeEspera, tiempoDeEsperaLecturaEscritura;
        private String registro;
        private SortedDictionary<String, String> memoria;
        private String memoriaDe;
        private List<String> clientePendiente = new List<String>();
        private String codigoDeBarras;

        #region Conexión y consultas
        public void archivoRegistro(String archivo) { registro = archivo; }
        /// <summary>
        /// Both timeouts are only stored in this stub and nothing reads them, while the real
        /// library applies them to its communication with the printer.
        /// </summary>
        public void establecerTiempoDeEspera(Int32 milisegundos) { tiempoDeEspera = milisegundos; }
        public void establecerTiempoDeEsperaLecturaEscritura(Int32 milisegundos) { tiempoDeEsperaLecturaEscritura = milisegundos; }

        public void conectar(String direccion)
        {
            IPAddress ip;
            if (String.IsNullOrWhiteSpace(direccion) || !IPAddress.TryParse(direccion, out ip))
                throw new Exception("No se puede conectar con la impresora fiscal.");
            ipAddress = direccion;
            CommandData.Direccion = direccion;
            Comando("conectar", direccion);
        }

        public String ConsultarConfiguracionRed()
        {
            Comando("ConsultarConfiguracionRed");
            return ipAddress;
        }

        public Int32 ObtenerVersionProtocolo() { return VersionProtocoloLibreria; }
        public String ObtenerRevision() { return "stand-in " + VersionProtocoloLibreria; }

        public RespuestaConsultarVersion ConsultarVersion()
        {
            Comando("ConsultarVersion");
            return new RespuestaConsultarVersion(Int32.Parse(memoria["VersionProtocolo"]));
        }

        public RespuestaConsultarDatosInicializacion ConsultarDatosInicializacion()
        {
            Comando("ConsultarDatosInicializacion");
            return new RespuestaConsultarDatosInicializacion(Int32.Parse(memoria["PuntoDeVenta"]),
                (TiposDeResponsabilidadesImpresor)Enum.Parse(typeof(TiposDeResponsabilidadesImpresor), memoria["ResponsabilidadIVA"]));
        }

        public RespuestaConsultarEstado ConsultarEstado()
        {
            Comando("ConsultarEstado");
            return new RespuestaConsultarEstado(memoria.ContainsKey("DocumentoAbierto") ? EstadosFiscales.VendiendoItems : EstadosFiscales.ESTADO_FISCAL_POSITIVO);
        }

        public RespuestaConsultarConfiguracionImpresoraFiscal ConsultarConfiguracionImpresoraFiscal(Configuracion configuracion)
        {
            Comando("ConsultarConfiguracionImpresoraFiscal", configuracion);
            return new RespuestaConsultarConfiguracionImpresoraFiscal(memoria["Configuracion." + configuracion]);
        }

        /// <summary>
        /// Amounts are kept with two decimals and a dot: "0" reads back as "0.00".
        /// </summary>
        public void ConfigurarImpresoraFiscal(Configuracion configuracion, String valor)
        {
            Comando("ConfigurarImpresoraFiscal", configuracion, valor);
            if (configuracion == Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR)
                valor = Double.Parse(valor, Inv).ToString("0.00", Inv);
            memoria["Configuracion." + configuracion] = valor;
            Guardar();
        }

        public void ConfigurarZona(Int32 linea, AtributosDeTexto atributos, String texto, TiposDeEstacion estacion, ZonasDeLineasDeUsuario zona)
        {
            Comando("ConfigurarZona", linea, texto, zona);
            String clave = "Zona." + (Int32)zona + "." + linea;
            if (String.IsNullOrEmpty(texto) && atributos.BorradoTexto)
                memoria.Remove(clave);
            else
                memoria[clave] = Estilo(atributos) + texto;
            Guardar();
        }
        #endregion

        #region Documentos
        public void CargarDatosCliente(String nombre, String cuit, TiposDeResponsabilidadesCliente responsabilidad, TiposDeDocumentoCliente tipoDocumento, String direccion, String datos1, String datos2, String datos3)
        {
            Comando("CargarDatosCliente", nombre, cuit);
            clientePendiente.Add("Cliente: " + nombre + " - " + Nombre(tipoDocumento) + " " + cuit + " - " + Nombre(responsabilidad));
            clientePendiente.Add("Domicilio: " + direccion);
            if (memoria.ContainsKey("DocumentoAbierto"))
                ImprimirPendientes();
        }

        public void CargarDocumentoAsociado(Int32 linea, TiposComprobante tipo, Int32 puntoDeVenta, Int32 numero)
        {
            Comando("CargarDocumentoAsociado", linea, tipo, puntoDeVenta, numero);
            clientePendiente.Add("Comprobante asociado: " + Nombre(tipo) + " " + puntoDeVenta.ToString("0000") + "-" + numero.ToString("00000000"));
            if (memoria.ContainsKey("DocumentoAbierto"))
                ImprimirPendientes();
        }

        public void CargarCodigoBarras(TiposDeCodigoDeBarras tipo, String dato)
        {
            Comando("CargarCodigoBarras", tipo, dato);
            codigoDeBarras = tipo == TiposDeCodigoDeBarras.SinCodigo ? null : tipo + " " + dato;
        }

        public void CargarCodigoBarras(TiposDeCodigoDeBarras tipo, String dato, ImpresionNumeroCodigoDeBarras numero, ImpresionCodigoDeBarras impresion)
        {
            CargarCodigoBarras(tipo, dato);
        }

        /// <summary>
        /// Gives the next number of that type. Refused while another document is open, and with
        /// POS_DOCUMENT_BEYOND_FISCAL_DAY when the fiscal day began before today.
        /// </summary>
        public RespuestaAbrirDocumento AbrirDocumento(TiposComprobante tipo)
        {
            Comando("AbrirDocumento", tipo);
            if (memoria.ContainsKey("DocumentoAbierto"))
                throw new Exception("Hay un documento abierto: " + memoria["DocumentoAbierto"]);
            ControlarJornada();
            if (!memoria.ContainsKey("InicioJornada"))
                memoria["InicioJornada"] = DateTime.Today.ToString("yyyy-MM-dd");
            Int32 numero = Numero("UltimoNumero." + (Int32)tipo) + 1;
            memoria["UltimoNumero." + (Int32)tipo] = numero.ToString();
            memoria["DocumentoAbierto"] = (Int32)tipo + " " + numero;
            memoria["TotalAbierto"] = "0.00";
            Imprimir(new String('=', 48));
            ImprimirZona(ZonasDeLineasDeUsuario.CabeceraLider);
            ImprimirZona(ZonasDeLineasDeUsuario.CabeceraUsuario);
            Imprimir(Nombre(tipo) + " Nro " + NumeroCompleto(numero) + "   " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
            ImprimirPendientes();
            Guardar();
            return new RespuestaAbrirDocumento(numero);
        }

        public void ImprimirTextoFiscal(AtributosDeTexto atributos, String texto)
        {
            Comando("ImprimirTextoFiscal", texto);
            Abierto();
            Imprimir(Estilo(atributos) + texto);
        }

        public void ImprimirTextoFiscal(AtributosDeTexto atributos, String texto, ModosDeDisplay display)
        {
            ImprimirTextoFiscal(atributos, texto);
        }

        public void ImprimirTextoGenerico(AtributosDeTexto atributos, String texto)
        {
            Comando("ImprimirTextoGenerico", texto);
            Abierto();
            Imprimir(Estilo(atributos) + texto);
        }

        public void ImprimirItem(String descripcion, Double cantidad, Double precio, CondicionesIVA condicion, Double alicuota, ModosDeMonto modoMonto, ModosDeImpuestosInternos modoImpuestos, Double impuestosInternos, ModosDeDisplay display, ModosDePrecio modoPrecio, Int32 unidadReferencia, String codigo, String codigoInterno, UnidadesMedida unidad)
        {
            Comando("ImprimirItem", descripcion, cantidad, precio, alicuota);
            Abierto();
            // The stub always adds cantidad times precio to the total and ignores the amount,
            // price and internal tax modes, while the real printer uses them to work out the
            // item's amount and VAT.
            Importe(descripcion + "  " + cantidad.ToString("0.###", Inv) + " x " + precio.ToString("0.00", Inv) + "  (" + Nombre(condicion) + " " + alicuota.ToString("0.00", Inv) + "%)", cantidad * precio);
        }

        public void ImprimirDescuentoItem(String descripcion, Double monto, ModosDeDisplay display, ModosDePrecio modoPrecio)
        {
            Comando("ImprimirDescuentoItem", descripcion, monto);
            Abierto();
            Importe(descripcion, -monto);
        }

        public void ImprimirAnticipoBonificacionEnvases(String descripcion, Double monto, CondicionesIVA condicion, Double alicuota, ModosDeImpuestosInternos modoImpuestos, Double impuestosInternos, ModosDeDisplay display, ModosDePrecio modoPrecio, String codigo, TiposDeOperacionesGlobalesIVA operacion)
        {
            Comando("ImprimirAnticipoBonificacionEnvases", descripcion, monto);
            Abierto();
            Importe(descripcion + " (" + operacion + ")", -monto);
        }

        /// <summary>
        /// A Recargo adds to the total; Descuento and Bonificacion subtract.
        /// </summary>
        public void ImprimirAjuste(String descripcion, Double monto, ModosDeDisplay display, ModosDePrecio modoPrecio, String codigo, TiposDeAjustes tipo)
        {
            Comando("ImprimirAjuste", descripcion, monto, tipo);
            Abierto();
            Importe(descripcion + " (" + tipo + ")", tipo == TiposDeAjustes.Recargo ? monto : -monto);
        }

        public void ImprimirOtrosTributos(TiposTributos tributo, String descripcion, Double baseImponible, Double monto)
        {
            Comando("ImprimirOtrosTributos", tributo, descripcion, baseImponible, monto);
            Abierto();
            Importe(descripcion + " (" + Nombre(tributo) + " s/ " + baseImponible.ToString("0.00", Inv) + ")", monto);
        }

        public void ConsultarSubtotal(ImpresionSubtotal impresion, ModosDeDisplay display)
        {
            Comando("ConsultarSubtotal");
            Abierto();
            Imprimir(Columnas("Subtotal", Double.Parse(memoria["TotalAbierto"], Inv)));
        }

        public void ImprimirConceptoRecibo(String concepto)
        {
            Comando("ImprimirConceptoRecibo", concepto);
            Abierto();
            Imprimir("Concepto: " + concepto);
        }

        public void ImprimirPago(String descripcion, Double monto, ModosDePago modo)
        {
            Comando("ImprimirPago", descripcion, monto);
            Abierto();
            Imprimir(Columnas(descripcion, monto));
        }

        public void ImprimirPago(String descripcion, Double monto, ModosDePago modo, ModosDeDisplay display, String descripcionAdicional, TiposPago tipoPago, Int32 cuotas, String cupon, String referencia)
        {
            ImprimirPago(descripcion + " " + descripcionAdicional, monto, modo);
        }

        /// <summary>
        /// Prints the footer zones, the barcode and the total, and records the document as issued.
        /// </summary>
        public void CerrarDocumento()
        {
            Comando("CerrarDocumento");
            String[] abierto = Abierto();
            ImprimirZona(ZonasDeLineasDeUsuario.PiePagina_Zona1);
            ImprimirZona(ZonasDeLineasDeUsuario.PiePagina_Zona3);
            if (codigoDeBarras != null)
                Imprimir("Codigo de barras " + codigoDeBarras);
            Imprimir(Columnas("TOTAL", Double.Parse(memoria["TotalAbierto"], Inv)));
            memoria["Emitido." + abierto[0] + "." + Int32.Parse(abierto[1]).ToString("00000000")] =
                DateTime.Today.ToString("yyyy-MM-dd") + " " + (Numero("Zetas") + 1) + " " + memoria["TotalAbierto"];
            memoria["UltimoDocumento"] = memoria["DocumentoAbierto"];
            memoria.Remove("DocumentoAbierto");
            memoria.Remove("TotalAbierto");
            Guardar();
        }

        public void Cancelar()
        {
            Comando("Cancelar");
            if (memoria.ContainsKey("DocumentoAbierto"))
            {
                Imprimir("*** DOCUMENTO CANCELADO ***");
                memoria.Remove("DocumentoAbierto");
                memoria.Remove("TotalAbierto");
                Guardar();
            }
        }

        public void AbrirCajonDinero()
        {
            Comando("AbrirCajonDinero");
            Imprimir("(cajon de dinero abierto)");
        }

        /// <summary>
        /// Throws for any type and number this printer never issued.
        /// </summary>
        public void CopiarComprobante(TiposComprobante tipo, Int32 numero)
        {
            Comando("CopiarComprobante", tipo, numero);
            String emitido;
            if (!memoria.TryGetValue("Emitido." + (Int32)tipo + "." + numero.ToString("00000000"), out emitido))
                throw new Exception("El comprobante " + Nombre(tipo) + " " + NumeroCompleto(numero) + " no fue emitido por esta impresora fiscal.");
            String[] datos = emitido.Split(' ');
            Imprimir(new String('=', 48));
            Imprimir("COPIA DE " + Nombre(tipo) + " Nro " + NumeroCompleto(numero) + "   emitido el " + datos[0]);
            Imprimir(Columnas("TOTAL", Double.Parse(datos[2], Inv)));
        }

        public void PedirReimpresion()
        {
            Comando("PedirReimpresion");
            if (!memoria.ContainsKey("UltimoDocumento"))
                throw new Exception("No hay documento para reimprimir.");
            String[] ultimo = memoria["UltimoDocumento"].Split(' ');
            CopiarComprobante((TiposComprobante)Int32.Parse(ultimo[0]), Int32.Parse(ultimo[1]));
        }
        #endregion

        #region Jornada fiscal y auditoría
        /// <summary>
        /// Z prints, counts and dates the closing and ends the fiscal day; X prints the day so far.
        /// </summary>
        public void CerrarJornadaFiscal(TipoReporte tipo)
        {
            Comando("CerrarJornadaFiscal", tipo);
            if (memoria.ContainsKey("DocumentoAbierto"))
                throw new Exception("Hay un documento abierto: " + memoria["DocumentoAbierto"]);
            Int32 jornada = Numero("Zetas") + 1;
            List<String[]> documentos = memoria.Where(x => x.Key.StartsWith("Emitido.")).Select(x => x.Value.Split(' '))
                .Where(x => x[1] == jornada.ToString()).ToList();
            Imprimir(new String('=', 48));
            Imprimir((tipo == TipoReporte.CIERRE_Z ? "CIERRE Z Nro " + jornada.ToString("0000") : "INFORME X (jornada " + jornada.ToString("0000") + ")")
                + "   " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
            Imprimir("Documentos emitidos: " + documentos.Count);
            Imprimir(Columnas("TOTAL VENTAS", documentos.Sum(x => Double.Parse(x[2], Inv))));
            if (tipo == TipoReporte.CIERRE_Z)
            {
                memoria["Zetas"] = jornada.ToString();
                memoria["Z." + jornada.ToString("0000")] = DateTime.Today.ToString("yyyy-MM-dd");
                memoria.Remove("InicioJornada");
                Guardar();
            }
        }

        public void ReportarZetasPorNumeroZeta(Int32 desde, Int32 hasta, TipoReporteAuditoria tipo)
        {
            Comando("ReportarZetasPorNumeroZeta", desde, hasta, tipo);
            ControlarJornada();
            Auditoria("Z " + desde.ToString("0000") + " a " + hasta.ToString("0000"), tipo, (z, fecha) => z >= desde && z <= hasta);
        }

        public void ReportarZetasPorFecha(DateTime desde, DateTime hasta, TipoReporteAuditoria tipo)
        {
            Comando("ReportarZetasPorFecha", desde, hasta, tipo);
            ControlarJornada();
            String d = desde.ToString("yyyy-MM-dd"), h = hasta.ToString("yyyy-MM-dd");
            Auditoria(d + " a " + h, tipo, (z, fecha) => String.CompareOrdinal(fecha, d) >= 0 && String.CompareOrdinal(fecha, h) <= 0);
        }

        private void Auditoria(String rango, TipoReporteAuditoria tipo, Func<Int32, String, Boolean> incluye)
        {
            Imprimir(new String('=', 48));
            Imprimir("INFORME DE AUDITORIA " + tipo + " " + rango);
            for (Int32 z = 1; z <= Numero("Zetas"); z++)
            {
                String fecha = memoria["Z." + z.ToString("0000")];
                if (incluye(z, fecha))
                    Imprimir("Cierre Z " + z.ToString("0000") + "   " + fecha);
            }
        }

        private void ControlarJornada()
        {
            String inicio;
            if (memoria.TryGetValue("InicioJornada", out inicio) && String.CompareOrdinal(inicio, DateTime.Today.ToString("yyyy-MM-dd")) < 0)
                throw new Exception("POS_DOCUMENT_BEYOND_FISCAL_DAY: la jornada fiscal comenzo el " + inicio + ", falta el cierre Z.");
        }
        #endregion

        #region Memoria y papel
        private void Comando(String nombre, params Object[] argumentos)
        {
            if (registro != null)
                File.AppendAllText(registro, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + nombre + "(" + String.Join(", ", argumentos) + ")" + Environment.NewLine);
            String direccion = CommandData.Direccion;
            if (String.IsNullOrEmpty(direccion))
                throw new Exception("No se puede conectar con la impresora fiscal.");
            if (memoriaDe == direccion)
                return;
            memoria = new SortedDictionary<String, String>
            {
                { "PuntoDeVenta", "1" },
                { "ResponsabilidadIVA", TiposDeResponsabilidadesImpresor.ResponsableInscripto.ToString() },
                { "VersionProtocolo", VersionProtocoloLibreria.ToString() },
                { "Configuracion." + Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR, "92000.00" },
                { "Configuracion." + Configuracion.CONFIGURACION_AGC_SISTEMA_REGIMEN_FC, "N" },
                { "Zetas", "0" }
            };
            memoriaDe = direccion;
            if (File.Exists(Archivo("impresora")))
            {
                foreach (String linea in File.ReadAllLines(Archivo("impresora")).Where(x => x.Contains("=") && !x.StartsWith("#")))
                    memoria[linea.Substring(0, linea.IndexOf('='))] = linea.Substring(linea.IndexOf('=') + 1);
            }
        }

        private void Guardar()
        {
            File.WriteAllLines(Archivo("impresora"), new[] { "# Memoria de la impresora fiscal simulada " + memoriaDe }
                .Concat(memoria.Select(x => x.Key + "=" + x.Value)));
        }

        private String Archivo(String nombre)
        {
            return nombre + "-" + memoriaDe + ".txt";
        }

        private Int32 Numero(String clave)
        {
            String valor;
            return memoria.TryGetValue(clave, out valor) ? Int32.Parse(valor) : 0;
        }

        // The first name a code is declared under, not one of its aliases.
        private static String Nombre(Enum valor)
        {
            return valor.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).First(x => x.GetValue(null).Equals(valor)).Name;
        }

        private String NumeroCompleto(Int32 numero)
        {
            return Int32.Parse(memoria["PuntoDeVenta"]).ToString("0000") + "-" + numero.ToString("00000000");
        }

        private String[] Abierto()
        {
            if (!memoria.ContainsKey("DocumentoAbierto"))
                throw new Exception("No hay un documento abierto.");
            return memoria["DocumentoAbierto"].Split(' ');
        }

        private void Importe(String descripcion, Double importe)
        {
            memoria["TotalAbierto"] = (Double.Parse(memoria["TotalAbierto"], Inv) + importe).ToString("0.00", Inv);
            Imprimir(Columnas(descripcion, importe));
            Guardar();
        }

        private static String Columnas(String texto, Double importe)
        {
            return texto.PadRight(36) + " " + importe.ToString("0.00", Inv).PadLeft(11);
        }

        private static String Estilo(AtributosDeTexto atributos)
        {
            return (atributos.Negrita ? "[negrita] " : "") + (atributos.DobleAncho ? "[doble ancho] " : "") + (atributos.Centrado ? "[centrado] " : "");
        }

        private void ImprimirZona(ZonasDeLineasDeUsuario zona)
        {
            for (Int32 linea = 1; linea <= 10; linea++)
            {
                String texto;
                if (memoria.TryGetValue("Zona." + (Int32)zona + "." + linea, out texto))
                    Imprimir(texto);
            }
        }

        private void ImprimirPendientes()
        {
            foreach (String linea in clientePendiente)
                Imprimir(linea);
            clientePendiente.Clear();
        }

        private void Imprimir(String linea)
        {
            File.AppendAllText(Archivo("papel"), linea + Environment.NewLine);
        }
        #endregion
    }
}

namespace hfl.argentina.Hasar_Funcs
{
    public class AtributosDeTexto
    {
        internal Boolean Negrita, DobleAncho, Centrado, BorradoTexto;
        public void setNegrita(Boolean valor) { Negrita = valor; }
        public void setDobleAncho(Boolean valor) { DobleAncho = valor; }
        public void setCentrado(Boolean valor) { Centrado = valor; }
        public void setBorradoTexto(Boolean valor) { BorradoTexto = valor; }
    }
}
